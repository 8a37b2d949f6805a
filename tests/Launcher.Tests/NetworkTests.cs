/*
 * Checks ResourceManager's text and texture requests against the server, whose replies come from
 * files under ServerFixture.DataFolder, and checks XmlSerializer round trips. Each test adds its
 * own ResourceManager and runs a frame before it sends requests; Dispose resets the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Content reaching the launcher through ResourceManager from the stand-in server, and the launcher's XML records.
public class NetworkTests : IDisposable
{
    public NetworkTests()
    {
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
    }


    [Fact]
    public void ResourceManagerFetchesTextAndATextureFromTheServer()
    {
        ResourceManager manager = new GameObject("ResourceManager").AddComponent<ResourceManager>();
        PlayerLoop.RunFrame();
        string text = null;
        ResourceManager.HttpResponseCode code = ResourceManager.HttpResponseCode.R_UNKNOWN;
        // The callback receives both the body and the response code.
        manager.LoadString("http://m.api.zenbetia.com/rom/getClass", (str, ret) => { text = str; code = ret; });
        Texture2D poster = null;
        manager.LoadTexture("http://img.example/img/poster.png", tex => poster = tex);
        // The wait's result is not checked here; if time runs out, the asserts below fail.
        Loop.RunUntil(() => text != null && poster != null);

        Assert.Equal(ResourceManager.HttpResponseCode.R_OK, code);
        // The text equals the server's file byte for byte.
        Assert.Equal(File.ReadAllText(Path.Combine(ServerFixture.DataFolder, "rom", "getClass")), text);
        // The texture is decoded at 6 by 4 pixels.
        Assert.Equal(6, poster.width);
        Assert.Equal(4, poster.height);
    }

    [Fact]
    public void AMissingReplyEndsTheRequestWithoutATexture()
    {
        ResourceManager manager = new GameObject("ResourceManager").AddComponent<ResourceManager>();
        PlayerLoop.RunFrame();
        bool called = false;
        ResourceManager.TextureRequest request = manager.LoadTexture("http://img.example/img/missing.png", tex => called = true, 0);
        // The condition never holds, so frames run for 1.5 seconds; in that time the missing image
        // neither calls back nor completes the request.
        Loop.RunUntil(() => false, 1.5);
        Assert.False(called);
        Assert.False(request.Completed);
    }

    [Fact]
    public void XmlRecordsRoundTripAndAnEmptyFileReadsAsNothing()
    {
        string path = Path.Combine(Path.GetTempPath(), "m3u8config-" + Guid.NewGuid() + ".xml");
        M3U8FileInfo info = new M3U8FileInfo();
        info.id = "42";
        info.name = "Deep Sea";
        XmlSerializer.SaveToXml(path, new List<M3U8FileInfo> { info }, typeof(List<M3U8FileInfo>), string.Empty);
        List<M3U8FileInfo> loaded = XmlSerializer.LoadFromXml(path, typeof(List<M3U8FileInfo>)) as List<M3U8FileInfo>;
        // One saved record loads back with its id and name.
        Assert.Equal("42", Assert.Single(loaded).id);
        Assert.Equal("Deep Sea", loaded[0].name);

        File.WriteAllText(path, "");
        // An empty file loads as null, and the load also deletes the file.
        Assert.Null(XmlSerializer.LoadFromXml(path, typeof(List<M3U8FileInfo>)));
        Assert.False(File.Exists(path));
    }
}
