using EnhancedUI.EnhancedScroller;
using UnityEngine;

/// <summary>
/// The ranking list of the video page, a scroller of RankingItem cells. Before a film starts
/// playing from the video page, DontClearCache keeps the list's images through the scene switch;
/// otherwise disabling the list clears it, as VidAppListScroll does.
/// </summary>
public class RanklistControl : MonoBehaviour
{
    public static RanklistControl _intance;
    public EnhancedScroller myScroller;
    private bool _dontClearCache;

    void Start()
    {
        _intance = this;
    }

    void OnDisable()
    {
        if (_dontClearCache)
        {
            _dontClearCache = false;
        }
        else
        {
            myScroller.ClearAll();
        }
    }

    //dont clear cache one time
    public void DontClearCache()
    {
        _dontClearCache = true;
        myScroller.DontClearCache();
    }
}
