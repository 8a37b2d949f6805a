/*
 * Click handlers for the setting bar's function buttons. Each logs its name and then forwards to a
 * singleton: view lock, light switching, the rotate window, or play and pause.
 */
using UnityEngine;
using solvodex;

public static class CinemaFunctionEntry
{
    public static void OnClickLock<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickLock");

        MonoBehaviourSingleton<ViewLockProcess>.Instance.StartLock(Vector3.zero);
    }

    public static void OnClickLightSwitch<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickLightSwitch");

        // Needs a child named "LightSwitch" that carries the button component. The expansion bar
        // and setting UI are closed before the light changes.
        SolvodexUISimpleButton lightSwitch = instance.transform.Find("LightSwitch").GetComponent<SolvodexUISimpleButton>();



        MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOffExpansionBarAndSettingUI(false);

        // The label gets one of two localized strings, chosen by the light state read before the
        // switch starts.
        if (MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn)
        {
            MonoBehaviourSingleton<SwitchLight>.Instance.StartTurnOffLight();
            lightSwitch.LabelText = LocalStrings.Instance().Get(LocalStringKey.ID_51459);
        }
        else
        {
            MonoBehaviourSingleton<SwitchLight>.Instance.StartTurnOnLight();
            lightSwitch.LabelText = LocalStrings.Instance().Get(LocalStringKey.ID_51460);
        }
    }

    public static void OnClickRotate<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickRotate");


        // The returned rotate window object is passed to both initializers, so it must be shown
        // first.
        GameObject rotateScroll = MonoBehaviourSingleton<VideoUIManager>.Instance.TryShowRotateWindow();

        instance.InitRotateWindowClickHandler(rotateScroll);
        instance.InitRotateWindowBG(rotateScroll);
    }

    public static void OnClickPlay<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickPlay");

        // Play passes false to both calls and pause passes true, which keeps the button face and
        // the player state in step.
        instance.SwitchPlayPauseBtn(false);
        MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(false);
    }

    public static void OnClickPause<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickPause");

        instance.SwitchPlayPauseBtn(true);
        MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(true);
    }
}
