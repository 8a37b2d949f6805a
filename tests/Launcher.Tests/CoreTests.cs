/*
 * Checks three launcher services without building the scene: a GUI message posted from another
 * thread is held until the next frame and then delivered on the loop's thread, the back key goes
 * to the newest handler and falls through to older ones while they return false, and the string
 * table answers by id. Dispose resets the loop after each test.
 */
using System.Collections.Generic;
using System.Threading;
using solvodex;
using UnityEngine;
using Xunit;

// The launcher core: the message bus, the back-key stack and the string table.
public class CoreTests : System.IDisposable
{
    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    [Fact]
    public void DeviceThreadMessageReachesItsHandlerOnTheLoopUntilUnregistered()
    {
        List<int> deliveredOn = new List<int>();
        MessageHandler handler = message => deliveredOn.Add(Thread.CurrentThread.ManagedThreadId);
        PlayerLoop.RunFrame();
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.MEDIA_STOP_PLAY, handler);
        PostFromDeviceThread();
        // Posting only queues the message; nothing is delivered until a frame runs.
        Assert.Empty(deliveredOn);
        PlayerLoop.RunFrame();
        // The message is delivered once, on the test's own thread, which runs the frame.
        Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, deliveredOn);

        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.MEDIA_STOP_PLAY, handler);
        PostFromDeviceThread();
        PlayerLoop.RunFrame();
        // After the handler is unregistered, the second post reaches no one, so the count stays at
        // one.
        Assert.Single(deliveredOn);
    }

    private static void PostFromDeviceThread()
    {
        Thread device = new Thread(() =>
        {
            PlayStopMessage message = new PlayStopMessage();
            message.messageID = MessageType.MEDIA_STOP_PLAY;
            GUIMessageCenter.GetInstance().PostGUIMessage(message);
        });
        device.Start();
        // Join makes sure the post is finished before the caller runs the frame that delivers it.
        device.Join();
    }

    [Fact]
    public void BackKeyCallsTheNewestHandlerAndPassesOnWhenItHadNothingToClose()
    {
        List<string> calls = new List<string>();
        InputMessageCenter center = new GameObject("InputMessageCenter").AddComponent<InputMessageCenter>();
        center.PostBackKeyHandler(InputHandlerType.BackKey, () => { calls.Add("page"); return true; });
        center.PostBackKeyHandler(InputHandlerType.Both, () => { calls.Add("stale"); return false; });
        center.PostBackKeyHandler(InputHandlerType.Both, () => { calls.Add("popup"); return true; });

        Input.HostPressKey(KeyCode.Escape);
        PlayerLoop.RunFrames(2);
        // Each press needs two frames; the first calls only the newest handler, and its true stops
        // the key there.
        Assert.Equal(new[] { "popup" }, calls);

        Input.HostPressKey(KeyCode.Escape);
        PlayerLoop.RunFrames(2);
        // The second press starts at stale, so popup is not called again once it has handled a
        // key; stale's false then passes the key on to page.
        Assert.Equal(new[] { "popup", "stale", "page" }, calls);
    }

    [Fact]
    public void StringTableAnswersByIdAndShowsAMissingIdAsItsNumber()
    {
        // Id 0xc7a3 is looked up like any other id and answers "Connected".
        Assert.Equal("Connected", LocalStrings.Instance().Get(0xc7a3));
        Assert.Equal(LocalStrings.Instance().Get(51459), LocalStrings.Instance().Get(LocalStringKey.ID_51459));
        // An id with no entry comes back as its number written out, here "7".
        Assert.Equal("7", LocalStrings.Instance().Get(7));
    }
}
