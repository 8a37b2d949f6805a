using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base tutorial step: shows its indicator on both controllers and swaps in the not-connected hint
/// while a controller is missing.
/// </summary>
public class TutorialPage
{
    protected App _app;
    protected PolarisController.IndicatorId _indicatorId;

    public TutorialPage(App app, PolarisController.IndicatorId id)
    {
        _indicatorId = id;
        _app = app;
    }

    public virtual void OnActive()
    {
        _app.GetLeftController().ShowIndicator(_indicatorId, true);
        _app.GetRightController().ShowIndicator(_indicatorId, true);
    }

    /// <summary>
    /// Clears indicators, power-mode states and any popup so the next page starts clean.
    /// </summary>
    public virtual void OnDeactive()
    {
        _app.GetLeftController().ClearIndicators();
        _app.GetRightController().ClearIndicators();

        _app.GetLeftController().ShowPBMState(false);
        _app.GetRightController().ShowPBMState(false);

        _app.HidePopup();
    }

    // Called when the trigger is clicked
    public virtual void TriggerClicked(object sender, ClickedEventArgs e)
    {
    }

    // Called when the application menu button is clicked
    public virtual void MenuButtonClicked(object sender, ClickedEventArgs e)
    {
    }

    // Called when the steam button is clicked
    public virtual void SteamClicked(object sender, ClickedEventArgs e)
    {
    }

    // Called when the touchpad is clicked
    public virtual void PadClicked(object sender, ClickedEventArgs e)
    {
    }

    // Called when the touchpad is unclicked
    public virtual void PadUnClicked(object sender, ClickedEventArgs e)
    {
    }

    // Called when the touchpad is touched
    public virtual void PadTouched(object sender, ClickedEventArgs e)
    {
    }

    // Called when the touchpad is untouched
    public virtual void PadUnTouched(object sender, ClickedEventArgs e)
    {
    }

    // Called when the grip buttons are clicked
    public virtual void Gripped(object sender, ClickedEventArgs e)
    {
    }

    /// <summary>
    /// ShowIndicator clears first, so only the second call per controller takes effect: a connected
    /// one keeps the step indicator, a disconnected one gets nothing.
    /// </summary>
    public virtual void Update()
    {
        bool left = _app.GetLeftController().IsConnected();
        _app.GetLeftController().ShowIndicator(PolarisController.IndicatorId.IID_NOT_CONNECTED, !left);
        _app.GetLeftController().ShowIndicator(_indicatorId, left);

        bool right = _app.GetRightController().IsConnected();
        _app.GetRightController().ShowIndicator(PolarisController.IndicatorId.IID_NOT_CONNECTED, !right);
        _app.GetRightController().ShowIndicator(_indicatorId, right);
    }

    public virtual void FixedUpdate()
    {
    }
}
