/*
 * Extension methods on VideoSettingBar that turn its child buttons into fold entries, each of
 * which can open one child page named "SecondaryPage". GetFoldEntrys scans the bar and wires click
 * handlers. Every click then runs UpdateSecondaryPageState, which opens the clicked entry's page
 * if it was closed and closes the others. State lives in two static lists shared by all bars and
 * rebuilt on each GetFoldEntrys call, so that call must come before FoldAllSecondaryPage or any
 * click.
 */
using UnityEngine;
using System.Collections.Generic;
using solvodex;

public static class CinemaFoldEntry
{
    /// <summary>
    /// Buttons with at least one child transform, in the order GetComponentsInChildren returns
    /// them; null until GetFoldEntrys runs.
    /// </summary>
    private static List<SolvodexUISimpleButton> foldEntrys = null;
    private static List<GameObject> foldSecondaryPages = null;

    public static void GetFoldEntrys<T>(this T instance) where T : VideoSettingBar
    {
        // Fresh lists on each call, so the last bar scanned replaces the entries of any earlier
        // one.
        foldEntrys = new List<SolvodexUISimpleButton>();
        foldSecondaryPages = new List<GameObject>();
        // Passing true includes inactive children, so entries hidden at scan time are wired too.
        SolvodexUISimpleButton[] _foldEntryArray = instance.transform.GetComponentsInChildren<SolvodexUISimpleButton>(true);
        for (int i = 0; i != _foldEntryArray.Length; ++i)
        {
            SolvodexUISimpleButton btn = _foldEntryArray[i];
            // Only buttons with children count as fold entries. Childless buttons still get the
            // page-state handler below, and clicking one closes the open page unless its name
            // matches that page's parent.
            if (btn.transform.childCount != 0)
            {
                foldEntrys.Add(btn);

                Transform secondaryPageTransform = _foldEntryArray[i].transform.Find("SecondaryPage");
                if (secondaryPageTransform != null)
                    foldSecondaryPages.Add(secondaryPageTransform.gameObject);
                // A fold entry without a "SecondaryPage" child posts no back-key handler when clicked.
                btn.OnClick += () =>
                {
                    if (secondaryPageTransform != null)
                        postInputHandler(secondaryPageTransform.gameObject, btn);
                };
            }

            // Example: a page under an entry named X is inactive. Clicking X opens it, clicking X
            // again closes it, and clicking any differently named button closes it.
            btn.OnClick += () =>
            {
                UpdateSecondaryPageState(btn);
            };
        }
    }

    public static void FoldAllSecondaryPage<T>(this T instance) where T : VideoSettingBar
    {
        UpdateSecondaryPageState(null);
    }

    public static void OnClickSwitchSeat<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickSwitchSeat");
    }

    public static void OnClickVolumeBright<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickVolumeBright");
    }

    public static void OnClickSetting<T>(this T instance) where T : VideoSettingBar
    {
        Debug.Log("OnClickSetting");
    }

    static void postInputHandler(GameObject targetGameobject, SolvodexUISimpleButton btn)
    {
        MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.Both,
                                                     () =>
                                                     {
                                                         // Once the page is already hidden, the handler
                                                         // returns false and does nothing. Otherwise it
                                                         // unlocks the button, hides the page and returns
                                                         // true.
                                                         if (targetGameobject.activeSelf == false) return false;
                                                         btn.SetLock(false);
                                                         targetGameobject.SetActive(false);
                                                         return true;
                                                     });
    }

    static void UpdateBtnLockState(SolvodexUISimpleButton toUnfold)
    {
        foreach (SolvodexUISimpleButton fe in foldEntrys)
        {
            // Locks only toUnfold, and only if it was unlocked, so two calls with the same entry
            // toggle its lock; every other entry is unlocked.
            bool suppose_locked_state = (fe == toUnfold) && (!fe.locked);
            fe.SetLock(suppose_locked_state);
        }
    }

    static void UpdateSecondaryPageState(SolvodexUISimpleButton toUnfold)
    {
        foreach (var page in foldSecondaryPages)
        {            
            // Pages are matched to the button by their parent's name, not by reference. Passing
            // null closes all pages, which is how FoldAllSecondaryPage works.
            bool suppose_active = (toUnfold != null) &&
                (page.transform.parent.name == toUnfold.name) && (!page.gameObject.activeSelf);
            page.SetActive(suppose_active);
        }
    }
}
