using UnityEngine;
using solvodex;

/// <summary>
/// Volume popup: a bar filled to the volume percent and the percent as text. It opens showing the
/// system volume, and its openers may show another value with updateVolumeImage. A swipe on the
/// touchpad steps the system volume, one step for each TOUCH_STEP of swipe distance.
/// </summary>
public class VolumeWindow : SolvodexUISlate
{
    private const float BAR_WIDTH = 0.8f;
    private const int TOUCH_STEP = 3;
    private const float TOUCH_GAP = 0.2f;

    [SerializeField]
    private TextureLayer _Background = new TextureLayer(null, new Rect(0f, 0f, 1f, 1f), Color.white);
    [SerializeField]
    private TextureLayer _VolumeBar = new TextureLayer(null, new Rect(0.1f, 0.45f, BAR_WIDTH, 0.1f), Color.white);
    [SerializeField]
    private TextLayer _VolumeText = new TextLayer();

    /// <summary>
    /// Volume steps already made for the swipe in progress, and the time of its last report.
    /// </summary>
    private int _touchSteps;
    private float _lastTouchTime = -1f;

    protected override void Start()
    {
        base.Start();
        AddLayer(_Background);
        AddLayer(_VolumeBar);
        AddLayer(_VolumeText);
        MarkContentDirty(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        updateVolumeImage(StepSystemLevel(0));
    }

    /// <summary>
    /// Steps the system volume up (1) or down (-1), or only reads it (0); returns it as a percent.
    /// The system volume is read on a 0-150 scale.
    /// </summary>
    protected virtual int StepSystemLevel(int flag)
    {
        return MultiThreadCallUnitl.Instance().updateSystemVolume(flag).Solvodex_AdjustRange(150, 100);
    }

    /// <summary>
    /// Shows volume, a percent from 0 to 100.
    /// </summary>
    public void updateVolumeImage(int volume)
    {
        volume = Mathf.Clamp(volume, 0, 100);
        _VolumeBar.UVRect.width = BAR_WIDTH * volume / 100f;
        _VolumeText.Text = volume.ToString();
        MarkContentDirty(true);
    }

    /// <summary>
    /// distance is the signed length of the swipe so far (InputAdaptor.TouchDistance), reported
    /// every frame while the finger moves; a report more than TOUCH_GAP seconds after the last one
    /// starts a new swipe. A positive distance raises the volume.
    /// </summary>
    public void sendFingerTouchData(int distance)
    {
        if (_lastTouchTime < 0f || Time.realtimeSinceStartup - _lastTouchTime > TOUCH_GAP)
        {
            _touchSteps = 0;
        }
        _lastTouchTime = Time.realtimeSinceStartup;

        int steps = distance / TOUCH_STEP;
        if (steps == _touchSteps)
        {
            return;
        }
        int volume = 0;
        while (_touchSteps != steps)
        {
            int flag = steps > _touchSteps ? 1 : -1;
            volume = StepSystemLevel(flag);
            _touchSteps += flag;
        }
        updateVolumeImage(volume);
    }
}
