/*
 * Converts match counts and fish sizes into integer scores.
 */
using UnityEngine;
using Assets.Game.Scripts.Gameplay;

namespace Assets.Game.Scripts.Logic
{
    public static class ScoreLogic
    {
        public static int GetScoreFromMatch(int count)
        {
            // The score grows with the square of count: 3 gives 3 * 30 = 90, and 4 gives 160.
            return Mathf.FloorToInt(count * (count * 10));
        }

        public static int GetScoreFromClearedFish(int fishSize)
        {
            return 100 * fishSize;
        }
    }
}
