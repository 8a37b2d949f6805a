using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the stick steps: one context per controller with the arrow and the tip of its step indicator.
/// </summary>
public abstract class TutorialPage_5 : TutorialPage
{
    protected class ControllerContext
    {
        public bool enabled;
        public PolarisController controller;
        public RawImage directionIcon;
        public Text tip;

        public ControllerContext(PolarisController controller, PolarisController.IndicatorId id)
        {
            this.controller = controller;
            GameObject indicator = controller.GetIndicator(id);
            directionIcon = indicator.GetComponentInChildren<RawImage>(true);
            tip = indicator.GetComponentInChildren<Text>(true);
        }
    }

    protected ControllerContext _leftContext;
    protected ControllerContext _rightContext;

    public TutorialPage_5(App app, PolarisController.IndicatorId id) : base(app, id)
    {
        _leftContext = new ControllerContext(app.GetLeftController(), id);
        _rightContext = new ControllerContext(app.GetRightController(), id);
    }

    protected abstract Vector3 AxisMapping(Vector2 padVel);

    protected void Reset()
    {
        _leftContext.enabled = true;
        _rightContext.enabled = true;
    }

    /// <summary>
    /// Each controller shows the tip of the power-button mode it is in: the slide tip in Speed mode, the default tip
    /// otherwise.
    /// </summary>
    protected void UpdateTip(string tipDefault, string tipSlide)
    {
        foreach (ControllerContext context in new ControllerContext[] { _leftContext, _rightContext })
        {
            bool slide = context.controller.GetPowerButtonMode() == PolarisController.PowerButtonMode.PBM_Speed;
            context.tip.text = slide ? tipSlide : tipDefault;
        }
    }
}
