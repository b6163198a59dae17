/*
 * Makes an object pulse in scale, ping-ponging between its base scale and ScaleAmount times that,
 * after StartDelay real-time seconds. With UntilClicked, a click on its Button stops the pulse for
 * good, and the stop is remembered in PlayerPrefs.
 */
using System.Collections;
using UnityEngine;

public class Breather : MonoBehaviour
{
    public float StartDelay = 2;
    public float Duration = 0.8f;
    public float ScaleAmount = 1.14f;
    public bool UntilClicked;
    private Vector3 baseScale;

    void Start()
    {
        if (UntilClicked)
        {
            // The flag is keyed by object name, so objects that share a name share it.
            if (PlayerPrefs.GetInt(gameObject.name, 0) == 1)
                return;

            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
        }

        baseScale = transform.localScale;
        StartCoroutine(DelayedStart());
    }

    private void OnClick()
    {
        PlayerPrefs.SetInt(gameObject.name, 1);
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
        transform.localScale = baseScale;
    }

    IEnumerator DelayedStart()
    {
        // Real-time waiting keeps the delay running even when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(StartDelay);
        Breath();
    }

    private void Breath()
    {
        LeanTween.scale(gameObject, baseScale * ScaleAmount, Duration)
            .setEase(LeanTweenType.easeInOutSine)
            .setLoopPingPong();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
