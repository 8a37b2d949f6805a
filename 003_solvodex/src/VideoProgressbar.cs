/*
 * Draws a video progress bar as four stacked sprite layers: background, buffered, played and a
 * hover highlight. It also shows current, total and hovered times. UpdateMovieTotalTime must set a
 * non-zero duration before the once-a-second refresh starts scaling the layers. Hovering starts a
 * per-frame coroutine that keeps a time label under the pointer, and clicking seeks the shared
 * VideoPlayer. Pointer x maps linearly to time across the bar's rect, and time maps back to a
 * label position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using solvodex;

public class VideoProgressbar : SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// 以时间为单位来显示进度条
    /// </summary>

    GameObject pointTime;
    SolvodexUIText pointTimeText;
    SolvodexUIText currentTime;
    SolvodexUIText durationTime;

    float movieTotalTime = 0;                               //电影时长

    float GeneralSliderWidth;
    /// <summary>
    /// Cached by the Instance getter; once found, it keeps being returned even if the active
    /// setting bar changes.
    /// </summary>
    static VideoProgressbar _instance;                      //单例模式调用

    [SerializeField]
    SpriteLayer _GeneralProgressbar = new SpriteLayer(null, new Rect(0, 0, 1, 1), Color.white);
    [SerializeField]
    SpriteLayer _CacheProgressbar = new SpriteLayer(null, new Rect(0, 0, 1, 1), Color.white);
    [SerializeField]
    SpriteLayer _PlayProgressbar = new SpriteLayer(null, new Rect(0, 0, 1, 1), Color.white);
    [SerializeField]
    SpriteLayer _Highlightprogressbar = new SpriteLayer(null, new Rect(0, 0, 1, 1), Color.white);

    public static VideoProgressbar Instance
    {
        get
        {
            // Searches the adapter's current active setting bar, inactive children included, so
            // this works before the bar is shown.
            if (_instance == null)
                _instance = MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.currentActiveSettingBar.GetComponentInChildren<VideoProgressbar>(true);
            return _instance;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Restarted on every enable because OnDisable stops all coroutines.
        StartCoroutine(UpdateSliderEverySecond());
    }

    protected override void Start()
    {
        base.Start();
        // Layers are added in this order so that later ones draw over earlier ones: played over
        // buffered over background, highlight on top.
        AddLayer(_GeneralProgressbar);
        AddLayer(_CacheProgressbar);
        AddLayer(_PlayProgressbar);
        AddLayer(_Highlightprogressbar);
        MarkContentDirty(true);

        InitComponent();
    }

    void InitComponent()
    {
        // Makes the method safe to call more than once, so public entry points can run it even
        // before Start.
        if (pointTime != null && pointTimeText != null && currentTime != null && durationTime != null)
            return;

        pointTime = transform.Find("PointTime").gameObject;
        pointTimeText = pointTime.transform.GetComponent<SolvodexUIText>();
        currentTime = transform.Find("CurrentTime").GetComponent<SolvodexUIText>();
        durationTime = transform.Find("DurationTime").GetComponent<SolvodexUIText>();
        // The background layer's full UV width is the 100% reference that the other layers are
        // scaled against.
        GeneralSliderWidth = _GeneralProgressbar.UVRect.width;
    }

    public void UpdateMovieTotalTime()
    {
        InitComponent();

        // Setting this non-zero is what lets UpdateSliderEverySecond leave its waiting loop.
        movieTotalTime = MonoBehaviourSingleton<VideoPlayer>.Instance.VideoDuration_s;       //更新电影播放时长
        durationTime.TextString = SolvodexMathfUtils.Solvodex_GetTimeStringFromSeconds(movieTotalTime);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        //打开效果
        _Highlightprogressbar.Enabled = true;
        pointTime.SetActive(true);

        // Stops any earlier follower so that only one coroutine ever moves the label.
        if (updatePointTime != null)
        {
            StopCoroutine(updatePointTime);
        }
        updatePointTime = StartCoroutine(PointTimeFollowCursor());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        //关闭效果
        _Highlightprogressbar.Enabled = false;
        pointTime.SetActive(false);

        if (updatePointTime != null)
        {
            StopCoroutine(updatePointTime);
        }
    }

    Coroutine updatePointTime;

    IEnumerator PointTimeFollowCursor()
    {
        while (true)
        {
            var data = InputManager.GetCurrentPointerData();
            if (data != null)
            {
                Vector3 localPos = SolvodexMathfUtils.Solvodex_EventPointerWorldPosition2Local(transform);
                // The cast truncates to whole seconds, e.g. 90.7 s shows as 90 s.
                ShowPointTime((int)GetTimeFromPointer(localPos.x));
            }
            yield return null;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector3 localPos = SolvodexMathfUtils.Solvodex_EventPointerWorldPosition2Local(transform);
        // Refreshes at once rather than waiting up to a second for the next tick.
        MonoBehaviourSingleton<VideoPlayer>.Instance.Seek(GetTimeFromPointer(localPos.x));
        UpdateSliderImmediately();
    }

    IEnumerator UpdateSliderEverySecond()
    {
        while (true)
        {
            // Until the duration is known, checks every frame instead of dividing by zero.
            if (movieTotalTime == 0)
            {
                yield return null;
                continue;
            }
            UpdateSliderImmediately();
            // Uses real time, so the refresh keeps a one-second pace even when Time.timeScale
            // changes.
            yield return new WaitForSecondsRealtime(1);
        }
    }

    void UpdateSliderImmediately()
    {
        // Scales the played layer by elapsed time over duration, e.g. 30 s of 120 s with a
        // reference width of 1 gives 0.25.
        _PlayProgressbar.UVRect.width = MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s / movieTotalTime * GeneralSliderWidth;
        _CacheProgressbar.UVRect.width = MonoBehaviourSingleton<VideoPlayer>.Instance.BufferedTime / movieTotalTime * GeneralSliderWidth;
        // The highlight always covers exactly the played part.
        _Highlightprogressbar.UVRect.width = _PlayProgressbar.UVRect.width;

        currentTime.TextString = SolvodexMathfUtils.Solvodex_GetTimeStringFromSeconds(MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s);

        MarkContentDirty(true);
    }

    public void ShowPointTime(float time)
    {
        InitComponent();

        pointTimeText.rectTransform.localPosition = GetPointerPosFromTime(time);
        pointTimeText.TextString = SolvodexMathfUtils.Solvodex_GetTimeStringFromSeconds(time);
        pointTime.SetActive(true);
    }

    public void HidePointTime()
    {
        pointTime.SetActive(false);
    }

    private float GetTimeFromPointer(float PosX)
    {
        // Treats x as measured from the rect's centre: -width/2 gives 0 and +width/2 gives 1. With
        // width 400 and x = 100, this gives (100+200)/400 = 0.75, and a 120 s movie gives 90 s.
        float PosPercent = (PosX + rectTransform.rect.width / 2) / rectTransform.rect.width;
        return PosPercent * movieTotalTime;
    }

    private Vector2 GetPointerPosFromTime(float time)
    {
        float percent = time / movieTotalTime;
        // Inverse of GetTimeFromPointer: 90 s of 120 s on width 400 gives 0.75*400-200 = 100. The
        // label's y stays fixed at 18.
        float XPos = percent * rectTransform.rect.width - rectTransform.rect.width / 2;
        return new Vector2(XPos, 18);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Also stops the pointer follower and the refresh loop, so neither keeps running while the
        // bar is hidden.
        StopAllCoroutines();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
    }
}
