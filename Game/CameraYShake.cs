/*
 * Holds the camera at its start position and raises it while the game is not live. It eases there
 * with SmoothDamp, then adds the shaker's vertical output.
 */
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraYShake : MonoBehaviour
{
    private Vector3 _smoothedPos;
    private Vector3 _smoothVel;
    private Vector3 _basePos;
    [SerializeField] private Shakeable _shaker;

    void Start()
    {
        _basePos = transform.position;
    }

    private void OnLanded(float force)
    {
        _shaker.Shake(force);
    }

    private void LateUpdate()
    {
        var newPos = _basePos;
        if (!GameManager.GameIsLive)
        {
            // Adds the base height again, doubling it: a camera at y 10 aims for y 20.
            newPos = _basePos + _basePos.y * Vector3.up;
        }

        _smoothedPos = Vector3.SmoothDamp(transform.position, newPos, ref _smoothVel, 0.3f);
        transform.position = _smoothedPos + Vector3.up * _shaker.outputMovement.y;
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
    }
}
