/*
 * Clears the attached trail every frame while GameManager.GameIsLive is false, so no trail builds
 * up outside live play.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailController : MonoBehaviour
{
    private TrailRenderer _trail;

    private void Start()
    {
        _trail = GetComponent<TrailRenderer>();
    }

    private void Update()
    {
        if (!Assets.Game.Scripts.Logic.GameManager.GameIsLive)
            _trail.Clear();
    }
}
