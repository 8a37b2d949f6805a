/*
 * Routes system messages to the player and its UI while this object is enabled. Six
 * GUIMessageCenter handlers are registered in OnEnable and removed in OnDisable. Volume changes
 * redraw the volume button rows and the volume window. Screen off, headset removal, app pause and
 * lost focus all pause playback and show the pause UI. Screen on, the media key and a controller
 * connecting bring the setting UI back.
 */
using solvodex;
using UnityEngine;

public class CinemaMessageManager : MonoBehaviourSingleton<CinemaMessageManager> {
    CinemaBrightVolumeSetBtns[] volumeSetBtns;
    void OnEnable () {
        // Taken once per enable and including inactive children, so rows added later under
        // PlayerController are not updated until the next enable.
        volumeSetBtns = MonoBehaviourSingleton<PlayerController>.Instance.GetComponentsInChildren<CinemaBrightVolumeSetBtns>(true);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.VOLUME_CHANGED, OnVolumeChangeProcess);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.POWER_SCREEN_OFF, OnScreenOffMessage);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.POWER_SCREEN_ON, OnScreenOnMessage);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.HEADSET_OUT_CALLBACK, OnHeadSetPullOut);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.MEDIA_PLAY_PAUSE, OnMediaPlayPause);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.DPNCONTROLLER_STATE_CALLBACK, OnSolvodexControllerState);
    }
    void OnDisable () {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.VOLUME_CHANGED, OnVolumeChangeProcess);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.POWER_SCREEN_OFF, OnScreenOffMessage);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.POWER_SCREEN_ON, OnScreenOnMessage);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.HEADSET_OUT_CALLBACK, OnHeadSetPullOut);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.MEDIA_PLAY_PAUSE, OnMediaPlayPause);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.DPNCONTROLLER_STATE_CALLBACK, OnSolvodexControllerState);
    }
    void OnVolumeChangeProcess (MessageBase _message) {
        VolumeMessage message = (VolumeMessage)_message;
        // The message value goes through Solvodex_AdjustRange(150, 100) and is then truncated to
        // int for the buttons and the window.
        float currentVolume = message.value.Solvodex_AdjustRange(150, 100);
        
        foreach (var btns in volumeSetBtns) {
            if (btns.WindowType == CinemaWindowType.Volume) {
                btns.UpdateBtnState((int)currentVolume);
            }
        }
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryShowVolumeWindow().updateVolumeImage((int)currentVolume);
    }
    void OnHeadSetPullOut (MessageBase message) {
        // Every pausing path here passes true, which is also what OnMediaPlayPause passes while
        // the video is playing.
        MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(true);
        MonoBehaviourSingleton<VideoUIManager>.Instance.ShowPausePlayUI();
    }
    void OnScreenOffMessage (MessageBase _message) {
        MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(true);
        MonoBehaviourSingleton<VideoUIManager>.Instance.ShowPausePlayUI();
    }
    void OnScreenOnMessage (MessageBase _message) {
        // When the expansion bar and setting UI cannot be turned on, the UI is turned to face the
        // user instead.
        if (MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOnExpansionBarAndSettingUI(true) == false) {
            MonoBehaviourSingleton<VideoUIManager>.Instance.SetUIFaceUser();
        }
        MonoBehaviourSingleton<VideoUIManager>.Instance.ShowPausePlayUI();
    }
    void OnMediaPlayPause (MessageBase _message) {
        // Passing IsPlaying toggles playback: a playing video gets true, the value the pausing
        // handlers use.
        MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(MonoBehaviourSingleton<VideoPlayer>.Instance.IsPlaying);
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOnExpansionBarAndSettingUI(true);
    }
    void OnApplicationPause (bool Pause) {
        // Only going into pause is handled; resuming does not restart playback.
        if (Pause == true) {
            MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(true);
            MonoBehaviourSingleton<VideoUIManager>.Instance.ShowPausePlayUI();
            return;
        }
    }
    void OnApplicationFocus (bool Focus) {
        if (Focus == false) {
            MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(true);
            MonoBehaviourSingleton<VideoUIManager>.Instance.ShowPausePlayUI();
            return;
        }
    }
    void OnSolvodexControllerState (MessageBase message) {
        MessageSolvodexControllerStateChange m = (MessageSolvodexControllerStateChange)message;
        // Only a newly connected controller reopens the setting UI; other states are ignored.
        switch(m.type) {
            case DayDreamConnectionState.Connected:
                MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOnExpansionBarAndSettingUI(true);
            break;
        }
    }
}
