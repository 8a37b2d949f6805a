using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The VR SDK layer: the key-mouse peripheral's overlay in the main scene, and the LAN control link on this machine.
public class SdkTests : IDisposable
{
    private readonly List<string> _log = new List<string>();

    public SdkTests()
    {
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Reset();
        ResourceManager._instance = null;
    }

    // Log lines come from the link's threads too.
    private void OnLog(string message, string stackTrace, LogType type)
    {
        lock (_log)
        {
            _log.Add(message);
        }
    }

    private bool Logged(string text)
    {
        lock (_log)
        {
            return _log.Exists(line => line.StartsWith(text));
        }
    }


    [Fact]
    public void KeyMouseOverlayFollowsThePointerAndKeyA()
    {
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
        PlayerLoop.RunFrame();

        LauncherStart.RunCommand("keymouse 120 40 1");
        Assert.Equal(new[] { "Keyboard A Down.", "mouse postion:(120.0, 40.0, 0.0)" }, GUI.hostLabels);

        LauncherStart.RunCommand("keymouse -3.5 7 0");
        Assert.Equal(new[] { "Keyboard A Up.", "mouse postion:(-3.5, 7.0, 0.0)" }, GUI.hostLabels);
    }

    [Fact]
    public void ClientFindsTheServerThroughDiscoveryAndTheyExchangeMessages()
    {
        // A loopback address of this run's own, so that test runs at the same time do not share the link's ports.
        System.Random random = new System.Random();
        string address = "127." + random.Next(1, 255) + "." + random.Next(1, 255) + "." + random.Next(1, 255);
        Environment.SetEnvironmentVariable("SOLVODEX_LAN_ADDRESS", address);
        LauncherStart.RunCommand("lan server");
        LauncherStart.RunCommand("lan client");
        Loop.RunUntil(() => Logged("Client connect to server.") && Logged("client connected, id = "));
        Assert.True(Logged("server ip changed: " + address));

        // Key A: the client sends "a" to the server, the server greets every client.
        LauncherStart.RunCommand("key A");
        Loop.RunUntil(() => Logged("Client: ") && Logged("Got server message: "));
        Assert.True(Logged("Got server message: Hi, all citizens!"));
        lock (_log)
        {
            Assert.Matches(@"^Client: \d+ send message: a$", _log.Find(line => line.StartsWith("Client: ")));
        }
    }
}
