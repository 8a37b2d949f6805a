/*
 * Animates the cinema's ambient lighting, both dimming and brightening around video preview and
 * switching the light fully off or on. Each public Start method first calls StopAllAnimation and
 * then starts one coroutine. That coroutine steps a normalized value every frame through
 * SetAnimationLight, which clamps it, maps it through a curve and sends the result to
 * TransitionManager, SwitchSeat and the recommendation window. Shared state carries across
 * interruptions: _lastAdjustAnimationProgress lets a reversed dim or brighten resume part-way, and
 * TotallyBright records the target level. The four running flags let StopAllAnimation run the
 * matching completion step before it kills the coroutines.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using solvodex;

public class CinemaAmbientLightManager : MonoBehaviourSingleton<CinemaAmbientLightManager>{
    public delegate void LightChangedCallback();
    /// <summary>
    /// Built in InitComponents as an ease-in-out from (0, 0.3) to (1, 1), so its first and second
    /// key values become MinBrightness 0.3 and MaxBrightness 1.
    /// </summary>
    AnimationCurve AdjustBrightnessCurve;
    [ReadOnly]
    public float AdjustBrightnesssDuration; //Seconds for animation
    [ReadOnly]
    public float SwitchLightDuration; //Seconds for animation
    [ReadOnly]
    public float TemporaryTurnOffLightDuration;

    private float MaxBrightness; 
    private float MinBrightness;
    /// <summary>
    /// Fraction of AdjustBrightnesssDuration that the next dim or brighten must run. Starting at 1
    /// means a full-length first animation. Both coroutines store it so that reversing mid-way
    /// continues from the current level instead of jumping.
    /// </summary>
    private float _lastAdjustAnimationProgress = 1;
    /// <summary>
    /// Set before the coroutine starts, so CurrentBrightness and turnOnLight see the new target
    /// even when the adjustment is skipped or stopped.
    /// </summary>
    private bool TotallyBright = true;

    private CinemaSceneType targetBrightScene;
    private CinemaSceneType targetDarkScene;
    public void SetAmbientTargetSceneType(CinemaSceneType _bright, CinemaSceneType _dark)
    {
        targetBrightScene = _bright;
        targetDarkScene = _dark;
    }
    public float CurrentBrightness
    {
        get
        {
            return TotallyBright ? MaxBrightness : MinBrightness;
        }
    }
    /// <summary>
    /// The adjustment coroutines run only for the video-detail preview, with no view lock, and with
    /// the light on and not mid-switch. In every other case they exit at once, leaving their
    /// running flag false.
    /// </summary>
    bool shouldAdjustAmbientLight
    {
        get
        {
            bool isVideoScreen = MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType == VideoOverviewType.VIDEODETAIL_PREVIEW;
            return isVideoScreen
                && ViewLockProcess.IsLocking == false
                && MonoBehaviourSingleton<SwitchLight>.Instance.IsTurningOff == false
                && MonoBehaviourSingleton<SwitchLight>.Instance.IsTurningOn == false
                && MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn;
        }
    }

    protected override void InitComponents()
    {
        base.InitComponents();

        AdjustBrightnessCurve = AnimationCurve.EaseInOut(0, 0.3f, 1, 1);
        MinBrightness = AdjustBrightnessCurve.keys[0].value;
        MaxBrightness = AdjustBrightnessCurve.keys[1].value;
        SetAmbientTargetSceneType(CinemaSceneType.Cinema_Bright, CinemaSceneType.Cinema_Dark);
    }


    #region Controller Function

    /// <summary>
    /// The dark scene type and TotallyBright are recorded even when shouldAdjustAmbientLight makes
    /// the coroutine exit without animating.
    /// </summary>
    public void StartDecreaseBrightness()
    {
        // Stopping first runs the interrupted animation's completion step, such as switching to
        // the dark scene or firing an after-callback, before this one starts.
        StopAllAnimation();
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SetSceneType(targetDarkScene);
        TotallyBright = false;
        StartCoroutine(decreaseBrightness());
    }

    public void StartIncreaseBrightness()
    {
        StopAllAnimation();
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SetSceneType(targetBrightScene);
        TotallyBright = true;
        StartCoroutine(increaseBrightness());
    }

    public void StartTurnOffLight(LightChangedCallback beforeTurnOff, LightChangedCallback afterTurnOff, bool temporaryTurnOff = false)
    {
        StopAllAnimation();
        _beforeTurnOffLightCallback = beforeTurnOff;
        _afterTurnOffLightCallback = afterTurnOff;

        StartCoroutine(turnOffLight(temporaryTurnOff));
    }

    public void StartTurnOnLight(LightChangedCallback beforeTurnOn, LightChangedCallback afterTurnOn, bool temporaryTurnOff = false)
    {
        StopAllAnimation();
        _beforeTurnOnLightCallback = beforeTurnOn;
        _afterTurnOnLightCallback = afterTurnOn;

        StartCoroutine(turnOnLight(temporaryTurnOff));
    }

    #endregion

    #region Animation Curoutine
    bool isAnimationRunning_Decrease = false;
    bool isAnimationRunning_Increase = false;
    bool isAnimationRunning_TurningOn = false;
    bool isAnimationRunning_TurningOff = false;
    System.Collections.IEnumerator decreaseBrightness()
    {
        // Exiting here leaves isAnimationRunning_Decrease false, so StopAllAnimation will not run
        // afterDecreasingAnimation for this call.
        if (!shouldAdjustAmbientLight)
            yield break;

        isAnimationRunning_Decrease = true;
        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(true);
        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(true);
        // The bright scene stays active for the whole fade; the dark scene is applied only in
        // afterDecreasingAnimation.
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchScene(targetBrightScene);

        // Example with duration 2 s and progress 1: t starts at 2. A 0.5 s frame leaves t at 1.5,
        // value 0.75, and applies curve(0.75). Progress becomes 0.25, so a brighten started now
        // would run only 0.5 s.
        float t = _lastAdjustAnimationProgress * AdjustBrightnesssDuration;

        float value;
        while (t > 0)
        {
            t -= Time.deltaTime;
            value = t / AdjustBrightnesssDuration;

            SetAnimationLight(value, AdjustBrightnessCurve);
            _lastAdjustAnimationProgress = (1 - value);
            yield return null;
        }
        // The last loop step can leave value below 0. The clamp covers that, and this call pins
        // the light exactly to curve(0), which is MinBrightness.
        SetAnimationLight(0, AdjustBrightnessCurve);

        // Waits one frame so the final value is shown before transitions and the assist eye are
        // switched off.
        yield return null;

        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(false);
        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(false);

        afterDecreasingAnimation();
    }

    System.Collections.IEnumerator increaseBrightness()
    {
        if (!shouldAdjustAmbientLight)
            yield break;

        isAnimationRunning_Increase = true;
        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(true);
        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(true);
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchScene(targetBrightScene);

        // Example: a dim interrupted at value 0.75 stored progress 0.25. With duration 2 s, t
        // starts at 0.5, and value climbs from 0.75 to 1 instead of restarting from 0.
        float t = _lastAdjustAnimationProgress * AdjustBrightnesssDuration;
        float value;
        while (t > 0)
        {
            t -= Time.deltaTime;
            value = (1 - t / AdjustBrightnesssDuration);

            SetAnimationLight(value, AdjustBrightnessCurve);
            // This equals value, so a dim started next would begin at the same level and run for
            // that fraction of the duration.
            _lastAdjustAnimationProgress = (1 - t / AdjustBrightnesssDuration);
            yield return null;
        }
        SetAnimationLight(1, AdjustBrightnessCurve);

        yield return null;

        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(false);
        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(false);

        afterIncreasingAnimation();
    }
    /// <summary>
    /// Each Start call overwrites these, and the after-callbacks are invoked by the completion
    /// methods, including when StopAllAnimation interrupts.
    /// </summary>
    public LightChangedCallback _beforeTurnOffLightCallback;
    public LightChangedCallback _afterTurnOffLightCallback;
    public LightChangedCallback _beforeTurnOnLightCallback;
    public LightChangedCallback _afterTurnOnLightCallback;

    System.Collections.IEnumerator turnOffLight(bool temporaryTurnOff)
    {
        isAnimationRunning_TurningOff = true;
        if (_beforeTurnOffLightCallback != null)
            _beforeTurnOffLightCallback();

        // A temporary turn-off runs with the assist eye off; a full turn-off enables it for the
        // animation.
        if (temporaryTurnOff)
            MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(false);
        else
            MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(true);

        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(true);
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchScene(targetBrightScene);
        
        // The curve runs from 0 up to TransitionManager's average. Because it is driven by t /
        // duration, the light starts at that average and ends at 0.
        AnimationCurve _switchLightCurve = AnimationCurve.EaseInOut(0, 0, 1, MonoBehaviourSingleton<TransitionManager>.Instance.GetAverageValueOfTrans());
        

        // For a full turn-off, t can exceed SwitchLightDuration, and the clamp then holds the
        // light at the curve's top first. Example: progress 0.25, adjust 2 s, switch 1 s gives t =
        // 2.5. The light holds for 1.5 s, then fades over 1 s.
        float t = (1 - _lastAdjustAnimationProgress) * AdjustBrightnesssDuration + SwitchLightDuration;
        t = temporaryTurnOff ? TemporaryTurnOffLightDuration: t;

        float animationDuration = temporaryTurnOff ? TemporaryTurnOffLightDuration : SwitchLightDuration;
        while (t > 0)
        {
            t -= Time.deltaTime;
            SetAnimationLight(t / animationDuration, _switchLightCurve);
            yield return null;
        }
        SetAnimationLight(0, _switchLightCurve);

        yield return null;

        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(false);
        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(false);

        afterTurningOffAnimation();

    }

    System.Collections.IEnumerator turnOnLight(bool temporaryTurnOff)
    {
        isAnimationRunning_TurningOn = true;
        if (_beforeTurnOnLightCallback != null)
            _beforeTurnOnLightCallback();
        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(true);
        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(true);
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchScene(targetBrightScene);

        // The light fades in from 0 to MaxBrightness (1) when TotallyBright is set, otherwise to
        // MinBrightness (0.3).
        float LightOnBrightness = TotallyBright ? MaxBrightness : MinBrightness;
        AnimationCurve _curve = AnimationCurve.EaseInOut(0, 0, 1, LightOnBrightness);
             
        float t = temporaryTurnOff ? TemporaryTurnOffLightDuration : SwitchLightDuration;

        float animationDuration = temporaryTurnOff ? TemporaryTurnOffLightDuration : SwitchLightDuration;
        while (t > 0)
        {
            t -= Time.deltaTime;
            // As t falls from the duration to 0, the input rises from 0 to 1, so the curve climbs
            // from darkness to LightOnBrightness.
            SetAnimationLight(1 - t / animationDuration, _curve);
            yield return null;
        }
        SetAnimationLight(1, _curve);
        
        yield return null;

        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(false);
        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(false);

        afterTurningOnAnimation();
    }
    #endregion

    #region Animation Callback
    void afterDecreasingAnimation()
    {
        // Also runs when StopAllAnimation interrupts a dim, so the dark scene is applied even if
        // the fade did not finish.
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchScene(targetDarkScene);
        isAnimationRunning_Decrease = false;
    }

    void afterIncreasingAnimation()
    {
        isAnimationRunning_Increase = false;
    }
    
    void afterTurningOffAnimation()
    {
        isAnimationRunning_TurningOff = false;

        if (_afterTurnOffLightCallback != null)
            _afterTurnOffLightCallback();
    }

    void afterTurningOnAnimation()
    {
        // Replaces the bright scene forced during the animation with CinemaObjSwitchManager's own
        // current scene type.
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchScene(MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.currentSceneType);
        isAnimationRunning_TurningOn = false;

        if (_afterTurnOnLightCallback != null)
            _afterTurnOnLightCallback();
    }

    /// <summary>
    /// Each input is clamped to 0..1 before curve evaluation, so overshooting loop values are safe.
    /// The recommendation buttons are updated only when the active scene name lacks "Standalone"
    /// and that window exists.
    /// </summary>
    void SetAnimationLight(float value, AnimationCurve _curve)
    {
        value = Mathf.Clamp01(value);
        value = _curve.Evaluate(value);

        MonoBehaviourSingleton<TransitionManager>.Instance.UpdateAnimation(value);
        MonoBehaviourSingleton<SwitchSeat>.Instance.SetWallBtnsColor(value);
        if (SceneManager.GetActiveScene().name.IndexOf("Standalone") == -1 && VideoRecommendWindow_Cinema.Instance != null)
            VideoRecommendWindow_Cinema.Instance.SetRecommendBtnsColor(value);
    }
    #endregion


    /// <summary>
    /// Completion steps run before StopAllCoroutines, so scene switches, flag resets and
    /// after-callbacks still happen for interrupted animations. The assist eye and transitions are
    /// then forced off, whatever state the stopped coroutine left.
    /// </summary>
    public void StopAllAnimation()
    {
        if (isAnimationRunning_Decrease)
            afterDecreasingAnimation();
        if (isAnimationRunning_Increase)
            afterIncreasingAnimation();
        if (isAnimationRunning_TurningOff)
            afterTurningOffAnimation();
        if (isAnimationRunning_TurningOn)
            afterTurningOnAnimation();

        MonoBehaviourSingleton<SolvodexCameraRig>.Instance.SwitchAssistEye(false);
        MonoBehaviourSingleton<TransitionManager>.Instance.EnableTransitions(false);
        StopAllCoroutines();
    }
}
