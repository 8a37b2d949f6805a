/*
 * Runs the project's own components on PlayerLoop; only the last test builds the launcher scene.
 * The assembly attribute makes xUnit run the test classes one after another, because they share
 * PlayerLoop and static singletons. Dispose resets the loop after each test.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The player loop running the project's own components, as the launcher's start runs them.
public class EngineLoopTests : IDisposable
{
    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    [Fact]
    public void TimeManagerCallsBackAfterItsRealtimeWait()
    {
        bool called = false;
        TimeManager.Instance.WaitForSeconds(0.2f, () => called = true);
        PlayerLoop.RunFrame();
        // The wait is 0.2 seconds of real time, so one frame is too soon; frames then run for up
        // to three seconds of wall-clock time.
        Assert.False(called);
        DateTime until = DateTime.Now.AddSeconds(3);
        while (!called && DateTime.Now < until)
        {
            PlayerLoop.RunFrame();
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(called);
        // TimeManager.Instance puts a "[TimeManager]" object into the scene.
        Assert.NotNull(GameObject.Find("[TimeManager]"));
    }

    [Fact]
    public void RotateSelfTurnsOnEveryUpdateOnlyWhileActive()
    {
        GameObject spinner = new GameObject("Spinner");
        RotateSelf rotate = spinner.AddComponent<RotateSelf>();
        rotate.RotateSpeed = 90f;
        PlayerLoop.RunFrame();
        // Real time passes between the frames, so the second update turns the object about z.
        System.Threading.Thread.Sleep(50);
        PlayerLoop.RunFrame();
        Quaternion turned = spinner.transform.localRotation;
        Assert.NotEqual(0f, turned.z);
        spinner.SetActive(false);
        System.Threading.Thread.Sleep(20);
        PlayerLoop.RunFrame();
        // While inactive, the object gets no update, so the angle stays where it was.
        Assert.Equal(turned.z, spinner.transform.localRotation.z);
    }

    [Fact]
    public void StartBuildsTheSceneTheCodeLooksUpAndEndsOnQuit()
    {
        LauncherStart.BuildMainScene();
        Assert.NotNull(GameObject.Find("UI/ViewCalibrator/LauncherApp"));
        Assert.NotNull(GameObject.Find("UI/SolvodexCameraRig/TrackingSpace/CenterEyeAnchor"));
        LauncherStart.RunCommand("frames 2");
        Assert.False(PlayerLoop.quitRequested);
        LauncherStart.RunCommand("quit");
        // The quit command only raises quitRequested; the loop itself keeps running for the test.
        Assert.True(PlayerLoop.quitRequested);
    }
}
