/*
 * Exposes the sound on/off setting as one shared boolean field, built with the name "Sounds" and a
 * default of true.
 */
using Assets.Core.JellyTools.External_Utils.PlayerPrefs;
using JellyTools.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Engine
{
	public static class SettingsManager
	{
		public static BooleanPlayerPrefField Sounds = new BooleanPlayerPrefField(nameof(Sounds), true);
	}
}
