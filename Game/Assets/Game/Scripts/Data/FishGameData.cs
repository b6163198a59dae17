/*
 * Declares an empty class with no fields or methods.
 */
using Assets.Game.Scripts.Logic;

namespace Assets.Game.Scripts.Data
{
    public class FishGameData
    {
      
    }
}
