public class TutorialPage_5_4 : TutorialPage
{
    public TutorialPage_5_4(App app) : base(app, PolarisController.IndicatorId.IID_5_4) { }
}
