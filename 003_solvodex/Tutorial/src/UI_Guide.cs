using UnityEngine;

/// <summary>
/// The guide's pages, one for each tutorial page; the current one is shown.
/// </summary>
public class UI_Guide : MonoBehaviour
{
    public GameObject[] _pages;

    public int PageCount
    {
        get
        {
            return _pages.Length;
        }
    }

    public void SetPage(int idx)
    {
        for (int i = 0; i < _pages.Length; ++i)
        {
            _pages[i].SetActive(i == idx);
        }
    }
}
