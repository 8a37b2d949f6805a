/*
 * Fades every Graphic under this object, inactive ones included, by scaling each one's recorded
 * alpha with an animation curve over time. A start call restores any alphas a running fade had
 * scaled and stops it. It then runs a coroutine that records current alphas with PushAlha, calls
 * Blend each frame, and writes the recorded alphas back with PopAlpha before the optional
 * callback. Duration and both curves come from an active UIEffect_ConfigManager in the parents
 * when there is one, else from the serialized fields. In play mode a fade-in starts from Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[DisallowMultipleComponent]
[RequireComponent(typeof(Graphic))]
public class UIEffect_Fade : UIEffectBase
{
    private Graphic[] _graphics;
    /// <summary>
    /// One entry per element of _graphics, in the same order: the alpha each had when the fade
    /// began, which Blend treats as the upper bound.
    /// </summary>
    private float[] _alphaValues;
    /// <summary>
    /// True from PushAlha until PopAlpha; the start calls check it so that alphas left scaled by a
    /// stopped coroutine are written back first.
    /// </summary>
    private bool _fading;

    public delegate void OnFadeCompleteDelegate();

    [SerializeField] private AnimationCurve _fadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// Read once, when a start call is made, so later changes to the config manager do not affect a
    /// fade already running.
    /// </summary>
    public float Duration
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active)
            {
                return ConfigManager.Ref.FadeParameters.Duration;
            }
            else
            {
                return _duration;
            }
        }
    }

    [SerializeField] private AnimationCurve _fadeOutCurve = AnimationCurve.Linear(0, 0, 1, 1);

    public AnimationCurve FadeInCurve
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active)
            {
                return ConfigManager.Ref.FadeParameters.FadeInCurve;
            }
            else
            {
                return _fadeInCurve;
            }
        }
    }

    public AnimationCurve FadeOutCurve
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active)
            {
                return ConfigManager.Ref.FadeParameters.FadeOutCurve;
            }
            else
            {
                return _fadeOutCurve;
            }
        }
    }

    [SerializeField] private float _duration = 1.0f;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying == true)
        {
            StartFadeIn();
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Start Fade In Effect
    /// </summary>
    public void StartFadeIn(OnFadeCompleteDelegate onComplete = null)
    {
        // Passes the Duration property on, so an active config manager's value takes precedence
        // over the serialized one.
        StartFadeIn(Duration, onComplete);
    }

    /// <summary>
    /// Start Fade Out Effect
    /// </summary>
    public void StartFadeOut(OnFadeCompleteDelegate onComplete = null)
    {
        StartFadeOut(Duration, onComplete);
    }

    /// <summary>
    /// Start Fade In Effect with duration
    /// </summary>
    public void StartFadeIn(float duration, OnFadeCompleteDelegate onComplete = null)
    {
        // Stopping first keeps two fades from writing alpha at once. A stopped fade's recorded
        // alphas are restored first, so the next PushAlha records the originals.
        if (_fading) PopAlpha();
        // StopAllCoroutines ends the previous fade without invoking its callback.
        StopAllCoroutines();
        StartCoroutine(FadeIn(duration, onComplete, FadeInCurve));
    }

    /// <summary>
    /// Start Fade Out Effect with duration
    /// </summary>
    public void StartFadeOut(float duration, OnFadeCompleteDelegate onComplete = null)
    {
        if (_fading) PopAlpha();
        StopAllCoroutines();
        StartCoroutine(FadeOut(duration, onComplete, FadeOutCurve));
    }

    private void PushAlha()
    {
        // The array is rebuilt for each fade, so graphics added since the last fade are included.
        _graphics = GetComponentsInChildren<Graphic>(true);
        _alphaValues = new float[_graphics.Length];
        _fading = true;
        for (int i = 0; i < _graphics.Length; i++)
        {
            _alphaValues[i] = _graphics[i].color.a;
        }
    }

    private void PopAlpha()
    {
        _fading = false;
        for (int i = 0; i < _graphics.Length; i++)
        {
            Color col = _graphics[i].color;
            col.a = _alphaValues[i];
            _graphics[i].color = col;
        }
    }

    private void Blend(float t)
    {
        for (int i = 0; i < _graphics.Length; i++)
        {
            Color col = _graphics[i].color;
            // Example: a recorded alpha of 0.8 with t = 0.5 gives 0.4, and t = 1 gives 0.8 back,
            // so with t in 0..1 alpha never exceeds its recorded value.
            col.a = t * _alphaValues[i];
            _graphics[i].color = col;
        }
    }

    private IEnumerator FadeIn(float duration, OnFadeCompleteDelegate onComplete = null, AnimationCurve curve = null)
    {
        float time = 0f;

        PushAlha();

        // time is advanced after Blend, so the first frame uses factor 0 and the last drawn frame
        // may fall short of 1. PopAlpha then sets the recorded values exactly. Example: with a
        // duration of 1 and a linear curve, time 0.25 turns an alpha of 0.8 into 0.2.
        while (time <= duration)
        {
            float factor = time / duration;
            if (curve != null)
            {
                factor = curve.Evaluate(factor);
            }

            // The clamp keeps a curve that overshoots 0..1 from giving a negative alpha or one
            // above the recorded value.
            factor = Mathf.Clamp(factor, 0, 1);
            Blend(factor);
            time += Time.deltaTime;

            yield return null;
        }

        PopAlpha();

        if (onComplete != null)
        {
            onComplete();
        }

        yield break;
    }

    private IEnumerator FadeOut(float duration, OnFadeCompleteDelegate onComplete = null, AnimationCurve curve = null)
    {
        float time = 0f;

        PushAlha();

        while (time <= duration)
        {
            float factor = time / duration;
            if (curve != null)
            {
                // The fade-out curve is read forward and then inverted. With the default linear
                // curve, time 0.25 of a 1 second fade gives a factor of 0.75.
                factor = 1.0f - curve.Evaluate(factor);
            }
            else
            {
                factor = 1.0f - factor;
            }

            factor = Mathf.Clamp(factor, 0, 1);
            Blend(factor);
            time += Time.deltaTime;

            yield return null;
        }

        // Ends the same way as FadeIn: PopAlpha clears _fading and writes back the recorded
        // alphas, then the callback runs.
        PopAlpha();

        if (onComplete != null)
        {
            onComplete();
        }

        yield break;
    }
}
