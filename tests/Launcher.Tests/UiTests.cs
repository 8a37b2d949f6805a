using System.Collections.Generic;
using solvodex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The UI layer: slates, buttons and the ray caster, on a world-space canvas as the launcher's windows have.
public class UiTests : System.IDisposable
{
    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    private static GameObject Canvas()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    private static T Slate<T>(GameObject canvas, string name, float width, float height) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        go.transform.SetParent(canvas.transform, false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void HostClickReachesTheButtonsClickDelegateUnlessLocked()
    {
        GameObject canvas = Canvas();
        SolvodexUISimpleButton button = Slate<SolvodexUISimpleButton>(canvas, "Play", 120, 40);
        int clicks = 0;
        button.OnClick = () => clicks++;
        PlayerLoop.RunFrame();

        LauncherStart.RunCommand("click Canvas/Play");
        Assert.Equal(1, clicks);

        button.SetLock(true);
        LauncherStart.RunCommand("click Canvas/Play");
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void SlateDrawsItsLayersIntoATextureOfItsSizeShownOnOneQuad()
    {
        GameObject canvas = Canvas();
        SolvodexUISlate slate = Slate<SolvodexUISlate>(canvas, "Poster", 200, 50);
        slate.AddLayer(new SolvodexUISlate.TextureLayer(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), Color.white));
        PlayerLoop.RunFrame();

        Assert.Equal(200, slate.mainTexture.width);
        Assert.Equal(50, slate.mainTexture.height);
        List<UIVertex> quad = slate._mesh;
        Assert.Equal(6, quad.Count);
        Assert.Equal(new Vector3(-100, -25, 0), quad[0].position);
        Assert.Equal(new Vector3(100, 25, 0), quad[2].position);
    }

    [Fact]
    public void RaycasterHitsTheSlateUnderTheRayAndMissesBesideIt()
    {
        GameObject canvas = Canvas();
        SolvodexUIRaycaster raycaster = canvas.AddComponent<SolvodexUIRaycaster>();
        SolvodexUISlate slate = Slate<SolvodexUISlate>(canvas, "Tile", 100, 100);
        GameObject eye = new GameObject("Eye");
        eye.transform.position = new Vector3(20, 10, -300);
        raycaster.RayEmitter = eye;
        PlayerLoop.RunFrame();

        List<RaycastResult> hits = new List<RaycastResult>();
        raycaster.Raycast(new PointerEventData(null), hits);
        Assert.Single(hits);
        Assert.Same(slate.gameObject, hits[0].gameObject);
        Assert.Equal(300f, hits[0].distance, 3);

        eye.transform.position = new Vector3(80, 10, -300);
        hits.Clear();
        raycaster.Raycast(new PointerEventData(null), hits);
        Assert.Empty(hits);
    }
}
