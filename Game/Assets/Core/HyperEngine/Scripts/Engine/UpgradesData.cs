/*
 * Upgrade levels for speed, mass and earnings; each starts at level 1.
 */
using Newtonsoft.Json;

namespace Assets.Core.HyperEngine.Scripts.Engine
{
	[JsonObject]
	public class UpgradesData
	{
		public int SpeedLevel = 1;
		public int MassLevel = 1;
		public int EarningsLevel = 1;
	}
}
