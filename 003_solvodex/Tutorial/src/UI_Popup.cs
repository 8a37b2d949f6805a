using UnityEngine;

/// <summary>
/// Popup pages, one for each PopupPage; at most one is shown.
/// </summary>
public class UI_Popup : MonoBehaviour
{
    public enum PopupPage
    {
        Page_5_1 = 0,
    }

    public GameObject[] _pages;

    public GameObject Show(PopupPage page)
    {
        Hide();
        GameObject shown = _pages[(int)page];
        shown.SetActive(true);
        return shown;
    }

    public void Hide()
    {
        foreach (GameObject page in _pages)
        {
            page.SetActive(false);
        }
    }
}
