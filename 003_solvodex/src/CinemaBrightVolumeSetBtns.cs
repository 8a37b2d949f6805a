/*
 * Drives a row of buttons that sets either the screen backlight or the video volume in steps of
 * ten percent. Two static accessors lazily search MediaPlayerAdapter's current setting bar and
 * keep one component per WindowType. InitDataHandler binds a get and a set delegate once per
 * component, either to native integer values or to VideoPlayer. Clicks go through
 * SetDataToBackend, which highlights buttons up to the clicked one and writes the percent.
 * UpdateBtnState redraws the row from a percent read back at start, on resume or focus, or when
 * called from outside.
 */
using solvodex;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class CinemaBrightVolumeSetBtns : MonoBehaviour {
    private delegate int dataGetHandler();
    private delegate void dataSetHandler(float percent);
    static CinemaBrightVolumeSetBtns _instance_Bright;
    static CinemaBrightVolumeSetBtns _instance_volume;
    /// <summary>
    /// The UnityEngine.Object bool check also treats a destroyed component as missing, which
    /// triggers a new search of the active setting bar.
    /// </summary>
    public static CinemaBrightVolumeSetBtns Instance_Bright {get {
            if (!_instance_Bright) {
                CinemaBrightVolumeSetBtns.InitInstance();
            }
            return _instance_Bright;
    } }
    public static CinemaBrightVolumeSetBtns Instance_volume {get {
            if (!_instance_volume) {
                CinemaBrightVolumeSetBtns.InitInstance();
            }
            return _instance_volume;
    } }
    
    public CinemaWindowType WindowType;
    Texture btnDefaultTexture, btnPressTexture;
    /// <summary>
    /// Collects child buttons on first use, including inactive ones, and wires their clicks only
    /// then. The textures come from the first button, so at least one button must exist.
    /// </summary>
    SolvodexUISimpleButton[] Btns{get{
            if (_Btns == null) {
                _Btns = transform.GetComponentsInChildren<SolvodexUISimpleButton>(true);
                for (int i = 0; i != _Btns.Length; i++) {
                    // Copying the loop variable gives each closure its own index; capturing i
                    // directly would share one variable across all handlers.
                    int targetIndex = i;
                    _Btns[i].OnClick += delegate(){
                        SetDataToBackend(targetIndex);
                    };
                }
                btnDefaultTexture = _Btns[0].NormalImage;
                btnPressTexture = _Btns[0].PressedImage;
            }
            return _Btns;
    }}
    SolvodexUISimpleButton[] _Btns;
    /// <summary>
    /// If several components share a WindowType, the last one found becomes the instance. Every
    /// component found gets its handlers initialized, even before its own Start.
    /// </summary>
    static void InitInstance () {
        CinemaBrightVolumeSetBtns[] btnsList = MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.currentActiveSettingBar.GetComponentsInChildren<CinemaBrightVolumeSetBtns>(true);
        for (int i = 0; i != btnsList.Length; i++) {
            CinemaBrightVolumeSetBtns _btns = btnsList[i];
            if (_btns.WindowType == CinemaWindowType.Brightness) {
                _instance_Bright = _btns;
            }
            else if (_btns.WindowType == CinemaWindowType.Volume) {
                _instance_volume = _btns;
            }
            _btns.InitDataHandler();
        }
    }
    void Start () {
        InitDataHandler();
    }
    dataSetHandler setDataHandler;
    dataGetHandler getDataHandler;
    void InitDataHandler () {
        // Both InitInstance and Start call this, so the guard keeps the handlers from being
        // rebuilt.
        if (setDataHandler != null && getDataHandler != null) {
            return;
        }
        if (this.WindowType == CinemaWindowType.Brightness) {
            IntPtr lightPtr = Marshal.StringToHGlobalAnsi("back_light");
            setDataHandler = delegate(float percent) {
                // The percent is truncated to int, passed through Solvodex_AdjustRange(100, 28)
                // and offset by 3. The getter below subtracts 3 and calls it with the arguments
                // swapped.
                int percentNum = ((int)percent).Solvodex_AdjustRange(100, 28) + 3;
                Debug.Log("Set bright value is " + percentNum);
                Composer.DpnuSetIntValue(lightPtr, percentNum);
            };
            getDataHandler = delegate() {
                int light = Composer.DpnuGetIntValue(lightPtr, 0);
                int percentNum = (light - 3).Solvodex_AdjustRange(28, 100);
                return percentNum;
            };
        }
        else {
            setDataHandler = delegate(float percent) {
                MonoBehaviourSingleton<VideoPlayer>.Instance.SetAudioVolume(percent);
            };
            getDataHandler = delegate() {
                return MonoBehaviourSingleton<VideoPlayer>.Instance.GetAudioVolume();
            };
        }
        UpdateBtnState(getDataHandler());
    }
    public void UpdateBtnState (int currentDataPercent) {
        // Every button whose index is at most highlightBtn shows the pressed texture, and the rest
        // show the default.
        int highlightBtn = currentDataPercent.Solvodex_AdjustRange(100, 10) - 1;
        for (int i = 0; i != Btns.Length; i++) {
            if (i <= highlightBtn) {
                SwitchBtnDefaultTexture(Btns[i], true);
            }
            else {
                SwitchBtnDefaultTexture(Btns[i], false);
            }
        }
    }
    void SetDataToBackend (int targetIndex) {
        targetIndex = targetIndex + 1;
        // Button index i maps to (i + 1) * 10 percent, so the third button (index 2) writes 30.
        // Nothing happens if the value read back already equals it.
        int targetPercent = targetIndex * 10;
        if (targetPercent == getDataHandler()) {
            return;
        }
        for (int i = 0; i != Btns.Length; i++) {
            if (i < targetIndex) {
                SwitchBtnDefaultTexture(Btns[i], true);
            }
            else {
                SwitchBtnDefaultTexture(Btns[i], false);
            }
        }
        setDataHandler(targetPercent);
    }
    void SwitchBtnDefaultTexture (SolvodexUISimpleButton targetBtn, bool toBeHighlight) {
        if (toBeHighlight) {
            // Highlighting swaps the button's normal image to the pressed texture, so it stays lit
            // while not pressed.
            targetBtn.NormalImage = btnPressTexture;
        }
        else {
            targetBtn.NormalImage = btnDefaultTexture;
        }
    }
    /// <summary>
    /// The value can change while the app is paused or unfocused, so the row is re-read on resume
    /// and on regaining focus.
    /// </summary>
    void OnApplicationPause (bool Pause) {
        if (Pause == false) {
            UpdateBtnState(getDataHandler());
        }
    }
    void OnApplicationFocus (bool Focus) {
        if (Focus == true) {
            UpdateBtnState(getDataHandler());
        }
    }
}
