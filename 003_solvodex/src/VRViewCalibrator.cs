/*
 * Runs a view-recentering step for a head-mounted display. It shows an indicator overlay, waits
 * for a click, the back key or an optional countdown, then recenters the device and restores the
 * cursor or the Daydream controller. CalibrateView starts the StartCalibration coroutine and
 * subscribes a one-shot callback to CalibrationDone. BeginCalibrationState draws the indicator on
 * an allocated layer and sets _calibrating; TurnOffCalibrationEffect frees that layer, clears the
 * flag, posts a raycaster-update message and raises CalibrationDone. The indicator texture is
 * drawn once in InitComponents and redrawn each countdown second with the remaining number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SolvodexUISlate = solvodex.SolvodexUISlate;
using solvodex;

public class VRViewCalibrator : MonoBehaviourSingleton<VRViewCalibrator>
{
    #region Property
    public int IndicatorTexSizeX = 512;
    public int IndicatorTexSizeY = 512;
    public Transform ViewReference;
    public solvodex.GazeCursor Cursor;
    public GameObject DayDreamController;
    public Texture2D IndicatorTex;
    public bool AutoCalibration;
    private TextureOverlay    _Indicator;
    private SolvodexUIRenderTexture _solvodexRenderTexture;
    private FontData _fontData;
    private SolvodexML _layer;
    /// <summary>
    /// True between TurnOnCalibrationEffect and TurnOffCalibrationEffect; the wait loop, back-key
    /// cancel and re-entry guard all read it.
    /// </summary>
    private bool _calibrating;
    private Coroutine countDownCoroutine;
    public event System.Action CalibrationDone;
    public bool IsCalibrating {
      get { return _calibrating;}
    }
    #endregion

    #region API
    public void CalibrateView(System.Action afterCalibrationDone)
    {
      Debug.Log("Start Calibration View");
      // A call made while calibrating is ignored, and the callback passed with it is dropped too.
      if(IsCalibrating) return;
      StartCoroutine(StartCalibration());
      System.Action handler = null;
      // The handler removes itself before running the callback, so each callback runs at most once
      // even though CalibrationDone is raised on every turn-off.
      handler = () => {
        CalibrationDone -= handler;
        if(afterCalibrationDone != null) afterCalibrationDone();
      };
      CalibrationDone += handler;
    }

    IEnumerator StartCalibration()
    {
      BeginCalibrationState();

      MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.BackKey, TryCancelCalibration);
      // The first ClickUp check happens one frame later, so a click in the starting frame is not
      // seen.
      yield return null;
      // The loop also ends without recentering when the back key or the countdown clears
      // _calibrating.
      while(IsCalibrating) {
        if (InputAdaptor.ClickUp) {
          yield return StartCoroutine(EndCalibrationState());
          yield break;
        }
        yield return null;
      }
    }
    #endregion


    #region Calibration State
    public void BeginCalibrationState()
    {
      // With no ViewReference nothing is shown and _calibrating stays false, so StartCalibration's
      // loop exits at once.
      if (ViewReference == null) {
          return;
      }
      TurnOnCalibrationEffect();
      if(AutoCalibration) {
        // CountdownCalibration(5) shows 5, 4, 3, 2, 1, 0 one real second apart, so auto
        // calibration ends after about six seconds.
        countDownCoroutine = StartCoroutine(CountdownCalibration(5));
      }
      InputManager.DisableAllRaycastModule(gameObject);
    }

    public IEnumerator EndCalibrationState()
    {
      if(DayDreamControllerAdaptor.dayDreamState == DayDreamConnectionState.Connected)
      {
        DayDreamControllerAdaptor.ResetControllerYawRotation();
      }
      // The overlay stays up until the recenter coroutine has finished.
      yield return StartCoroutine(RecenterProcess());
      TurnOffCalibrationEffect();
      if (DayDreamControllerAdaptor.dayDreamState == DayDreamConnectionState.Connected) {
       DayDreamControllerAdaptor.GetControllerYawRotation();
      }
    }

    bool TryCancelCalibration()
    {
      // Returns true only when an open calibration was closed; cancelling hides the overlay but
      // skips RecenterProcess.
      if(!IsCalibrating) return false;
      TurnOffCalibrationEffect();
      return true;
    }

    void TurnOnCalibrationEffect(){
      // Without an assigned cursor, it is looked up on the "SolvodexCameraRig" object and then
      // hidden for the duration.
      if(Cursor == null)
        Cursor = GameObject.Find("SolvodexCameraRig").GetComponent<solvodex.GazeCursor>();
      Cursor.enabled = false;
      if (DayDreamController != null) {
        DayDreamController.SetActive(false);
      }

      // The layer allocated here is hidden and freed in TurnOffCalibrationEffect; Show must sit
      // between Begin and End.
      _layer = SolvodexMLManager.AllocLayer(1);
        _layer.Begin();
        _Indicator.Show(_layer);
        _layer.End();

        _calibrating = true;
    }

    void TurnOffCalibrationEffect()
    {
      Debug.Log("Turn off calibartion effect");
      // Stopping the countdown keeps it from running EndCalibrationState after a click or a cancel
      // has already ended calibration.
      if(countDownCoroutine != null){StopCoroutine(countDownCoroutine); countDownCoroutine = null;}
      // Needs the layer from TurnOnCalibrationEffect; it is freed and nulled below, so each
      // turn-on pairs with exactly one turn-off.
      _layer.Begin();
      _Indicator.Hide(_layer);
      _layer.End();
      SolvodexMLManager.FreeLayer(_layer);
      _layer = null;

      _calibrating = false;
      MessageUpdateCurrentRaycatser message = new MessageUpdateCurrentRaycatser();
      message.messageID = MessageType.UPDATE_CURRENT_RAYCASTER;
      // The message carries whether the Daydream module is active, so the receiver can pick the
      // matching raycaster.
      message.type = DayDreamControllerAdaptor.isDayDreamModule;
      GUIMessageCenter.GetInstance().PostGUIMessage(message);

      // The controller takes priority; otherwise the gaze cursor is re-enabled in the Main scene,
      // and elsewhere CursorManager decides its state.
      if (DayDreamControllerAdaptor.isDayDreamModule && DayDreamController != null) {
        DayDreamController.SetActive(true);
      } else if(Cursor != null) {
        if(SceneLoader.Instance.State == SceneLoader.SceneState.Main) {
          Cursor.enabled = true;
        } else {
          CursorManager.Instance.RefreshCursorState();
        }
      }

      if(CalibrationDone != null)
        CalibrationDone();
    }

    IEnumerator RecenterProcess()
    {
        if (ViewReference == null) {
            yield break;
        }

        // Four frames are yielded after Recenter before the rotation below is read.
        SolvodexCameraRig.FindDevice().Recenter();
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        //sync yaw rotation to launcherapp first
        if(SceneLoader.Instance.State == SceneLoader.SceneState.Main) {
          // In the Main scene only the pitch of ViewReference is kept, with yaw and roll zeroed; a
          // reference pitched 10° gives a rotation of (10, 0, 0).
          Vector3 euler = transform.rotation.eulerAngles;
          euler.x = ViewReference.rotation.eulerAngles.x;
          euler.y = 0;
          euler.z = 0;
          transform.rotation = Quaternion.Euler(euler);
        }
    }

    /// <summary>
    /// Calls to this method are compiled only when UNITY_ANDROID is defined.
    /// </summary>
    [System.Diagnostics.Conditional ("UNITY_ANDROID")]
    void SyncCalibrationToVRSF()
    {
      solvodex.Pose headPose = SolvodexCameraRig.FindDevice().Sensor.GetHeadPose();
      Vector3 rot = SolvodexMathfUtils.Solvodex_GetEulerAngles(headPose.orientation);
      // Sends the head pitch and yaw, with roll fixed at 0.
      SolvodexJNI.SetVrsfCalibrationPose(rot.x, rot.y , 0);
    }
    #endregion


    #region Auto Calibration
    IEnumerator CountdownCalibration(int waitSeconds) {

      while (waitSeconds >= 0)
      {
          UpdateCaliMultiLayer(waitSeconds.ToString ());
          // Realtime waits keep the countdown running even when Time.timeScale is 0.
          yield return new WaitForSecondsRealtime(1);
          --waitSeconds;
      }

      // Reaching zero ends calibration the same way a click does.
      yield return this.StartCoroutine(EndCalibrationState());
    }
    #endregion


    #region Initialize
    protected override void InitComponents ()
    {
        base.InitComponents ();
        // The render texture and the overlay use the IndicatorTexSize values as they are when
        // InitComponents runs.
        _solvodexRenderTexture = new SolvodexUIRenderTexture(IndicatorTexSizeX, IndicatorTexSizeY, 0);
		_Indicator = new TextureOverlay (_solvodexRenderTexture.texture, IndicatorTexSizeX, IndicatorTexSizeY, true);
        InitFoldDate(ref _fontData);
        // The first draw has no countdown text.
        UpdateCaliMultiLayer ();
    }

    void UpdateCaliMultiLayer(string text = "")
    {
      // Each redraw clears the texture, blends IndicatorTex with source alpha and draws the text
      // inside the given rect in a fixed blue.
      _solvodexRenderTexture.Begin();
      _solvodexRenderTexture.Clear();
      _solvodexRenderTexture.DrawTexture(IndicatorTex, UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, 0);
      _solvodexRenderTexture.DrawText(_fontData, text, new Color(0.035f, 0.569f, 0.9176f), new Rect(0.4f, 0.3f, 0.2f, 0.1f), 1.0f, 0, new Material (Shader.Find ("AlmeVel/Font")));
      _solvodexRenderTexture.End ();
    }

    void InitFoldDate(ref FontData fontData)
    {
        // Starts from defaultFontData, then sets centred alignment, size 28 and the font loaded
        // from Resources.
        fontData = FontData.defaultFontData;
        fontData.alignment = TextAnchor.MiddleCenter;
        fontData.fontSize = 28;
        fontData.font = (Font)Resources.Load("font/SourceHanSansCN-Regular");
    }

    void OnDestroy ()
    {
        // Dropping all subscribers keeps a destroyed calibrator from holding or calling them.
        CalibrationDone = null;
    }
    #endregion
}
