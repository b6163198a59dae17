/*
 * Obstacle that pops in with an elastic scale-up. When an object on layer 8 hits it, it pushes
 * that object away horizontally and plays a squash pulse.
 */
using UnityEngine;

public class Bumper : MonoBehaviour
{
    private float _baseScale;
    [SerializeField] private float _force = 2f;

    private void Awake()
    {
    }

    /// <summary>
    /// Configurar el objeto
    /// </summary>
    void Start()
    {
        // Base scale is read from the x axis and restored uniformly.
        _baseScale = transform.localScale.x;
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one * _baseScale, 0.5f).setEase(LeanTweenType.easeOutElastic);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == 8)
        {
            // The contact normal is negated and scaled by 25 × _force (50 with the default 2), and
            // y is zeroed so the impulse stays flat.
            Vector3 dir = -collision.contacts[0].normal * 25 * _force;
            dir.y = 0;
            collision.rigidbody.AddForce(dir, ForceMode.Impulse);
            // Cancelling first stops the intro tween from fighting the 1.6× pulse that eases back
            // over 0.2 seconds.
            LeanTween.cancel(gameObject);
            transform.localScale = Vector3.one * 1.6f * _baseScale;
            LeanTween.scale(gameObject, Vector3.one * _baseScale, 0.2f).setEase(LeanTweenType.easeOutBack);
        }
    }
}
