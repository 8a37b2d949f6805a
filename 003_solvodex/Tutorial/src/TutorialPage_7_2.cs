/// <summary>
/// Adds nothing to TutorialPage but handing it App and indicator IID_7_2.
/// </summary>
public class TutorialPage_7_2 : TutorialPage
{
    public TutorialPage_7_2(App app) : base(app, PolarisController.IndicatorId.IID_7_2) { }
}
