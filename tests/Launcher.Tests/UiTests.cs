/*
 * Checks the launcher's solvodex UI parts and its category bar on hand-built canvases. Each test
 * adds RectTransform-sized objects under a Canvas, attaches components, and runs a frame so they
 * initialise. It then clicks through host commands, reads a slate's texture and mesh, or casts a
 * ray and reads its hits. Both classes reset the player loop in Dispose.
 */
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

    /// <summary>
    /// The child is sized through sizeDelta, and SetParent with false keeps its local layout under
    /// the canvas.
    /// </summary>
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
        // One frame runs before the click.
        PlayerLoop.RunFrame();

        LauncherStart.RunCommand("click Canvas/Play");
        Assert.Equal(1, clicks);

        // Once locked, a click no longer reaches OnClick, so the count stays at 1.
        button.SetLock(true);
        LauncherStart.RunCommand("click Canvas/Play");
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void SlateDrawsItsLayersIntoATextureOfItsSizeShownOnOneQuad()
    {
        GameObject canvas = Canvas();
        SolvodexUISlate slate = Slate<SolvodexUISlate>(canvas, "Poster", 200, 50);
        // The whole white texture, rect 0 to 1, is drawn in white.
        slate.AddLayer(new SolvodexUISlate.TextureLayer(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), Color.white));
        PlayerLoop.RunFrame();

        // The texture matches the 200 by 50 slate.
        Assert.Equal(200, slate.mainTexture.width);
        Assert.Equal(50, slate.mainTexture.height);
        List<UIVertex> quad = slate._mesh;
        // Six vertices make one quad of two triangles, centred on the pivot: half of 200 by 50
        // gives the corners (-100, -25) and (100, 25).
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
        // The 100 by 100 tile spans -50 to 50 on x and y, so the ray from x 20, y 10 lands on it
        // 300 units ahead.
        eye.transform.position = new Vector3(20, 10, -300);
        raycaster.RayEmitter = eye;
        PlayerLoop.RunFrame();

        List<RaycastResult> hits = new List<RaycastResult>();
        raycaster.Raycast(new PointerEventData(null), hits);
        Assert.Single(hits);
        Assert.Same(slate.gameObject, hits[0].gameObject);
        Assert.Equal(300f, hits[0].distance, 3);

        // At x 80 the ray passes outside the tile's edge at 50, so nothing is hit.
        eye.transform.position = new Vector3(80, 10, -300);
        hits.Clear();
        raycaster.Raycast(new PointerEventData(null), hits);
        Assert.Empty(hits);
    }
}

// The category bar: a scroller of tags that asks its delegate only for the tags in view.
public class ScrollerTests : System.IDisposable
{
    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    private static GameObject Child(GameObject parent, string name, float width, float height)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void TagBarMakesViewsOnlyForTheTagsInViewAndReportsTheClickedOne()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        // The bar is 250 wide; at the template's 82, tags start at 0, 82, 164 and 246, so four
        // reach into view.
        GameObject bar = Child(canvas, "ClassBar", 250, 40);
        EnhancedUI.EnhancedScroller.EnhancedScroller scroller = bar.AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
        scroller.scrollDirection = EnhancedUI.EnhancedScroller.EnhancedScroller.ScrollDirectionEnum.Horizontal;
        GameObject pager = Child(bar, "PageTurn", 250, 40);
        Child(pager, "Prev", 20, 40).AddComponent<SolvodexUISimpleButton>();
        Child(pager, "Next", 20, 40).AddComponent<SolvodexUISimpleButton>();
        pager.AddComponent<PageTurn>();
        GameObject template = Child(canvas, "TagTemplate", 82, 40);
        Tag tagTemplate = template.AddComponent<Tag>();
        // The template is inactive, so only the copies the list makes are shown.
        template.SetActive(false);
        ClassScrollList list = bar.AddComponent<ClassScrollList>();
        list.myScroller = scroller;
        list.cellview = tagTemplate;
        List<string> selected = new List<string>();
        // The delegate receives the tag's url, and the test records it.
        list.OnSelectTag = url => selected.Add(url);
        PlayerLoop.RunFrame();

        List<TagData> tags = new List<TagData>();
        for (int i = 0; i < 20; i++)
        {
            TagData tag = new TagData();
            tag.title = "tag" + i;
            tag.url = "class/" + i;
            tags.Add(tag);
        }
        list.AddTags(tags);
        // The frame after AddTags builds the views; of the 20 tags, only the four in view get one.
        PlayerLoop.RunFrame();
        List<string> shown = new List<string>();
        Tag[] views = bar.GetComponentsInChildren<Tag>();
        foreach (Tag view in views)
        {
            shown.Add(view.TagText);
        }
        Assert.Equal(new[] { "tag0", "tag1", "tag2", "tag3" }, shown);

        // Views come in hierarchy order, so index 2 is tag2 and reports "class/2".
        UnityEngine.EventSystems.EventSystem.HostClick(views[2].gameObject);
        Assert.Equal(new[] { "class/2" }, selected);
    }
}
