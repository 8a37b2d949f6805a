/*
 * Moves the viewer between cinema seat rows. Each child button is mapped to a SeatLine by its
 * position in the hierarchy. A click fades the ambient light off and back on, and inside the
 * nested callbacks it moves the "/UI" camera rig to a preset seat position, shows only that row's
 * seat objects, rescales and moves the video UI, and places the curtain. InitComponent runs its
 * setup once and must run before any switch. It wires the buttons, registers the seat objects with
 * CinemaSeat and collects every VideoSeatSet under the parent, whose lock state is refreshed after
 * each click.
 */
using UnityEngine;
using solvodex;

public class SwitchSeat : MonoBehaviourSingleton<SwitchSeat>
{
    public GameObject[] Seats_Dark, Seats_Bright;

    /// <summary>
    /// Indexed by seat line index, paired entry by entry with GeneralUIPosition, so only indices 0
    /// to 2 are valid. For example, index 0 scales the video UI to 0.7 and lowers it to y = -225.
    /// </summary>
    Vector3[] GeneralUISize = new Vector3[3]
    {
        new Vector3(0.7f,0.7f,0.7f),
        new Vector3(1.0f,1.0f,1.0f),
        new Vector3(1.1f,1.1f,1.1f)
    };

    Vector3[] GeneralUIPosition = new Vector3[3]
    {
        new Vector3(0.0f,-225f,0.0f),
        new Vector3(0.0f,-133.0f,0.0f),
        new Vector3(0.0f,-107f,0.0f)
    };


    private VideoSeatSet[] seatSets;
    private Transform cameraRig;
    /// <summary>
    /// SwitchToLine compares against this value, so at start a click on the line_5 button triggers
    /// no animation.
    /// </summary>
    private SeatLine currentSeatLine = SeatLine.line_5;

    /// <summary>
    /// Recorded before any seat adjustment moves the rig, and restored by the scene-return handler.
    /// </summary>
    private Vector3 originCameraPosition;
    private bool _firstRun = true;

    void Start()
    {
        SolvodexUIUtils.SetParticularZTestMode(gameObject, GUIZTestMode.LEqual);
        InitComponent();
    }

    public void InitComponent()
    {
        // Without this guard, a second call would add the button and scene-return handlers again,
        // and each event would then run them twice.
        if (!_firstRun) return;

        cameraRig = GameObject.Find("/UI").transform;

        originCameraPosition = cameraRig.transform.position;

        CinemaSeat.InitSeatObj(Seats_Dark, Seats_Bright);

        SetChildBtnHandle();
        
        // includeInactive is true, so hidden seat sets are also collected and updated.
        seatSets = transform.parent.GetComponentsInChildren<VideoSeatSet>(true);

        Debug.Log("SeatSet num is" + seatSets.Length);

        InitSeatAndUIState();

        SceneLoader.Instance._onReturToMainScene += () =>
        {
            cameraRig.position = originCameraPosition;
        };

        _firstRun = false;
    }

    private SolvodexUISimpleButton[] btns;

    /// <summary>
    /// Clicking the current line does nothing. currentSeatLine is set at once, although the rig and
    /// UI only change inside the light callbacks. This lets the lock-state update in the click
    /// handler already see the new line.
    /// </summary>
    public void SwitchToLine(SeatLine line)
    {
        if (currentSeatLine != line)
        {
            // Stops only coroutines started on this component, not those run by the light manager.
            StopAllCoroutines();
            SwitchSeatAnimation((int)line);
            currentSeatLine = line;
        }
    }

    private void SwitchSeatAnimation(int lineIndex)
    {
        MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartTurnOffLight(null, () =>
        {
            MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartTurnOnLight(() =>
            {
                AdjustCameraAndSeatState(lineIndex);
                AdjustGeneralUIState(lineIndex);
                AdjustCurtainState((SeatLine)lineIndex);
            }, null, true);
        }, true);
    }

    private void AdjustCameraAndSeatState(int lineIndex)
    {
        cameraRig.position = CinemaSeat.SeatPosition[lineIndex];
        // Only the entry whose index equals lineIndex stays active. SeatObjs_Bright must be at
        // least as long as SeatObjs_Dark.
        for (int i = 0; i != CinemaSeat.SeatObjs_Dark.Length; i++)
        {
            CinemaSeat.SeatObjs_Dark[i].SetActive(i == lineIndex);
            CinemaSeat.SeatObjs_Bright[i].SetActive(i == lineIndex);
        }
    }

    private void AdjustGeneralUIState(int lineIndex)
    {
        MonoBehaviourSingleton<VideoUIManager>.Instance.transform.localScale = GeneralUISize[lineIndex];
        MonoBehaviourSingleton<VideoUIManager>.Instance.transform.localPosition = GeneralUIPosition[lineIndex];
    }
    public void InitSeatAndUIState()
    {
        // Start-up always uses index 1 for camera, seats and UI, whatever currentSeatLine holds.
        AdjustCameraAndSeatState(1);
        AdjustGeneralUIState(1);
        AdjustCurtainState(SeatLine.line_5);
        UpdateBtnsSettingBarLockState();
    }

    public void RestoreSeatAndUIState()
    {
        // Reapplies the stored line directly, without the light fade.
        int index = (int)currentSeatLine;
        AdjustCameraAndSeatState(index);
        AdjustGeneralUIState(index);
        AdjustCurtainState(currentSeatLine);
    }

    private void SetChildBtnHandle()
    {
        // Without includeInactive only active buttons are found. The loop index becomes the
        // SeatLine, so the third button found maps to (SeatLine)2.
        btns = transform.GetComponentsInChildren<SolvodexUISimpleButton>();
        for (int i = 0; i != btns.Length; i++)
        {
            // Copied into a loop-local variable so each closure keeps its own button.
            var currentBtn = btns[i];
            currentBtn.OnEnter += () =>
            {
                currentBtn.label.Enabled = true;
                currentBtn.color = new Color(1f, 1f, 1f);
                MonoBehaviourSingleton<CursorManager>.Instance.ShowCursor();
            };
            currentBtn.OnExit += () =>
            {
                currentBtn.label.Enabled = false;
                // On exit the tint returns to the current ambient brightness, the same grey that
                // SetWallBtnsColor applies.
                var val = MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.CurrentBrightness;
                currentBtn.color = new Color(val, val, val);
                MonoBehaviourSingleton<CursorManager>.Instance.RestoreCursor();
            };

            SeatLine seatLine = (SeatLine)i;
            currentBtn.OnClick += () =>
            {
                Debug.Log("Click SeatLine is" + seatLine);
                SwitchToLine(seatLine);
                UpdateBtnsSettingBarLockState();
            };
        }
    }

    public void SetWallBtnsColor(float value)
    {
        foreach (SolvodexUISimpleButton btn in btns)
        {
            btn.color = new Color(value, value, value);
        }
    }

    private void UpdateBtnsSettingBarLockState()
    {
        Debug.Log("current Line " + currentSeatLine.ToString());
        foreach (var item in seatSets)
        {
            // Each VideoSeatSet needs a child named exactly currentSeatLine.ToString(), for
            // example "line_5", carrying a SolvodexUISimpleButton.
            item.UpdateBtnLockState(item.transform.Find(currentSeatLine.ToString()).GetComponent<SolvodexUISimpleButton>());
        }
    }

    private void AdjustCurtainState(SeatLine line)
    {
        Transform curtain = MonoBehaviourSingleton<CurtainManager>.Instance.transform;
        // Only line index 0 moves the curtain to (0, -10, -35) and tilts it -6 degrees about x.
        // Every other line resets its local position and rotation to zero.
        if ((int)line == 0)
        {
            curtain.localPosition = new Vector3(0f, -10f, -35f);
            curtain.localEulerAngles = new Vector3(-6f, 0f, 0f);
        }
        else
        {
            curtain.localPosition = Vector3.zero;
            curtain.localEulerAngles = Vector3.zero;
        }
    }
}
