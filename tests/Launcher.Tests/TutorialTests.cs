/*
 * Checks the controller tutorial through TutorialStart.BuildScene and TutorialStart.RunCommand,
 * which drives frames, pointing, triggers, keys and controller modes. Each test then reads which
 * guide pages, indicators and popups are active under the "Tutorial" object. The extern alias
 * keeps the tutorial assembly's App and TutorialStart apart from same-named launcher types. Tests
 * that change the static App._PolarisLanguage have it restored in Dispose from the value captured
 * at construction, along with a player-loop reset and a cleared ResourceManager.
 */
extern alias tutorial;

using System;
using UnityEngine;
using Xunit;
using App = tutorial::App;
using TutorialStart = tutorial::TutorialStart;

// The SteamVR controller tutorial as its start builds it: two connected controllers, App and its pages.
public class TutorialTests : IDisposable
{
    /// <summary>
    /// xUnit constructs a new instance for each test, so this holds the language from before the
    /// test changed it.
    /// </summary>
    private readonly App.PolarisLanguage _language = App._PolarisLanguage;

    public void Dispose()
    {
        App._PolarisLanguage = _language;
        PlayerLoop.Reset();
        ResourceManager._instance = null;
    }

    private static bool Active(string path)
    {
        // activeInHierarchy is false if any parent is inactive; a missing path makes Find return
        // null and the access throw.
        return GameObject.Find("Tutorial").transform.Find(path).gameObject.activeInHierarchy;
    }


    [Fact]
    public void TriggerOnTheNextButtonTurnsToTheNextPage()
    {
        TutorialStart.BuildScene();
        // Two frames let the tutorial finish starting before any input.
        TutorialStart.RunCommand("frames 2");
        // The right controller points at Next, so its trigger clicks that button.
        TutorialStart.RunCommand("point right Tutorial/UI/Next");
        TutorialStart.RunCommand("trigger right");
        // A second click while the page fades is dropped.
        TutorialStart.RunCommand("trigger right");

        // Page 2's indicator shows once the fade ends, and only page 2's guide is active, not page
        // 3's.
        Loop.RunUntil(() => Active("RightController/Indicators/2"));
        Assert.True(Active("UI/Guide/2"));
        Assert.False(Active("UI/Guide/1"));
        Assert.False(Active("UI/Guide/3"));
    }

    [Theory]
    [InlineData(App.PolarisLanguage.English, "Slightly push the joystick upwards\n(Do NOT reach the END)")]
    [InlineData(App.PolarisLanguage.Chinese, "在普通模式下，\n向上轻微移动“摇杆”（不触底）")]
    public void TheLanguageChoosesTheStepsTexts(App.PolarisLanguage language, string tip)
    {
        // The language is set before BuildScene, and the tip is read after the first frames have
        // run.
        App._PolarisLanguage = language;
        App app = TutorialStart.BuildScene();
        // StartPage is set between the build and the first frames, so the tutorial starts on that
        // page.
        app.StartPage = 4;
        TutorialStart.RunCommand("frames 2");

        Assert.Equal(tip, GameObject.Find("Tutorial").transform.Find("LeftController/Indicators/5/Tip").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheStickStepTakesInputOnceItsPopupIsConfirmed()
    {
        App app = TutorialStart.BuildScene();
        app.StartPage = 4;
        // The left controller is put in speed mode before the page opens.
        TutorialStart.RunCommand("mode left speed");
        TutorialStart.RunCommand("frames 2");
        // The step opens with its popup, and the right controller's indicator stays hidden until
        // the popup is confirmed.
        Assert.True(Active("UI/Popup/Page_5_1"));
        Assert.False(Active("RightController/Indicators/5"));

        TutorialStart.RunCommand("point right Tutorial/UI/Popup/Page_5_1/Button");
        TutorialStart.RunCommand("trigger right");
        // One frame closes the popup and shows the step.
        TutorialStart.RunCommand("frames 1");

        Assert.False(Active("UI/Popup/Page_5_1"));
        // The step wants the Default mode: only the controller in it takes input.
        Assert.True(Active("RightController/Indicators/5"));
        Assert.False(Active("LeftController/Indicators/5"));
    }

    // Whether the page shows; then its fade-in ends.
    private static bool OnPage(string page)
    {
        // The result says whether the page appeared; the ten frames after it let the fade finish,
        // because clicks during a fade are dropped.
        bool shown = Loop.RunUntil(() => Active("UI/Guide/" + page));
        TutorialStart.RunCommand("frames 10");
        return shown;
    }

    [Fact]
    public void PowerOnPageGoesOnWithAButtonAndTheLastPageReplaysAndExits()
    {
        App._PolarisLanguage = App.PolarisLanguage.English;
        App app = TutorialStart.BuildScene();
        // Shortens the page fades so that OnPage's ten frames cover them.
        app._transitionDuration = 0.05f;
        TutorialStart.RunCommand("frames 2");
        // Number keys jump straight to a page: Alpha2 to page 2 and Alpha0 back to page 1.
        TutorialStart.RunCommand("key Alpha2");
        Assert.True(OnPage("2"));
        // Back on the first page, whose arrows are hidden, a button press goes on.
        TutorialStart.RunCommand("key Alpha0");
        Assert.True(OnPage("1"));
        Assert.False(Active("UI/Next"));
        // On page 1, a trigger on either controller goes on.
        TutorialStart.RunCommand("trigger left");
        Assert.True(OnPage("2"));

        // SetPage takes App's own page index; index 13 shows guide page 9, the last one.
        app.SetPage(13);
        Assert.True(OnPage("9"));
        Assert.False(Active("UI/Next"));
        // On the last page, Next is replaced by Replay and Exit, labelled in the English set
        // above.
        Assert.Equal("Replay", GameObject.Find("Tutorial/UI/Replay/Text").GetComponent<UnityEngine.UI.Text>().text);
        TutorialStart.RunCommand("point right Tutorial/UI/Replay");
        TutorialStart.RunCommand("trigger right");
        Assert.True(OnPage("1"));
        // Replay returns to page 1 and is hidden there.
        Assert.False(Active("UI/Replay"));

        app.SetPage(13);
        Assert.True(OnPage("9"));
        TutorialStart.RunCommand("point right Tutorial/UI/Exit");
        TutorialStart.RunCommand("trigger right");
        // Exit asks the player loop to quit.
        Assert.True(PlayerLoop.quitRequested);
    }

    [Fact]
    public void TheRightwardStickStepShowsItsTipForTheControllersMode()
    {
        App._PolarisLanguage = App.PolarisLanguage.English;
        App app = TutorialStart.BuildScene();
        app.StartPage = 8;
        TutorialStart.RunCommand("frames 2");
        Transform indicator = GameObject.Find("Tutorial").transform.Find("RightController/Indicators/5");
        Assert.Equal("Slightly push the joystick rightwards\n(Do NOT reach the END)", indicator.Find("Tip").GetComponent<UnityEngine.UI.Text>().text);
        // The arrow is turned 270 degrees about z, compared to three decimals.
        Assert.Equal(270f, indicator.Find("Arrow").localEulerAngles.z, 3);

        // Changing the mode updates the tip at once, with no frames run.
        TutorialStart.RunCommand("mode right speed");
        Assert.Equal("In sliding mode,\nPush the joystick rightwards", indicator.Find("Tip").GetComponent<UnityEngine.UI.Text>().text);
    }
}
