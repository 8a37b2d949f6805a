/*
 * The stick step for rightward motion: on activation both controller contexts are reset, both
 * arrows are turned to point right, each tip is picked by its controller's power-button mode, and
 * the rightward pad animation plays. Update refreshes the tips each frame.
 */
using UnityEngine;

//standby mode: east
public class TutorialPage_5_4 : TutorialPage_5
{
    public TutorialPage_5_4(App app) : base(app, PolarisController.IndicatorId.IID_5_4) { }

    string tip_default = PolarisString.GetString("RightSlightly");
    string tip_slide = PolarisString.GetString("Right");

    public override void OnActive()
    {
        base.OnActive();
        Reset();
        // Rotates the arrow 90 degrees clockwise so it points right.
        _leftContext.directionIcon.rectTransform.localRotation = Quaternion.AngleAxis(-90, Vector3.forward);
        _rightContext.directionIcon.rectTransform.localRotation = Quaternion.AngleAxis(-90, Vector3.forward);

        UpdateTip(tip_default, tip_slide);

        //play animation
        _app.transform.GetComponentInChildren<PadIndicator_5>().Play(PadIndicator_5.Direction.d_right);
    }

    public override void OnDeactive()
    {
        base.OnDeactive();
        Reset();
    }

    override protected Vector3 AxisMapping(Vector2 padVel)
    {
        // Only rightward motion counts, mapped onto negative y.
        float proj = Mathf.Clamp01(Vector2.Dot(padVel, Vector2.right));
        // For padVel (0.5, 0.3) the dot product is 0.5, giving (0, -0.5, 0); leftward motion
        // clamps to zero.
        return Vector3.down * proj;
    }

    public override void Update()
    {
        base.Update();
        UpdateTip(tip_default, tip_slide);
    }
}
