using solvodex;

/// <summary>
/// Brightness popup, in the pattern of the volume popup: it opens showing the system brightness as
/// a percent, and a swipe on the touchpad steps the brightness.
/// </summary>
public class BrightnessWindow : VolumeWindow
{
    /// <summary>
    /// The highest level of the system brightness.
    /// </summary>
    private const int MAX_LEVEL = 10;

    protected override int StepSystemLevel(int flag)
    {
        return MultiThreadCallUnitl.Instance().updateSystemBrightness(flag).Solvodex_AdjustRange(MAX_LEVEL, 100);
    }
}
