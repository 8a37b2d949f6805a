using UnityEngine;

/// <summary>
/// The last page: it offers Replay, which goes back to the first page, and Exit, which ends the tutorial.
/// </summary>
public class TutorialPage_9 : TutorialPage
{
    public TutorialPage_9(App app) : base(app, PolarisController.IndicatorId.IID_9) { }

    public override void OnActive()
    {
        base.OnActive();
        ShowButtons(true);
    }

    public override void OnDeactive()
    {
        base.OnDeactive();
        ShowButtons(false);
    }

    private void ShowButtons(bool show)
    {
        UI_Button replay = _app.UIRoot.Find("Replay").GetComponent<UI_Button>();
        UI_Button exit = _app.UIRoot.Find("Exit").GetComponent<UI_Button>();
        replay.onClicked = () => _app.SetPage(0);
        exit.onClicked = Application.Quit;
        replay.gameObject.SetActive(show);
        exit.gameObject.SetActive(show);
    }
}
