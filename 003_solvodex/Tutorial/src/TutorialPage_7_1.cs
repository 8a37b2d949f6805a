/// <summary>
/// Adds nothing to TutorialPage but handing it App and indicator IID_7.
/// </summary>
public class TutorialPage_7_1 : TutorialPage
{
    public TutorialPage_7_1(App app) : base(app, PolarisController.IndicatorId.IID_7) { }
}
