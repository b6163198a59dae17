// Stand-in for the AWS SDK's SQS example component: sends a string as a message body to its queue with
// the AWSSDK.SQS package (a local queue is served by `python3 -m moto.server -p PORT`).
using System;
using Amazon.Runtime;
using Amazon.SQS;
using Amazon.SQS.Model;
using UnityEngine;

namespace AWSSDK.Examples
{
    public class SQSExample : MonoBehaviour
    {
        public static SQSExample instance;

        public string ServiceURL = "http://127.0.0.1:5000";
        public string QueueName = "analytics-events";
        public string Region = "us-east-1";

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Sends at once (the queue is made where it doesn't exist); a failure is logged, not thrown.
        /// </summary>
        public void SendMessageViaAnalytics(string body)
        {
            try
            {
                var config = new AmazonSQSConfig { ServiceURL = ServiceURL, AuthenticationRegion = Region, MaxErrorRetry = 0 };
                using (var client = new AmazonSQSClient(new BasicAWSCredentials("test", "test"), config))
                {
                    string queueUrl;
                    try
                    {
                        queueUrl = client.GetQueueUrlAsync(QueueName).GetAwaiter().GetResult().QueueUrl;
                    }
                    catch (QueueDoesNotExistException)
                    {
                        queueUrl = client.CreateQueueAsync(QueueName).GetAwaiter().GetResult().QueueUrl;
                    }
                    client.SendMessageAsync(queueUrl, body).GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Failed to send SQS message to {0}/{1}: {2}", ServiceURL, QueueName, e.Message));
            }
        }
    }
}
