using System;
using UnityEngine;

public class Lobby : MonoBehaviour
{
    public static Lobby instance;

    public static event Action<bool> ButtonsShown;

    [SerializeField] private GameObject _buttons;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        UpdateLobbyButtons(true);
    }

    public void UpdateLobbyButtons(bool show)
    {
        _buttons.SetActive(show);
        ButtonsShown.SafeInvoke(show);
    }
}
