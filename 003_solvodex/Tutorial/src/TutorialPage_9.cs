public class TutorialPage_9 : TutorialPage
{
    public TutorialPage_9(App app) : base(app, PolarisController.IndicatorId.IID_9) { }
}
