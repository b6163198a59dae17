/*
 * Editor-creatable configuration asset that adds fish-game tuning values to BaseGameConfiguration,
 * each marked for JSON serialization.
 */
using System;
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    [CreateAssetMenu(fileName = "New fish game configuration",
        menuName = "Hyper Engine/Fish game configuration file", order = 90)]
    public class FishGameConfig : BaseGameConfiguration
    {
        [JsonProperty] public float BadFishSpeedMultiplier = 2f;
        [JsonProperty] public float GoodFishSpeedMultiplier = 1f;
        /// <summary>
        /// Range limits only the inspector slider to 1–10.
        /// </summary>
        [JsonProperty, Range(1, 10)] public int StartingLives = 5;
        [JsonProperty] public int CombosToSpawnCurrency = 5;
    }
}
