using System.Collections;
using UnityEngine;

/// <summary>
/// The tutorial's screen fade: a fade out or in takes the given time, then calls back. Nothing is drawn here, so only
/// its timing is kept.
/// </summary>
public class Transition : MonoBehaviour
{
    public void StartFadeOut(float duration, System.Action onComplete)
    {
        StartCoroutine(Fade(duration, onComplete));
    }

    public void StartFadeIn(float duration, System.Action onComplete)
    {
        StartCoroutine(Fade(duration, onComplete));
    }

    private IEnumerator Fade(float duration, System.Action onComplete)
    {
        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            yield return null;
        }
        onComplete();
    }
}
