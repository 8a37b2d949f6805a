/*
 * Switches the viewing scene between cinema, bedroom and seascape, and turns the room light off.
 * Clicking the current scene while the light is off turns the light back on. Each scene click
 * stores a number for the scene in an INI file. The seat-switch entry on the active setting bar is
 * enabled or disabled to match.
 */
using UnityEngine;
using System;
using solvodex;
using System.Runtime.InteropServices;

public class VideoSceneSet : VideoSetBtns
{
    SolvodexUISimpleButton switchSeatEntry
    {
        get
        {
            // Looked up again on every access, and null when the active bar has no such entry, so
            // callers check for null.
            Transform entry = MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.currentActiveSettingBar.transform.Find("SwitchSeatEntry");
            if (entry == null)
            {
                return null;
            }
            return entry.GetComponent<SolvodexUISimpleButton>();
        }
    }
    protected override void Start()
    {
        base.Start();
        // Marks the current scene's button as chosen at startup.
        if (MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsCinema)
        {
            transform.Find("Cinema").GetComponent<SolvodexUISimpleButton>().SetLock(true);
        }
        else if (MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsBedRoom)
        {
            transform.Find("BedRoom").GetComponent<SolvodexUISimpleButton>().SetLock(true);
        }
        // Seascape can be used only when the launcher reports VIP and the video overview type is
        // Normal.
        transform.Find("Seascape").GetComponent<SolvodexUISimpleButton>().SetInteractible(MonoBehaviourSingleton<CinemaStandaloneLauncher>.Instance.IsVip && MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType == VideoOverviewType.Normal);
    }
    //初始化时候对按钮赋予不同的回调
    protected override void InitBtnClickHandler(SolvodexUISimpleButton btn)
	{
		switch (btn.name)
		{
			case "Cinema":
				btn.OnClick += OnClickCinema;
				break;
			case "BedRoom":
				btn.OnClick += OnClickBedRoom;
				break;
			case "LightSwitch":
				btn.OnClick += OnClickLightSwitch;
				break;
			case "Seascape":
				btn.OnClick += OnClickSeascape;
				break;
		}
	}

	void OnClickCinema()
	{
        // Already in the cinema with the light on: nothing to change.
        if (MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsCinema && MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn)
            return;
        if (!MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsCinema)
        {
            MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchToCinema();
            // A newly entered scene starts with the light on.
            MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn = true;
        }
        else
        {
            // Same scene with the light off: closes the expansion bar and settings UI, then turns
            // the light back on.
            MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOffExpansionBarAndSettingUI(false);
            MonoBehaviourSingleton<SwitchLight>.Instance.StartTurnOnLight();
        }
        if (switchSeatEntry != null)
            switchSeatEntry.SetInteractible(true);
        // The values written are 0 for bedroom, 1 for seascape and 2 for cinema.
        INISetValue(2);
    }

	void OnClickBedRoom()
	{
        if (MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsBedRoom && MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn)
            return;
        if (!MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsBedRoom)
        {
            // Seat switching is disabled before entering the bedroom; only the cinema enables it.
            if (switchSeatEntry != null)
                switchSeatEntry.SetInteractible(false);
            MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchToBedRoom();
            MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn = true;
        }
        else
        {
            MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOffExpansionBarAndSettingUI(false);
            MonoBehaviourSingleton<SwitchLight>.Instance.StartTurnOnLight();
        }
        INISetValue(0);
    }
    void OnClickSeascape()
    {
        if (MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsSeascape && MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn)
            return;
        if (!MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsSeascape)
        {
            // Unlike the cinema and bedroom paths, this does not set IsLightOn here.
            MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchToSeascape(false);
        }
        else
        {
            MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOffExpansionBarAndSettingUI(false);
            MonoBehaviourSingleton<SwitchLight>.Instance.StartTurnOnLight();
        }
        INISetValue(1);
    }
    void OnClickLightSwitch()
	{
        // Only acts while the light is on, so repeated clicks do nothing.
        if (!MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn)
            return;

        // Seat switching is disabled while the room is dark.
        if (switchSeatEntry != null)
            switchSeatEntry.SetInteractible(false);
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOffExpansionBarAndSettingUI(false);
        MonoBehaviourSingleton<SwitchLight>.Instance.StartTurnOffLight();
	}

    /// <summary>
    /// The INI file sits under the machine-wide common application data folder.
    /// </summary>
    static string INIPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXDAVIO", "config.ini");
    [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
    static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
    void INISetValue(int renderscene) {
        // Uses the Win32 WritePrivateProfileString call to write the "renderscene" key in the
        // "set" section.
        WritePrivateProfileString("set", "renderscene", renderscene.ToString(), INIPath);
    }
}
