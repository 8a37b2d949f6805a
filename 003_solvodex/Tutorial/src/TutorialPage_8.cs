/// <summary>
/// Adds nothing to TutorialPage but handing it App and indicator IID_8.
/// </summary>
public class TutorialPage_8 : TutorialPage
{
    public TutorialPage_8(App app) : base(app, PolarisController.IndicatorId.IID_8) { }
}
