using System.Collections;
using UnityEngine;
using solvodex;

/// <summary>
/// Shows one line of text in the cinema for a while: the exit confirmation, the view lock hint
/// and token information. Tip stays visible until the time runs out or HideTips is called, and
/// PlayerController reads its visibility to tell a first back press from a second.
/// </summary>
public class CinemaTipsManager : MonoBehaviourSingleton<CinemaTipsManager>
{
    public SolvodexUIText Tip;

    /// <summary>
    /// showTime is in milliseconds. A new tip replaces the one showing and restarts the time.
    /// Callers pass flag true for the view lock hint and false otherwise; nothing in the tree shows
    /// what it changed, so the tip shows the same either way.
    /// </summary>
    public void ShowTips(string tips, int showTime, bool flag = false)
    {
        StopAllCoroutines();
        Tip.TextString = tips;
        Tip.gameObject.SetActive(true);
        StartCoroutine(HideTipsAfter(showTime / 1000f));
    }

    public void HideTips()
    {
        StopAllCoroutines();
        Tip.gameObject.SetActive(false);
    }

    IEnumerator HideTipsAfter(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        Tip.gameObject.SetActive(false);
    }
}
