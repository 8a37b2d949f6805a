/// <summary>
/// Adds nothing to TutorialPage but handing it App and indicator IID_6.
/// </summary>
public class TutorialPage_6 : TutorialPage
{
    public TutorialPage_6(App app) : base(app, PolarisController.IndicatorId.IID_6) { }
}
