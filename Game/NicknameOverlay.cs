/*
 * Floats a name label above a player. Init records the offset, colors the text by whether Target
 * is a bot and pops the label in with an elastic scale. After that, Update keeps it following
 * Target each frame and destroys the label once Target is gone.
 */
using System.Runtime.CompilerServices;
using Assets.Scripts.UI;
using JellyTools;
using UnityEngine;
using UnityEngine.UI;

public class NicknameOverlay : MonoBehaviour
{
    public PlayerName Target;
    [SerializeField] TextAdapter _text;
    [SerializeField] Color _selfColor;
    [SerializeField] Color _competitorColor;

    Vector3 _offset;
    bool _isInitialized;

    public void Init()
    {
        // The label's world position at Init is stored and later added to Target's position, so it
        // acts as a fixed offset from Target.
        _offset = transform.position;
        gameObject.transform.localScale = Vector3.zero;

        if (Target.IsBot) {
            _text.color = _competitorColor;
        } else {
            // Only the human player's label listens for renames, and OnDestroy unsubscribes under
            // the same IsBot check.
            UpgradesPanel.PlayerNameChanged += UpdateName;
            _text.color = _selfColor;
        }

        _text.text = Target.Name;

        LeanTween.scale(gameObject, Vector3.one, .8f).setEase(LeanTweenType.easeOutElastic);
        _isInitialized = true;
    }

    public void UpdateName(string newName)
    {
        _text.text = newName;
    }

    void OnDestroy()
    {
        if (!Target.IsBot) {
            UpgradesPanel.PlayerNameChanged -= UpdateName;
        }
    }
    void Update()
    {
        if (!_isInitialized) {
            return;
        }

        if (Target == null) {
            Destroy(gameObject);
            return;
        }

        transform.position = Target.transform.position + _offset;
    }
}
