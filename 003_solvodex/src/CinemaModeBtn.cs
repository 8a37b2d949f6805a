/*
 * Handlers for the cinema mode buttons: the default, 4T3 and 16T9 ratios, and the 2D, 3D, 360 and
 * 180 layouts with their UD and LR variants. Each of the twelve methods only writes a fixed
 * message to the Unity log and changes no state.
 */
using solvodex;

public static class CinemaModeBtn
{
    /// <summary>
    /// These are plain static methods, not extensions, so callers pass the bar explicitly. T must
    /// derive from VideoSettingBar and implement ICinemaModeBtn.
    /// </summary>
    public static void OnClickDefaultRatio<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click Default Ratio");
    }
    public static void OnClick4T3Ratio<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 4T3 Ratio");
    }
    public static void OnClick16T9Ratio<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 16T9 Ratio");
    }
    public static void OnClick2D<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 2D");
    }
    public static void OnClick3DUD<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 3D UD");
    }
    public static void OnClick3DLR<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 3D LR");
    }
    /// <summary>
    /// The 360 and 180 groups follow the same pattern as the 3D pair: a plain handler plus UD and
    /// LR ones.
    /// </summary>
    public static void OnClick360<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 360");
    }
    public static void OnClick360UD<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 360 UD ");
    }
    public static void OnClick360LR<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 360 LR");
    }
    public static void OnClick180<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 180");
    }
    public static void OnClick180UD<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 180 UD ");
    }
    public static void OnClick180LR<T>(T instance) where T : VideoSettingBar, ICinemaModeBtn
    {
        UnityEngine.Debug.Log("Click 180 LR");
    }
}
