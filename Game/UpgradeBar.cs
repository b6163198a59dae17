/*
 * Shows one upgrade's level, next-step gain and price. Its buy button is enabled only when the
 * wallet passed to SetWallet covers the price, and purchases are announced through the static
 * UpgradeBought event. SetWallet has to run before RefreshContent for the check to use the current
 * balance.
 */
using System;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UpgradeBar : MonoBehaviour
{
    public UpgradeTypes UpgradeType;

    [SerializeField] TextAdapter _currLevelText;
    [SerializeField] TextAdapter _percentageText;
    [SerializeField] TextAdapter _priceText;
    [SerializeField] Button _purchaseBtn;
    [SerializeField] GameObject _purchaseEffect;
    int _price;
    int _wallet;

    public bool IsUpgradeAvailable;

    public static event Action<int, UpgradeTypes> UpgradeBought;

    void Start()
    {
        _purchaseBtn.onClick.AddListener(Purchase);
    }

    public void SetWallet(int wallet)
    {
        _wallet = wallet;
    }

    public void RefreshContent(int currLevel, float percentageChange, int price, float currValue)
    {
        _price = price;
        _currLevelText.text = $"LVL {currLevel} - {currValue.ToString("N0")}";

        if (UpgradeType == UpgradeTypes.Earnings) {
            _currLevelText.text += "%";
        }

        // Rounds to the nearest half percent. For example, 0.1234 times 200 is 24.68, which rounds
        // to 25 and halves to 12.5, shown as +12.5%.
        percentageChange = Mathf.Round(percentageChange * 200) / 2;
        _percentageText.text = $"+{percentageChange}%";
        _priceText.text = price.ToString("N0");

        CheckAffordable();
    }

    void CheckAffordable()
    {
        IsUpgradeAvailable = _purchaseBtn.interactable = _wallet >= _price;
    }

    public void Purchase()
    {
        UpgradeBought.SafeInvoke(_price, UpgradeType, true);
        // Turning the effect off and on again makes it re-run its enable logic even when it is
        // already active.
        _purchaseEffect.SetActive(false);
        _purchaseEffect.SetActive(true);
    }
}
