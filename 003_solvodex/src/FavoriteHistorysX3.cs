using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// This is cell container that holds three cells.
/// It is inactive by default. When it becomes active, it will initialize the three cells
/// based on its place in the scroll list.
/// It handles the recycling of this container (and the cells) as they flow off and on the scroller.
/// </summary>

public class FavoriteHistorysX3 : EnhancedScrollerCellView
{
    /// <summary>
    /// Cached by Start and re-fetched before each use, so it always holds the child slots present
    /// at that moment.
    /// </summary>
    private FavoriteHistoryItem[] _items;
    /// <summary>
    /// Row index in the scroller, kept so a later refresh can rebuild this row from the shared
    /// list.
    /// </summary>
    private int _dataIndex;

    #region View updating
    /// <summary>
    /// Caches a reference to the three Items.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        _items = transform.GetComponentsInChildren<FavoriteHistoryItem>();
    }

    protected override void OnEnable()
    {
        raycastTarget = false;
    }
    /// <summary>
    /// This function is called by the scroller when a refresh on the views is called.
    /// </summary>
    public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
    { 
        // Fetched again here because a refresh can arrive before Start has run on a newly created
        // cell.
        _items = GetComponentsInChildren<FavoriteHistoryItem>();
        switch (tag)
        {
            // FINISH and DELETE both reload this row from the control's current list, so entries
            // removed in edit mode shift into earlier slots. FINISH draws normal mode and DELETE
            // draws edit mode. No click handler is passed, so each slot keeps the one it already
            // has.
            case RefreshTag.FINISH:
                SmallList<SourceItem> itemdata = FHScrollControl.instance.GetItemsData(_dataIndex);
                StartCoroutine(SetSourceData(itemdata, _dataIndex, false));
                break;
            case RefreshTag.DELETE:
                SmallList<SourceItem> itemdat1a = FHScrollControl.instance.GetItemsData(_dataIndex);
                StartCoroutine(SetSourceData(itemdat1a, _dataIndex, true));
                break;
            // ENABLE and DISABLE only switch hit testing on slots that hold data, so empty slots
            // never take clicks.
            case RefreshTag.ENABLE:
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].itemData != null)
                        _items[i].raycastTarget = true;
                }
                break;
            case RefreshTag.DISABLE:
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].itemData != null)
                        _items[i].raycastTarget = false;
                }
                break;
        }
    }

    /// <summary>
    /// Slot i gets data[i], and slots past data.Count are cleared and drawn empty. With 7 entries,
    /// row 2 gets one entry: slot 0 is filled and slots 1 and 2 are emptied. A null onclick leaves
    /// the slot's existing handler in place.
    /// </summary>
    public IEnumerator SetSourceData(SmallList<SourceItem> data, int dataIndex, bool editMode = false, FavoriteHistoryItem.OnClickDelegate onclick = null)
    {
        _dataIndex = dataIndex;
        _items = this.GetComponentsInChildren<FavoriteHistoryItem>();
        // update views
        for (int i = 0; i < _items.Length; i++)
        {
            if (_items[i] == null)
                continue;
            if (i < data.Count)
            {
                _items[i].itemData = data[i];
                if (onclick != null)
                    _items[i].OnClick = onclick;
                if (editMode == false)
                    _items[i].Compose();
                else
                    _items[i].ComposeEditMode();
            }
            else
            {
                _items[i].itemData = null;
                _items[i].ComposeEmpty();
            }
        }

        // All work is done before this single yield, so the row is filled in the same frame the
        // coroutine starts.
        yield return null;
    }

    #endregion
}
