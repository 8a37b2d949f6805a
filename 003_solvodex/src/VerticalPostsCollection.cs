using System.Collections;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// One row of posters (the "VerticalPostsX4" prefab, whose child posters are named Poster#1 and so
/// on): four a row in the category list, three in the search results. usage names the list that
/// owns the row, so a refresh can ask that list for the row's data again.
/// </summary>
public class VerticalPostsCollection : EnhancedScrollerCellView
{
    public enum CollectionUsage
    {
        ListWindow,
        SearchResult
    }

    public CollectionUsage usage;

    /// <summary>
    /// Looked up again before each use, because the row's posters can change after Start.
    /// </summary>
    private Poster[] _posters;
    private int _dataIndex;

    protected override void OnEnable()
    {
        base.OnEnable();
        raycastTarget = false;
    }

    /// <summary>
    /// NORMAL fills the row again from its list, so slots whose data arrived with a later page
    /// show it; ENABLE switches hit testing on for the posters that hold data.
    /// </summary>
    public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
    {
        _posters = GetComponentsInChildren<Poster>();
        switch (tag)
        {
            case RefreshTag.NORMAL:
                {
                    SmallList<PosterData> data;
                    if (usage == CollectionUsage.ListWindow)
                    {
                        data = VidAppListScroll._instance.GeneratePosterDatas(_dataIndex);
                    }
                    else
                    {
                        data = SearchResultListController.Instance.GenerateRowPosterDatas(_dataIndex);
                    }
                    StartCoroutine(SetPostsData(data, _dataIndex));
                }
                break;
            case RefreshTag.ENABLE:
                for (int i = 0; i < _posters.Length; i++)
                {
                    if (_posters[i].PosterData != null)
                        _posters[i].raycastTarget = true;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Poster i gets data[i]; posters past data.Count get no data, which hides them, and take no
    /// clicks.
    /// </summary>
    public IEnumerator SetPostsData(SmallList<PosterData> data, int dataIndex)
    {
        _dataIndex = dataIndex;
        _posters = GetComponentsInChildren<Poster>();
        for (int i = 0; i < _posters.Length; i++)
        {
            if (i < data.Count)
            {
                _posters[i].PosterData = data[i];
                _posters[i].raycastTarget = true;
            }
            else
            {
                _posters[i].PosterData = null;
                _posters[i].raycastTarget = false;
            }
        }
        yield return null;
    }

    /// <summary>
    /// The posters keep their images through the next time they are disabled.
    /// </summary>
    public override void DontClearCache()
    {
        _posters = GetComponentsInChildren<Poster>();
        for (int i = 0; i < _posters.Length; i++)
        {
            _posters[i].DontClearCache();
        }
    }
}
