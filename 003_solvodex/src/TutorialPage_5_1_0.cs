/*
 * Tutorial step for pushing the joystick up in speed power-button mode, with no confirmation
 * popup. Each side starts disabled and is enabled in Update only while its controller reports
 * PBM_Speed. The tip strings are fixed when the page is constructed.
 */
using UnityEngine;
using UnityEngine.UI;

// standby mode: north
public class TutorialPage_5_1_0 : TutorialPage_5
{
    public TutorialPage_5_1_0(App app) : base(app, PolarisController.IndicatorId.IID_5_1) { }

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

        // Both sides stay off until the first Update checks the power mode.
        _leftContext.enabled = false;
        _rightContext.enabled = false;
        _leftContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, _leftContext.enabled);
        _rightContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, _rightContext.enabled);
    }

    public override void OnDeactive()
    {
        base.OnDeactive();

        Reset();
    }

    public override void Update()
    {
        base.Update();

        UpdateTip(tip_default, tip_slide);

        // Runs before the enabled flags are set. Each call reads the mode on its own, so the
        // prompt and the flags can differ if the mode changes between reads.
        _leftContext.controller.ShowPBMState(PolarisController.PowerButtonMode.PBM_Speed, true);
        _rightContext.controller.ShowPBMState(PolarisController.PowerButtonMode.PBM_Speed, true);

        _leftContext.enabled = _leftContext.controller.GetPowerButtonMode() == PolarisController.PowerButtonMode.PBM_Speed;
        _rightContext.enabled = _rightContext.controller.GetPowerButtonMode() == PolarisController.PowerButtonMode.PBM_Speed;

        _leftContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, _leftContext.enabled);
        _rightContext.controller.ShowIndicator(PolarisController.IndicatorId.IID_5_1, _rightContext.enabled);
    }

    /// <summary>
    /// Same up-to-+x mapping as the default-mode page. For example, padVel (0, 2) clamps to 1 and
    /// gives (1, 0, 0).
    /// </summary>
    override protected Vector3 AxisMapping(Vector2 padVel)
    {
        float proj = Mathf.Clamp01(Vector2.Dot(padVel, Vector2.up));
        return Vector3.right * proj;
    }
}
