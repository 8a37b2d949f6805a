/// <summary>
/// Adds nothing to TutorialPage but handing it App and indicator IID_2.
/// </summary>
public class TutorialPage_2 : TutorialPage
{
    public TutorialPage_2(App app) : base(app, PolarisController.IndicatorId.IID_2) { }
}
