/*
 * Tutorial step for pushing the joystick down. It rotates the direction icon 180 degrees and maps
 * downward pad motion onto -x.
 */
using UnityEngine;
using UnityEngine.UI;

//standby mode: south
public class TutorialPage_5_2 : TutorialPage_5
{
    public TutorialPage_5_2(App app) : base(app, PolarisController.IndicatorId.IID_5_2) { }

    string tip_default = PolarisString.GetString("DownSlightly");
    string tip_slide = PolarisString.GetString("Down");

    public override void OnActive()
    {
        base.OnActive();
        Reset();
        _leftContext.directionIcon.rectTransform.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
        _rightContext.directionIcon.rectTransform.localRotation = Quaternion.AngleAxis(180, Vector3.forward);

        UpdateTip(tip_default, tip_slide);

        //play animation
        _app.transform.GetComponentInChildren<PadIndicator_5>().Play(PadIndicator_5.Direction.d_down);
    }

    public override void OnDeactive()
    {
        base.OnDeactive();
        Reset();
    }

    /// <summary>
    /// For example, padVel (0.1, -0.6) gives a projection of 0.6 and returns (-0.6, 0, 0). Upward
    /// motion clamps to zero.
    /// </summary>
    override protected Vector3 AxisMapping(Vector2 padVel)
    {
        float proj = Mathf.Clamp01(Vector2.Dot(padVel, Vector2.down));
        return Vector3.left * proj;
    }

    public override void Update()
    {
        base.Update();
        UpdateTip(tip_default, tip_slide);
    }
}
