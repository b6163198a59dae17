using Assets.Core.GameCore.Scripts.Data;
using Assets.Game.Scripts.Logic;
using SelreLin.Utilities.TimeUtilities;
using GameAnalyticsSDK;
using HyperEngine;

namespace Assets.Game.Scripts.Data
{
    /// <summary>
    /// Declares the type with no members.
    /// </summary>
    public class FishGameData
    {
      
    }
}
