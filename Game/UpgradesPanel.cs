/*
 * Drives the lobby upgrades screen. Awake subscribes to the lobby's show/hide signal, the
 * manager's wallet and upgrade events, and UpgradeBar purchases. Purchases, applied upgrades and
 * lobby-show all rebuild the view through RefreshUpgradesView, which pulls the wallet, levels,
 * values and prices from UpgradesManager into the three bars, while wallet changes only update the
 * balance. Category tabs swap content and button colors, player name edits are relayed through
 * static events, and OnDestroy removes every subscription Awake made.
 */
using System;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public enum UpgradeTypes
{
    Speed,
    Mass,
    Earnings
}

public class UpgradesPanel : MonoBehaviour
{
    [SerializeField] UpgradesManager _manager;

    [SerializeField] Image[] _categoryBtn;
    [SerializeField] GameObject[] _categoryContents;

    [SerializeField] UpgradeBar _speedBar;
    [SerializeField] UpgradeBar _massBar;
    [SerializeField] UpgradeBar _earningBar;

    [SerializeField] Button _resetDebugBtn;
    [SerializeField] Button _addCoinsDebugBtn;

    [SerializeField] GameObject _upgradesSplat;
    [SerializeField] TextAdapter _walletCoinsText;

    [SerializeField] Color _categorySelectedColor;
    [SerializeField] Color _categoryUnselectedColor;

    int _currEarningsLevel;
    int _currSpeedLevel;
    int _currMassLevel;

    Animator _animator;

    public static event Action<string> PlayerNameSet;
    public static event Action<string> PlayerNameChanged;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        Lobby.ButtonsShown += TogglePanel;
        _manager.WalletChanged += UpdateWallet;
        _manager.UpgradeDone += OnUpgradeApplied;
        UpgradeBar.UpgradeBought += OnUpgradeBought;

        // The debug buttons are removed only when a configuration exists and debug mode is off;
        // with no GameConfiguration instance they stay wired up.
        if (GameConfiguration.instance != null && !GameConfiguration.DebugMode) {
            Destroy(_resetDebugBtn.gameObject);
            Destroy(_addCoinsDebugBtn.gameObject);
        } else {
            _resetDebugBtn.onClick.AddListener(OnReset);
            _addCoinsDebugBtn.onClick.AddListener(OnAddCoins);
        }
    }

    public void ShowCategory(int index)
    {
        // _categoryBtn must be index-aligned with _categoryContents and at least as long; an
        // out-of-range index leaves every category hidden and unselected.
        for (int i = 0; i < _categoryContents.Length; i++) {
           if (i == index) {
               _categoryContents[i].SetActive(true);
               _categoryBtn[i].color = _categorySelectedColor;
           } else {
               _categoryContents[i].SetActive(false);
               _categoryBtn[i].color = _categoryUnselectedColor;
           }
        }
    }

    /// <summary>
    /// The price and type are ignored, and the view is rebuilt from the manager's state.
    /// </summary>
    void OnUpgradeBought(int price, UpgradeTypes type)
    {
        RefreshUpgradesView();
    }

    public void OnUpgradeApplied()
    {
        RefreshUpgradesView();
    }

    void OnReset()
    {
        _manager.DebugReset();
        RefreshUpgradesView();
    }

    void OnAddCoins()
    {
        _manager.DebugAddCoins();
        RefreshUpgradesView();
    }

    void Start()
    {
        _animator.SetTrigger("Show");
    }

    /// <summary>
    /// The panel refreshes before showing so the bars are current as it animates in; hiding leaves
    /// the bars untouched.
    /// </summary>
    void TogglePanel(bool show)
    {
        if (show) {
            RefreshUpgradesView();
            _animator.SetTrigger("Show");
        } else {
            _animator.SetTrigger("Hide");
        }
    }

    void OnEnable()
    {
    }

    public void Refresh()
    {
        RefreshUpgradesView();
    }

    /// <summary>
    /// Handing the balance to each bar only stores it; the buttons' enabled state changes at the
    /// bar's next RefreshContent.
    /// </summary>
    void UpdateWallet(int wallet)
    {
        _walletCoinsText.text = wallet.ToString("N0");
        GenericAnimations.ScaleBump(_walletCoinsText.gameObject, 0.86f, 0.2f);

        _speedBar.SetWallet(wallet);
        _earningBar.SetWallet(wallet);
        _massBar.SetWallet(wallet);
    }

    void RefreshUpgradesView()
    {
        // The wallet must reach the bars before RefreshContent, because each bar checks
        // affordability against its stored balance.
        UpdateWallet(_manager.GetWalletCoins());

        _currSpeedLevel = _manager.GetCurrentLevel(UpgradeTypes.Speed);
        _currEarningsLevel = _manager.GetCurrentLevel(UpgradeTypes.Earnings);
        _currMassLevel = _manager.GetCurrentLevel(UpgradeTypes.Mass);

        // Values are scaled for display: speed and earnings by 100, mass by 1000. A speed value of
        // 0.25 therefore shows as 25 with N0 formatting.
        float speedValue = _manager.GetUpgradeValue(UpgradeTypes.Speed, _currSpeedLevel)*100;
        float earningValue = _manager.GetUpgradeValue(UpgradeTypes.Earnings, _currEarningsLevel)*100;
        float massValue = _manager.GetUpgradeValue(UpgradeTypes.Mass, _currMassLevel)*1000;

        // The percentage is requested for the next level, while the price is requested for the
        // current one.
        _speedBar.RefreshContent(
            _currSpeedLevel,
            _manager.GetUpgradePercentage(UpgradeTypes.Speed, _currSpeedLevel + 1),
            _manager.PriceByLevel(_currSpeedLevel),
            speedValue
        );

        _earningBar.RefreshContent(
            _currEarningsLevel,
            _manager.GetUpgradePercentage(UpgradeTypes.Earnings, _currEarningsLevel + 1),
            _manager.PriceByLevel(_currEarningsLevel),
            earningValue
        );

        _massBar.RefreshContent(
            _currMassLevel,
            _manager.GetUpgradePercentage(UpgradeTypes.Mass, _currMassLevel + 1),
            _manager.PriceByLevel(_currMassLevel),
            massValue
        );

        // The splat marker shows whenever at least one of the three upgrades is affordable.
        if (_speedBar.IsUpgradeAvailable || _earningBar.IsUpgradeAvailable || _massBar.IsUpgradeAvailable) {
            _upgradesSplat.SetActive(true);
        } else {
            _upgradesSplat.SetActive(false);
        }
    }

    /// <summary>
    /// Relays a rename to each PlayerNameChanged subscriber, such as the human player's
    /// NicknameOverlay.
    /// </summary>
    public void OnPlayerNameChange(string name)
    {
        PlayerNameChanged.SafeInvoke(name, true);
    }

    public void OnPlayerNameSet(string name)
    {
        PlayerNameSet.SafeInvoke(name, true);
    }

    void OnDestroy()
    {
        Lobby.ButtonsShown -= TogglePanel;
        _manager.WalletChanged -= UpdateWallet;
        _manager.UpgradeDone -= OnUpgradeApplied;
        UpgradeBar.UpgradeBought -= OnUpgradeBought;
    }
}
