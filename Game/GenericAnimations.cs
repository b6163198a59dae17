/*
 * Static tween helpers: one fades a TextAdapter's alpha, the other snaps an object to a bump scale
 * and eases it back to one.
 */
using Assets.Scripts.UI;
using UnityEngine;

public class GenericAnimations : MonoBehaviour
{
    public static void FadeText(TextAdapter adapter, float to=0, float time = 0.4f)
    {
        if (adapter == null) return;

        LeanTween.cancel(adapter.gameObject);
        // The color is captured once, and each update writes it back with only the alpha changed.
        var color = adapter.color;

        LeanTween.value(adapter.gameObject, adapter.color.a, to, time)
            .setEase(LeanTweenType.easeInOutSine)
            .setOnUpdate(val =>
            {
                // The check runs again here because the tween can outlive the adapter.
                if (adapter == null) return;

                color.a = val;
                adapter.color = color;
            });
    }

    public static void ScaleBump(GameObject go, float bumpSize, float duration)
    {
        LeanTween.cancel(go);
        // The object eases back to a scale of one, not to its previous scale.
        go.transform.localScale = Vector3.one * bumpSize;
        LeanTween.scale(go, Vector3.one, duration)
            .setEase(LeanTweenType.easeOutBack);
    }
}
