/*
 * Animates a settings bar: unfolding widens a background panel from the bar's own width to the
 * panel's full width and fades in its SettingEntry children one after another, and folding
 * reverses this. Entering the bar's button unfolds it. Leaving the button, an entry or the
 * background folds it, unless the pointer is now on a direct child of the bar. UnfoldProcess runs
 * from 0 to 1 and records how far the bar is open, so a reversal mid-animation continues from the
 * current width. Each direction stops running coroutines first, so only one animation runs at a
 * time.
 */
using UnityEngine;
using System.Collections;
using solvodex;

public class SettingbarAnimation : MonoBehaviour
{
    public float unFoldSpeed;
    /// <summary>
    /// Applied as unFoldWidth + time * foldSpeed, so it must be negative for the panel to shrink;
    /// FoldDuration is then positive.
    /// </summary>
    public float foldSpeed;
    private float UnFoldDuration;
    private float FoldDuration;
    /// <summary>
    /// 0 when folded and 1 when open; each animation starts from this value, so reversing partway
    /// does not jump.
    /// </summary>
    private float UnfoldProcess;

    private RectTransform foldBG;

    private float unFoldWidth;
    private float foldWidth;
    private float eachEntryWidth;
    private SettingEntry[] entrys;

    private SolvodexUISimpleButton foldBtn;
    private SettingsList settingList;

    void Start()
    {
        settingList = transform.GetComponentInParent<SettingsList>();

        entrys = transform.GetComponentsInChildren<SettingEntry>(true);
        foreach (SettingEntry entry in entrys)
        {
            entry.OnExit = () =>
            {
                FoldSettingList();
            };
        }

        foldBtn = GetComponent<SolvodexUISimpleButton>();
        foldBtn.OnEnter = UnFoldSettingList;
        foldBtn.OnExit = FoldSettingList;

        foldBG = transform.Find("FoldBG").GetComponent<RectTransform>();
        foldBG.GetComponent<SolvodexUISpriteButton>().OnExit += FoldSettingList;

        // Runs after foldBG has been found, because its width is read there.
        calculateAnimationData();
    }

    private void calculateAnimationData()
    {
        unFoldWidth = foldBG.sizeDelta.x;
        foldWidth = transform.GetComponent<RectTransform>().sizeDelta.x;
        // Example: a panel of 400 and a bar of 100 with unFoldSpeed 600 give 0.5 s; foldSpeed -600
        // gives a FoldDuration of 0.5 s.
        UnFoldDuration = (unFoldWidth - foldWidth) / unFoldSpeed;
        FoldDuration = (foldWidth - unFoldWidth) / foldSpeed;

        // Splits the panel width evenly among entries, e.g. 400 across 4 gives 100 each. This maps
        // the current width to the entry being faded, and at least one entry is needed.
        eachEntryWidth = unFoldWidth / entrys.Length;
    }

    private void FoldSettingList()
    {
        GameObject target = InputManager.GetCurrentRaycastGameObject();
        // Leaving onto a direct child of the bar keeps it open; leaving to anything else, or to
        // nothing, folds it.
        if (target == null || target.transform.parent != transform)
        {
            StopAllCoroutines();
            StartCoroutine(FoldEntry());

            // Only the object named Right moves the mark icon: into DownloadScrollEntry while
            // open, and back to the bar when folding.
            if (name == "Right")
            {
                settingList.SetMarkIconParent(transform);
            }
        }
    }

    private void UnFoldSettingList()
    {
        if (name == "Right")
        {
            settingList.SetMarkIconParent(transform.Find("DownloadScrollEntry"));
        }

        StopAllCoroutines();
        StartCoroutine(UnFoldEntry());
    }

    public IEnumerator UnFoldEntry()
    {
        // Resuming at UnfoldProcess 0.5 in the 0.5 s example sets time to 0.25, so the first
        // frame's width is 100 + 0.25*600 = 250, matching where the fold stopped.
        float time = UnFoldDuration * UnfoldProcess;
        float startWidth = foldWidth;
        foldBG.sizeDelta = new Vector2(startWidth, foldBG.sizeDelta.y);
        foldBG.gameObject.SetActive(true);

        yield return null;

        // The hover button stays off while the bar is open and is enabled again only in
        // FoldEntryImmediately.
        foldBtn.enabled = false;

        // Entries before startIndex are already shown; only the rest are reset to transparent.
        int startIndex = (int)(UnfoldProcess * entrys.Length);
        for (int i = startIndex; i != entrys.Length; i++)
        {
            entrys[i].canvasRenderer.SetAlpha(0);
            entrys[i].gameObject.SetActive(true);
        }
        yield return null;

        int lastBtnIndex = 0;
        while (time < UnFoldDuration)
        {
            yield return null;

            UnfoldProcess = time / UnFoldDuration;
            float delataTime = Time.deltaTime;

            float currentWidth = startWidth + time * unFoldSpeed;
            foldBG.sizeDelta = new Vector2(currentWidth, foldBG.sizeDelta.y);

            // A width of 250 at 100 per entry gives index 2 with alpha 0.5. Once the index moves
            // on, the entry left behind is set fully opaque.
            int currentBtnIndex = (int)(currentWidth / eachEntryWidth);
            float BtnChangeProcess = (currentWidth - eachEntryWidth * currentBtnIndex) / eachEntryWidth;
            entrys[currentBtnIndex].canvasRenderer.SetAlpha(BtnChangeProcess);

            if (currentBtnIndex != lastBtnIndex)
            {
                entrys[lastBtnIndex].canvasRenderer.SetAlpha(1.0f);
            }

            lastBtnIndex = currentBtnIndex;

            time += delataTime;
        }

        // Snaps to the exact end state, because the loop stops short of the full width.
        UnFoldEntryImmediately();

        yield return null;
    }

    public IEnumerator FoldEntry()
    {
        // Time counts from the open end: UnfoldProcess 1 starts at time 0 with width unFoldWidth,
        // and 0.5 starts halfway.
        float time = FoldDuration * (1.0f - UnfoldProcess);
        float startWidth = foldWidth + UnfoldProcess * (unFoldWidth - foldWidth);
        foldBG.sizeDelta = new Vector2(startWidth, foldBG.sizeDelta.y);
        foldBG.gameObject.SetActive(true);

        int startIndex = (int)(UnfoldProcess * entrys.Length);
        for (int i = 0; i != startIndex; i++)
        {
            entrys[i].canvasRenderer.SetAlpha(1.0f);
            entrys[i].gameObject.SetActive(true);
        }

        yield return null;

        int lastBtnIndex = entrys.Length - 1;
        while (time < FoldDuration)
        {
            yield return null;

            UnfoldProcess = 1.0f - time / FoldDuration;
            float delataTime = Time.deltaTime;

            float currentWidth = unFoldWidth + time * foldSpeed;
            foldBG.sizeDelta = new Vector2(currentWidth, foldBG.sizeDelta.y);

            int currentBtnIndex = (int)(currentWidth / eachEntryWidth);
            // At full width the index equals entrys.Length, so it is clamped to the last entry.
            currentBtnIndex = currentBtnIndex > entrys.Length - 1 ? entrys.Length - 1 : currentBtnIndex;
            float BtnChangeProcess = (currentWidth - eachEntryWidth * currentBtnIndex) / eachEntryWidth;
            entrys[currentBtnIndex].canvasRenderer.SetAlpha(BtnChangeProcess);

            if (currentBtnIndex != lastBtnIndex)
            {
                // Passing an entry while shrinking hides the entry left behind.
                entrys[lastBtnIndex].canvasRenderer.SetAlpha(0.0f);
            }

            lastBtnIndex = currentBtnIndex;

            time += delataTime;
        }

        FoldEntryImmediately();

        yield return null;
    }

    private void FoldEntryImmediately()
    {
        foldBG.sizeDelta = new Vector2(foldWidth, foldBG.sizeDelta.y);
        UnfoldProcess = 0.0f;
        foldBG.gameObject.SetActive(false);

        foreach (SettingEntry entry in entrys)
        {
            entry.canvasRenderer.SetAlpha(0.0f);
            entry.gameObject.SetActive(false);
        }

        foldBtn.enabled = true;
    }

    private void UnFoldEntryImmediately()
    {
        foldBG.sizeDelta = new Vector2(unFoldWidth, foldBG.sizeDelta.y);
        UnfoldProcess = 1.0f;

        foreach (SettingEntry entry in entrys)
        {
            entry.canvasRenderer.SetAlpha(1.0f);
            entry.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        // Resets the bar to folded, so re-enabling starts from a closed bar with the button
        // active.
        FoldEntryImmediately();
    }
}
