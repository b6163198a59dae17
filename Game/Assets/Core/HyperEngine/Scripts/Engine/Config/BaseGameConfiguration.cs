/*
 * Editor-created asset that holds tunable game values. With opt-in JSON serialisation, only the
 * three [JsonProperty] fields are read from or written to JSON.
 */
using UnityEngine;
using Newtonsoft.Json;
namespace Assets.Core.HyperEngine.Scripts.Engine.Config
{
    [CreateAssetMenu(fileName = "New basic hyper configuration", menuName = "Hyper Engine/New basic configuration file")]
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseGameConfiguration : ScriptableObject
    {

        [JsonProperty]
        public int BonusCurrencyAmount = 1000;

        [JsonProperty]
        public int BonusDurationMinutes = 60;

        [JsonProperty]
        public int CollectiblePrice = 1000;

        /// <summary>
        /// Unity calls this in the editor when the asset's values change; it clamps each value to
        /// at least 1.
        /// </summary>
        private void OnValidate()
        {
            BonusCurrencyAmount = Mathf.Max(1, BonusCurrencyAmount);
            BonusDurationMinutes = Mathf.Max(1, BonusDurationMinutes);
            CollectiblePrice = Mathf.Max(1, CollectiblePrice);
        }
    }
}
