/*
 * Grows the object from zero to its scene scale over _duration seconds, with an overshooting ease,
 * when it starts.
 */
using UnityEngine;

public class ScaleAppearance : MonoBehaviour
{
    Vector3 baseScale;
    [SerializeField] float _duration = 0.33f;

    void Start () {
	    baseScale = transform.localScale;
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, baseScale, _duration).setEase(LeanTweenType.easeOutBack);
	}

	void Update () {
	
	}
}
