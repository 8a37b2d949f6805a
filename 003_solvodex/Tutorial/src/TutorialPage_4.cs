/// <summary>
/// Adds nothing to TutorialPage but handing it App and indicator IID_4.
/// </summary>
public class TutorialPage_4 : TutorialPage
{
    public TutorialPage_4(App app) : base(app, PolarisController.IndicatorId.IID_4) { }
}
