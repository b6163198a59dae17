using System;
using Assets.Game.Scripts.Entities;
using UnityEngine;

/// <summary>
/// The wallet and the upgrade levels live in the player's progress and are saved after each change.
/// </summary>
public class UpgradesManager : MonoBehaviour
{
    /// <summary>
    /// An upgrade's value is its base plus one step for each level above 1.
    /// </summary>
    [SerializeField] private float _speedBase = 1f;
    [SerializeField] private float _speedStep = 0.05f;
    [SerializeField] private float _massBase = 1f;
    [SerializeField] private float _massStep = 0.05f;
    [SerializeField] private float _earningsBase = 0f;
    [SerializeField] private float _earningsStep = 0.05f;

    /// <summary>
    /// The next level costs _basePrice times the current level.
    /// </summary>
    [SerializeField] private int _basePrice = 100;
    [SerializeField] private int _killReward = 10;
    [SerializeField] private int _debugCoins = 1000;

    public event Action<int> WalletChanged;
    public event Action UpgradeDone;

    private void Awake()
    {
        UpgradeBar.UpgradeBought += OnUpgradeBought;
        Oponent.Died += OnOponentDied;
    }

    private void OnDestroy()
    {
        UpgradeBar.UpgradeBought -= OnUpgradeBought;
        Oponent.Died -= OnOponentDied;
    }

    public int GetWalletCoins()
    {
        return PlayerProgression.GetPlayerProgress().Currency;
    }

    public int GetCurrentLevel(UpgradeTypes type)
    {
        var upgrades = PlayerProgression.GetPlayerProgress().Upgrades;
        switch (type)
        {
            case UpgradeTypes.Speed:
                return upgrades.SpeedLevel;
            case UpgradeTypes.Mass:
                return upgrades.MassLevel;
            default:
                return upgrades.EarningsLevel;
        }
    }

    public float GetUpgradeValue(UpgradeTypes type, int level)
    {
        switch (type)
        {
            case UpgradeTypes.Speed:
                return _speedBase + _speedStep * (level - 1);
            case UpgradeTypes.Mass:
                return _massBase + _massStep * (level - 1);
            default:
                return _earningsBase + _earningsStep * (level - 1);
        }
    }

    public float GetUpgradePercentage(UpgradeTypes type, int level)
    {
        return GetUpgradeValue(type, level) - GetUpgradeValue(type, level - 1);
    }

    public int PriceByLevel(int level)
    {
        return _basePrice * level;
    }

    public void DebugAddCoins()
    {
        PlayerProgression.GetPlayerProgress().Currency += _debugCoins;
        SaveWallet();
    }

    public void DebugReset()
    {
        var progress = PlayerProgression.GetPlayerProgress();
        progress.Upgrades.SpeedLevel = 1;
        progress.Upgrades.MassLevel = 1;
        progress.Upgrades.EarningsLevel = 1;
        progress.Currency = 0;
        SaveWallet();
    }

    private void OnUpgradeBought(int price, UpgradeTypes type)
    {
        var progress = PlayerProgression.GetPlayerProgress();
        if (progress.Currency < price)
        {
            return;
        }

        progress.Currency -= price;
        switch (type)
        {
            case UpgradeTypes.Speed:
                progress.Upgrades.SpeedLevel++;
                break;
            case UpgradeTypes.Mass:
                progress.Upgrades.MassLevel++;
                break;
            case UpgradeTypes.Earnings:
                progress.Upgrades.EarningsLevel++;
                break;
        }

        SaveWallet();
        UpgradeDone.SafeInvoke();
    }

    /// <summary>
    /// Only bots last touched by the player pay out, raised by the Earnings value.
    /// </summary>
    private void OnOponentDied(string killerTag, string killerName, string botName)
    {
        if (killerTag != "Player")
        {
            return;
        }

        float earnings = GetUpgradeValue(UpgradeTypes.Earnings, GetCurrentLevel(UpgradeTypes.Earnings));
        PlayerProgression.GetPlayerProgress().Currency += Mathf.RoundToInt(_killReward * (1 + earnings));
        SaveWallet();
    }

    private void SaveWallet()
    {
        PlayerProgression.SaveCachedPlayerProgress();
        WalletChanged.SafeInvoke(GetWalletCoins());
    }
}
