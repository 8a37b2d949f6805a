using System.Collections;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Scroller row of the installed apps: up to three AppIcon tiles, filled from AppScrollWindow's
/// data for the row.
/// </summary>
public class AppIconsX3 : EnhancedScrollerCellView
{
    private AppIcon[] _items;
    private int _dataIndex;
    private bool _delete;

    protected override void OnEnable()
    {
        base.OnEnable();
        this.raycastTarget = false;
    }

    /// <summary>
    /// NORMAL refills the row from the current list, DELETE and FINISH refill it in or out of
    /// delete mode; ENABLE and DISABLE toggle raycasts on the tiles holding an app.
    /// </summary>
    public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
    {
        _items = GetComponentsInChildren<AppIcon>();
        switch (tag)
        {
            case RefreshTag.NORMAL:
                StartCoroutine(SetAppsData(AppScrollWindow.instance.GetAppsData(_dataIndex), _dataIndex, _delete));
                break;
            case RefreshTag.DELETE:
                StartCoroutine(SetAppsData(AppScrollWindow.instance.GetAppsData(_dataIndex), _dataIndex, true));
                break;
            case RefreshTag.FINISH:
                StartCoroutine(SetAppsData(AppScrollWindow.instance.GetAppsData(_dataIndex), _dataIndex, false));
                break;
            case RefreshTag.ENABLE:
            case RefreshTag.DISABLE:
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].itemData != null)
                        _items[i].raycastTarget = tag == RefreshTag.ENABLE;
                }
                break;
        }
    }

    public IEnumerator SetAppsData(SmallList<AppIconData> data, int dataIndex, bool delete)
    {
        _dataIndex = dataIndex;
        _delete = delete;
        _items = GetComponentsInChildren<AppIcon>();

        for (int i = 0; i < _items.Length; i++)
        {
            if (i < data.Count)
            {
                _items[i].itemData = data[i];
                if (delete)
                    _items[i].ComposeEditMode();
                else
                    _items[i].Compose();
            }
            else
            {
                _items[i].itemData = null;
                _items[i].ComposeEmpty();
            }
        }
        yield return null;
    }
}
