// Stand-in for the analytics events server: answers each request on http://127.0.0.1:PORT/ with 200
// and prints each POSTed event, its Base64 body decoded back to its JSON, one line an event.
using System;
using System.IO;
using System.Net;
using System.Text;

string port = args.Length > 0 ? args[0] : "8765";
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
listener.Start();
Console.Error.WriteLine("Collecting events on http://127.0.0.1:" + port + "/");

while (true)
{
    var context = listener.GetContext();
    if (context.Request.HttpMethod == "POST")
    {
        string body;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        Console.WriteLine(Decode(body));
        Console.Out.Flush();
    }
    context.Response.StatusCode = 200;
    context.Response.Close();
}

// A body that is not Base64 is printed as it came.
static string Decode(string body)
{
    try
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(body));
    }
    catch (FormatException)
    {
        return body;
    }
}
