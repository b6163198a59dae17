/*
 * Keeps the player's progress as one JSON string in PlayerPrefs under a single key.
 * PlayerProgressData is the serialized shape. PlayerProgression loads it lazily once and returns
 * that same cached instance on every default call. Callers therefore change the shared object and
 * must call SaveCachedPlayerProgress to write it back. Passing useCache as false reads storage
 * afresh, and yields a new default object when nothing is stored.
 */
using Assets.Core.HyperEngine.Scripts;
using Assets.Core.HyperEngine.Scripts.Engine;
using Assets.Core.HyperEngine.Scripts.Meta;
using JellyTools.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Meta
{
	[JsonObject]
	public class PlayerProgressData
	{
		/// <summary>
		/// Fills both references so a freshly created progress has an empty collectible set and
		/// level-1 upgrades instead of nulls.
		/// </summary>
		public PlayerProgressData()
		{
			Collectibles = new HashSet<string>();
			Upgrades = new UpgradesData();
		}

		public int Arena = 1;
		public int Currency;
		public HashSet<string> Collectibles;
		public string SelectedCollectible;
		public int HighScore;
		public int CurrentRequirement = 3;
		public int CurrentWins;
		public int SelectedCar = 1;
		public bool DidTurorial;
		public string Name;
		public UpgradesData Upgrades;

		public void EnsureHasDefaultCollectible(string defaultCollectibleName)
		{
			if (StringUtil.IsNullOrEmpty(SelectedCollectible))
				SelectedCollectible = defaultCollectibleName;

			if (!Collectibles.Contains(defaultCollectibleName))
				Collectibles.Add(defaultCollectibleName);
		}

		public bool HasCollectible(string collectibleName)
		{
			// A missing set is recreated instead of throwing, and the answer is false because the
			// new set is empty.
			if(Collectibles == null)
			{
				Collectibles = new HashSet<string>();
				return false;
			}
			return Collectibles.Contains(collectibleName);
		}
	}
}

public static class PlayerProgression
{
	private const string ProgressPlayerPrefKey = "Player_Progress";

	private static readonly Lazy<PlayerProgressData> _dataLazy;

	static PlayerProgression()
	{
		// The factory passes false so it reads PlayerPrefs directly instead of asking for the lazy
		// value it is building.
		_dataLazy = new Lazy<PlayerProgressData>(() => GetPlayerProgress(false));
	}

	public static PlayerProgressData GetPlayerProgress(bool useCache = true)
	{
		if(useCache)
			return _dataLazy.Value;

		// An absent key returns the empty-string default, which selects a new PlayerProgressData
		// instead of deserializing.
		var serializedValue = PlayerPrefs.GetString(ProgressPlayerPrefKey, string.Empty);
		return StringUtil.IsNullOrEmpty(serializedValue)
			? new PlayerProgressData()
			: JsonUtil.Deserialize<PlayerProgressData>(serializedValue);
	}

	public static void SaveCachedPlayerProgress()
	{
		SavePlayerProgress(_dataLazy.Value);
	}

	public static void SavePlayerProgress(PlayerProgressData data)
	{
		PlayerPrefs.SetString(ProgressPlayerPrefKey, JsonUtil.Serialize(data));
	}
}
