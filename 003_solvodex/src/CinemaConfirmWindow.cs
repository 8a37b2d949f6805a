/*
 * Confirmation dialog shown at the end of playback, in one of two modes. In Loop mode it counts
 * down five seconds and then loops the video and closes. In ExitPlayer mode it hides the loop
 * button, counts down ten seconds and listens for WIFI_CHANGED; any state other than disconnected
 * stops the countdown and replays from the current time. Either button acts immediately, stops the
 * countdowns and closes the window.
 */
using solvodex;
using System.Collections;
using UnityEngine;

public class CinemaConfirmWindow : MonoBehaviour {
    public enum ConfirmType {
        Loop,
        ExitPlayer
    }
    SolvodexUIText countDownText;
    IEnumerator loopVideo;
    IEnumerator connectWifi;
    /// <summary>
    /// Expects child objects named "Loop", "Exit" and "CountDown". The click handlers are added on
    /// each call.
    /// </summary>
    public void Init (ConfirmType type) {
        SolvodexUISimpleButton loopBtn = transform.Find("Loop").GetComponent<SolvodexUISimpleButton>();
        SolvodexUISimpleButton exitBtn = transform.Find("Exit").GetComponent<SolvodexUISimpleButton>();
        countDownText = transform.Find("CountDown").GetComponent<SolvodexUIText>();
        loopBtn.OnClick += this.OnClickLoop;
        exitBtn.OnClick += this.OnClickExit;
        // The enumerators are kept so that StopExitPlayerHandler can stop exactly the Wi-Fi
        // countdown it started.
        loopVideo = CloceAndLoopVideo();
        connectWifi = TryConnectWifi();
        if (type == ConfirmType.Loop) {
            loopBtn.LabelText = LocalStrings.Instance().Get(51462);
            exitBtn.LabelText = LocalStrings.Instance().Get(51355);
            StartCoroutine(loopVideo);
        }
        else if (type == ConfirmType.ExitPlayer) {
            loopBtn.gameObject.SetActive(false);
            exitBtn.LabelText = LocalStrings.Instance().Get(51468);
            exitBtn.transform.localPosition = new Vector3(0, -100, 0);
            StartCoroutine(connectWifi);
        }
    }
    IEnumerator CloceAndLoopVideo () {
        // Shows 5, 4, 3, 2, 1, one real-time second each and unaffected by timeScale, then loops
        // the video.
        int countTime = 5;
        while (countTime != 0) {
            countDownText.TextString = countTime + LocalStrings.Instance().Get(51461);
            yield return new WaitForSecondsRealtime(1);
            countTime = countTime - 1;
        }
        MonoBehaviourSingleton<VideoPlayer>.Instance.LoopVideo();
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryCloseLoopConfimWindow();
    }
    IEnumerator TryConnectWifi () {
        // Registration runs on the coroutine's first step; the handler removes itself on success,
        // and OnDestroy removes it otherwise.
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.WIFI_CHANGED, StopExitPlayerHandler);
        int countTime = 10;
        while (countTime != 0) {
            countDownText.TextString = LocalStrings.Instance().Get(51466) + countTime; 
            yield return new WaitForSecondsRealtime(1);
            countTime = countTime - 1;
        }
        // When the ten seconds pass, only this message is shown and the window stays open until
        // Exit is pressed.
        countDownText.TextString = LocalStrings.Instance().Get(51467);
    }
    void StopExitPlayerHandler (MessageBase baseMessage) {
        WifiMessage wifiMessage = (WifiMessage)baseMessage;
        // A disconnect is ignored, so the countdown keeps running and the handler stays
        // registered.
        if (wifiMessage.state == WifiState.DISCONNECTED) {
            return;
        }
        this.StopCoroutine(connectWifi);
        StartCoroutine(retryToPlayVideo());
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.WIFI_CHANGED, StopExitPlayerHandler);
    }
    IEnumerator retryToPlayVideo () {
        // Waits one real-time second before replaying the same URL from the saved position.
        yield return new WaitForSecondsRealtime(1);
        MonoBehaviourSingleton<VideoPlayer>.Instance.Play(MonoBehaviourSingleton<VideoPlayer>.Instance.MediaUrl, MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s);
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryCloseLoopConfimWindow();
    }
    void OnClickLoop () {
        Debug.Log("OnClickLoop");
        MonoBehaviourSingleton<VideoPlayer>.Instance.LoopVideo();
        // Stops whichever countdown is running so it cannot also act after the user's choice.
        this.StopAllCoroutines();
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryCloseLoopConfimWindow();
    }
    void OnClickExit () {
        Debug.Log("OnClickExit");
        MonoBehaviourSingleton<PlayerController>.Instance.ExitPlayerImmediately();
        this.StopAllCoroutines();
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryCloseLoopConfimWindow();
    }
    void OnDestroy () {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.WIFI_CHANGED, StopExitPlayerHandler);
    }
}
