/*
 * Grants a timed currency bonus. A claim succeeds only once BonusDurationMinutes have passed since
 * the last claim time, which is persisted in player prefs, and then adds BonusCurrencyAmount to
 * the saved player progress.
 */
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Assets.Core.JellyTools.External_Utils.PlayerPrefs;
using System;

namespace Assets.Core.HyperEngine.Scripts.Engine
{
    public static class BonusManager
    {
        /// <summary>
        /// Defaults to DateTime.MinValue, so with no stored claim the next bonus time is long past
        /// and the first claim succeeds.
        /// </summary>
        private static readonly StructPlayerPrefField<DateTime> LastBonusTime = new StructPlayerPrefField<DateTime>("LastBonusTime", DateTime.MinValue);

        public static bool TryClaimBonus()
        {
            var nextBonusTime = GetNextBonusTime();
            // Example: after a claim at 12:00 with 60 minutes, a claim at 12:59 fails and one at
            // 13:00 succeeds.
            if (DateTime.Now < nextBonusTime)
            {
                return false;
            }

            var gameConfig = ConfigManager.GetLoadedBaseConfig();
            var playerProgress = PlayerProgression.GetPlayerProgress(true);
            playerProgress.Currency += gameConfig.BonusCurrencyAmount;

            LastBonusTime.Value = DateTime.Now;

            PlayerProgression.SaveCachedPlayerProgress();

            return true;
        }


        public static DateTime GetNextBonusTime()
        {
            var config = ConfigManager.GetLoadedBaseConfig();
            var lastBonusTime = LastBonusTime.Value;
            return lastBonusTime.AddMinutes(config.BonusDurationMinutes);
        }
    }
}
