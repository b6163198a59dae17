/*
 * UI touch area that starts the player moving and hides the lobby buttons on press, and stops the
 * player on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlPad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private RectTransform _rect;
    [SerializeField] private Assets.Game.Scripts.Entities.Player _player;

    private Vector2 startPos;
    private Vector3 movement;

    [SerializeField] private UpgradesPanel _upgradesPanel;
    private float tapTime;
    [SerializeField] private float doubleTapTime = .3f;

    void Awake()
    {
        _rect = GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _player.SetMovement(true);
        Lobby.instance.UpdateLobbyButtons(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _player.SetMovement(false);
    }
}
