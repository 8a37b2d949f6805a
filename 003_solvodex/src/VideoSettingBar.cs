/*
 * Base behaviour for a video player's setting bar. Start attaches handlers to whichever named
 * entry buttons the bar has, and other code calls the public methods to sync the bar with the
 * player and the scene. These sync the play/pause swap, the rotation popup, lock mode and
 * scene-dependent entries. Secondary pages are folded whenever the bar is disabled.
 */
using UnityEngine;
using solvodex;

public abstract class VideoSettingBar : MonoBehaviour,ICinemaFoldEntry,ICinemaFunctionEntry
{
    GameObject playBtn;
    GameObject pauseBtn;

    protected virtual void Start()
    {
        // The fold entries open their pages; the function entries a bar has act on the player.
        this.GetFoldEntrys();
        OnClickEntry("Play", this.OnClickPlay);
        OnClickEntry("Pause", this.OnClickPause);
        OnClickEntry("LockEntry", this.OnClickLock);
        OnClickEntry("LightSwitch", this.OnClickLightSwitch);
        OnClickEntry("RotateEntry", this.OnClickRotate);
        OnClickEntry("SwitchSeatEntry", this.OnClickSwitchSeat);
        OnClickEntry("VolumeBrightEntry", this.OnClickVolumeBright);
        OnClickEntry("SettingEntry", this.OnClickSetting);
    }

    void OnClickEntry(string entry, SolvodexUISimpleButton.OnClickDelegate handler)
    {
        // Missing entries are skipped, so bars without some of these buttons still work.
        Transform button = transform.Find(entry);
        if (button != null)
            button.GetComponent<SolvodexUISimpleButton>().OnClick += handler;
    }

    void InitBtns()
    {
        playBtn = transform.Find("Play").gameObject;
        pauseBtn = transform.Find("Pause").gameObject;
    }

    public void SwitchPlayPauseBtn(bool pause)
    {
        // Resolved lazily, so this can be called before Start.
        if (playBtn == null || pauseBtn == null)
            InitBtns();

        // pause = true shows Play and hides Pause, offering the action that resumes.
        playBtn.SetActive(pause);
        pauseBtn.SetActive(!pause);
    }

    public void InitRotateWindowClickHandler(GameObject rotateWindow)
    {
        Debug.Log("Enter the init rotate window");

        Transform flag = rotateWindow.transform.Find("flag");
        //一开始获取的时候，直接获取当前屏幕被转动的角度
        flag.localEulerAngles = new Vector3(0, 0, 60 * MonoBehaviourSingleton<CurtainManager>.Instance.RotateNums);

        //重新设置中心
        rotateWindow.transform.Find("Recenter").GetComponent<SolvodexUISimpleButton>().OnClick += () =>
        {
            MonoBehaviourSingleton<CurtainManager>.Instance.RecenterCurtain();
            //窗口上的方框角度复原
            flag.rotation = new Quaternion(0, 0, 0, 0);
        };

        //向左转
        rotateWindow.transform.Find("LeftRotate").GetComponent<SolvodexUISimpleButton>().OnClick += () =>
        {
            // Left is +1 and right is -1; the flag is then re-read from RotateNums rather than
            // tracked locally.
            MonoBehaviourSingleton<CurtainManager>.Instance.RotateCurtain(1);
            //点击过后更新UI窗口中的信息
            flag.localEulerAngles = new Vector3(0, 0, 60 * MonoBehaviourSingleton<CurtainManager>.Instance.RotateNums);
        };
        //向右转
        rotateWindow.transform.Find("RightRotate").GetComponent<SolvodexUISimpleButton>().OnClick += () =>
        {
            MonoBehaviourSingleton<CurtainManager>.Instance.RotateCurtain(-1);
            flag.localEulerAngles = new Vector3(0, 0, 60 * MonoBehaviourSingleton<CurtainManager>.Instance.RotateNums);
        };

        //用返回键替代返回
        rotateWindow.transform.Find("Return").GetComponent<SolvodexUISimpleButton>().OnClick += () =>
        {
            // Closes the popup through the input message centre, the same path as the back key.
            MonoBehaviourSingleton<InputMessageCenter>.Instance.HandlePopMessage();
        };
    }

    public void InitRotateWindowBG(GameObject rotateWindow)
    {
        Texture[] rotateSprites = new Texture[2];

        for (int i = 0; i != rotateSprites.Length; i++)
        {
            // Loads bg_rotate0 and bg_rotate1; index 1 is used for panoramic video and index 0
            // otherwise.
            rotateSprites[i] = Resources.Load("windows/cinema/MoviePlayer/panoRatate/bg_rotate" + i) as Texture;
        }

        if (MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType == VideoOverviewType.Pano)
        {
            rotateWindow.GetComponent<SolvodexUIRawImage>().RawImage = rotateSprites[1];
        }
        else
        {
            rotateWindow.GetComponent<SolvodexUIRawImage>().RawImage = rotateSprites[0];
        }
    }

    public void SwitchToLockMode(bool _lock)
    {
        SolvodexUISimpleButton[] btns = GetComponentInChildren<VideoSceneSet>(true).GetComponentsInChildren<SolvodexUISimpleButton>(true);
        foreach (var each in btns)
        {
            // Lock mode disables every scene button, including inactive ones.
            each.SetInteractible(!_lock);
        }
        transform.Find("LockEntry").GetComponent<SolvodexUISimpleButton>().SetInteractible(!_lock);
        // Even when unlocked, seat switching needs the cinema scene with the light on, the same
        // rule as AdaptSettingbarToScene.
        transform.Find("SwitchSeatEntry").GetComponent<SolvodexUISimpleButton>().SetInteractible(!_lock && MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsCinema && MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn);
    }

    public void AdaptSettingbarToScene()
    {
        // Panoramic bars are left unchanged here.
        if (this is PanoVideoSettingBar)
            return;

        SolvodexUISimpleButton switchSeatEntry = transform.Find("SwitchSeatEntry").GetComponent<SolvodexUISimpleButton>();
        SolvodexUISimpleButton switchSizeEntry = transform.Find("SwitchSizeEntry").GetComponent<SolvodexUISimpleButton>();

        switchSeatEntry.SetInteractible(MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsCinema && MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn);
        // Seascape swaps the seat entry for the size entry; every other scene does the reverse.
        switchSeatEntry.gameObject.SetActive(!MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsSeascape);
        switchSizeEntry.gameObject.SetActive(MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsSeascape);
    }

    protected virtual void OnDisable()
    {
        CinemaFoldEntry.FoldAllSecondaryPage<VideoSettingBar>(this);
    }
}
