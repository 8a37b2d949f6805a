public class TutorialPage_1 : TutorialPage
{
    public TutorialPage_1(App app) : base(app, PolarisController.IndicatorId.IID_1) { }
}
