/*
 * Circular arena whose radius, half the x scale, is published in the static StageSize that
 * competitors compare with their distance from the origin. SetStage sets the color, type and size
 * and shows the matching variant. While the game is live, Update shrinks it until the radius drops
 * below _minSize.
 */
using Assets.Game.Scripts.Logic;
using UnityEngine;

public class Stage : MonoBehaviour
{
    public static Stage instance;
    [HideInInspector] public static float StageSize;

    [SerializeField] private GameObject _normalStage;
    [SerializeField] private Material _colorMaterial;
    [SerializeField] private GameObject _icyStage;

    public static StageTypes CurrentStageType;

    [SerializeField] private float _shrinkRate = 1f;
    [SerializeField] private float _minSize = 20f;

    public enum StageTypes
    {
        Normal,
        Icy
    }


    private void Awake()
    {
        instance = this;
        // A scale of 50 gives a radius of 25.
        StageSize = transform.localScale.x * 0.5f;
    }

    private void SetSize(int size)
    {
        Vector3 newScale = Vector3.one * size;
        // Height is fixed at 1 regardless of size.
        newScale.y = 1;
        transform.localScale = newScale;
        StageSize = transform.localScale.x * 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameManager.GameIsLive)
        {
            return;
        }

        // Shrinking stops once the radius is under _minSize; a single frame may overshoot
        // slightly.
        if (transform.localScale.x * 0.5f < _minSize)
        {
            return;
        }

        // x and z shrink by _shrinkRate × 0.1 per second, so rate 1 cuts the radius by 0.05 each
        // second; y is zeroed to keep the height.
        Vector3 newScale = Vector3.one * _shrinkRate * 0.1f * Time.deltaTime;
        newScale.y = 0;
        transform.localScale -= newScale;
        StageSize = transform.localScale.x * 0.5f;
    }

    public void SetStage(StageTypes type, int size, Color color)
    {
        _colorMaterial.SetColor("_Color", color);
        // The secondary color is 90% of the main one; multiplying a Color scales alpha too.
        _colorMaterial.SetColor("_SColor", color * 0.9f);
        CurrentStageType = type;
        SetSize(size);
        switch (type)
        {
            case StageTypes.Normal:
                _icyStage.SetActive(false);
                _normalStage.SetActive(true);
                break;
            case StageTypes.Icy:
                _normalStage.SetActive(false);
                _icyStage.SetActive(true);
                break;
        }
    }
}
