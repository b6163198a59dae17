/*
 * Keeps the lobby's sound on/off choice. Start loads it from PlayerPrefs, defaulting to 1 (on).
 * ToggleSound flips it between 0 and 1, and ApplySoundChange sets the global volume, saves the
 * value and swaps the icon.
 */
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyButtons : MonoBehaviour
{
    [SerializeField] Sprite[] _soundBtnStates;
    [SerializeField] Image _soundStateIcon;
    int _sound = 1;

    public string RateUsURL = "https://www.social.example/sample-studio-page";

    void Start()
    {
        _sound = PlayerPrefs.GetInt("SoundSettings", 1);
        ApplySoundChange();
    }
    public void OnRateUs()
    {
        Application.OpenURL(RateUsURL);
    }

    public void ToggleSound()
    {
        if (_sound == 0) {
            _sound = 1;
        } else {
            _sound = 0;
        }
        ApplySoundChange();
    }

    void ApplySoundChange()
    {
        AudioListener.volume = _sound;
        PlayerPrefs.SetInt("SoundSettings", _sound);
        // _sound also serves as the sprite index, so _soundBtnStates needs an entry at 0 for off
        // and at 1 for on.
        _soundStateIcon.sprite = _soundBtnStates[_sound];
    }
}
