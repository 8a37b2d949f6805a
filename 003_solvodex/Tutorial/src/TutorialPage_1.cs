/// <summary>
/// The power-on page: any button wakes the controller and goes on to the next page.
/// </summary>
public class TutorialPage_1 : TutorialPage
{
    public TutorialPage_1(App app) : base(app, PolarisController.IndicatorId.IID_1) { }

    public override void TriggerClicked(object sender, ClickedEventArgs e)
    {
        _app.NextPage();
    }

    public override void MenuButtonClicked(object sender, ClickedEventArgs e)
    {
        _app.NextPage();
    }

    public override void SteamClicked(object sender, ClickedEventArgs e)
    {
        _app.NextPage();
    }

    public override void PadClicked(object sender, ClickedEventArgs e)
    {
        _app.NextPage();
    }

    public override void Gripped(object sender, ClickedEventArgs e)
    {
        _app.NextPage();
    }
}
