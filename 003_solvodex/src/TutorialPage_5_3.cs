/*
 * Tutorial step for pushing the joystick left. It rotates the direction icon 90 degrees about z
 * and maps leftward pad motion onto +y.
 */
using UnityEngine;
using UnityEngine.UI;

//standby mode: west
public class TutorialPage_5_3 : TutorialPage_5   
{
    public TutorialPage_5_3(App app) : base(app, PolarisController.IndicatorId.IID_5_3) { }

    string tip_default = PolarisString.GetString("LeftSlightly");
    string tip_slide = PolarisString.GetString("Left");

    public override void OnActive()
    {
        base.OnActive();
        Reset();
        _leftContext.directionIcon.rectTransform.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
        _rightContext.directionIcon.rectTransform.localRotation = Quaternion.AngleAxis(90, Vector3.forward);

        UpdateTip(tip_default, tip_slide);

        //play animation
        _app.transform.GetComponentInChildren<PadIndicator_5>().Play(PadIndicator_5.Direction.d_left);
    }

    public override void OnDeactive()
    {
        base.OnDeactive();
        Reset();
    }

    /// <summary>
    /// For example, padVel (-0.4, 0.2) gives a projection of 0.4 and returns (0, 0.4, 0). Rightward
    /// motion clamps to zero.
    /// </summary>
    override protected Vector3 AxisMapping(Vector2 padVel)
    {
        float proj = Mathf.Clamp01(Vector2.Dot(padVel, Vector2.left));
        return Vector3.up * proj;
    }

    public override void Update()
    {
        base.Update();
        UpdateTip(tip_default, tip_slide);
    }
}
