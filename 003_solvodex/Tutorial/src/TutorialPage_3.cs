/// <summary>
/// Adds nothing to TutorialPage but handing it App and indicator IID_3.
/// </summary>
public class TutorialPage_3 : TutorialPage
{
    public TutorialPage_3(App app) : base(app, PolarisController.IndicatorId.IID_3) { }
}
