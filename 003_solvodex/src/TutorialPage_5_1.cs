/*
 * Tutorial step for pushing the joystick up in default power-button mode. It keeps both sides
 * disabled until the popup button is clicked. After that, a side is enabled only while its
 * controller reports PBM_Default. The tip strings are read when the page is constructed, so they
 * use the language set at that moment.
 */
using UnityEngine;
using UnityEngine.UI;

//standby mode: north
public class TutorialPage_5_1 : TutorialPage_5
{
    public TutorialPage_5_1(App app) : base(app, PolarisController.IndicatorId.IID_5_1) { }

    /// <summary>
    /// Set by the popup button's delegate and cleared on each OnActive.
    /// </summary>
    bool _ready;
    string tip_default = PolarisString.GetString("UpSlightly");
    string tip_slide = PolarisString.GetString("Up");

    public override void OnActive()
    {
        base.OnActive();

        Reset();
        _leftContext.directionIcon.transform.localRotation = Quaternion.identity;
        _rightContext.directionIcon.transform.localRotation = Quaternion.identity;

        UpdateTip(tip_default, tip_slide);

        //play animation
        _app.transform.GetComponentInChildren<PadIndicator_5>().Play(PadIndicator_5.Direction.d_up);

        // Highlight display.
        _leftContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, false);
        // Hides the indicator that base.OnActive just showed, until the user confirms the popup.
        _rightContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, false);

        // Wait ready
        _ready = false;
        GameObject popup = _app.ShowPopup(UI_Popup.PopupPage.Page_5_1);
        // Replaces any earlier handler on that button, so reactivating the page does not stack
        // delegates.
        popup.GetComponentInChildren<UI_Button>().onClicked = delegate()
        {
            _ready = true;
            _app.HidePopup();
        };
    }

    public override void OnDeactive()
    {
        base.OnDeactive();
        Reset();

        _leftContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, false);
        _rightContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, false);
        _app.HidePopup();
    }

    public override void Update()
    {
        base.Update();

        if (!_ready)
        {
            // Do not allow user to try.
            _leftContext.enabled = false;
            _rightContext.enabled = false;
            // These calls run after base.Update, which shows the indicator for connected
            // controllers. Because ShowIndicator clears first, these calls win and the indicator
            // stays hidden.
            _leftContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, false);
            _rightContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, false);
            return;
        }

        UpdateTip(tip_default, tip_slide);

        // The power mode is read again every frame, so switching modes on the controller enables
        // or disables that side right away.
        _leftContext.enabled = _leftContext.controller.GetPowerButtonMode() == PolarisController.PowerButtonMode.PBM_Default;
        _rightContext.enabled = _rightContext.controller.GetPowerButtonMode() == PolarisController.PowerButtonMode.PBM_Default;

        _leftContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, _leftContext.enabled);
        _rightContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, _rightContext.enabled);

        // Shows either the confirmed default state or a prompt to switch to default, depending on
        // the current mode.
        _leftContext.controller.ShowPBMState(PolarisController.PowerButtonMode.PBM_Default, true);
        _rightContext.controller.ShowPBMState(PolarisController.PowerButtonMode.PBM_Default, true);
    }

    /// <summary>
    /// Keeps only the upward part of the pad velocity, clamped to the range 0 to 1, and returns it
    /// along +x. For example, (0.3, 0.8) gives (0.8, 0, 0), and any downward motion gives zero.
    /// </summary>
    override protected Vector3 AxisMapping(Vector2 padVel)
    {
        float proj = Mathf.Clamp01(Vector2.Dot(padVel, Vector2.up));
        return Vector3.right * proj;
    }
}
