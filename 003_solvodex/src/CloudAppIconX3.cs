using System.Collections;
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Scroller row of the cloud apps: up to three AppIcon tiles, filled from CloudAppScrollControl's
/// data for the row, with the icons loaded from their addresses.
/// </summary>
public class CloudAppIconX3 : EnhancedScrollerCellView
{
    private AppIcon[] _items;
    private SmallList<CloudAppIconData> _data;
    private int _dataIndex;
    private bool _delete;

    protected override void OnEnable()
    {
        base.OnEnable();
        this.raycastTarget = false;
    }

    /// <summary>
    /// NORMAL refills the row (later server pages fill rows that were short), DELETE and FINISH
    /// refill it in or out of delete mode; ENABLE and DISABLE toggle raycasts on the tiles holding
    /// an app.
    /// </summary>
    public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
    {
        _items = GetComponentsInChildren<AppIcon>();
        switch (tag)
        {
            case RefreshTag.NORMAL:
                StartCoroutine(SetAppsData(CloudAppScrollControl.instance.GetCloudAppData(_dataIndex), _dataIndex, _delete));
                break;
            case RefreshTag.DELETE:
                StartCoroutine(SetAppsData(CloudAppScrollControl.instance.GetCloudAppData(_dataIndex), _dataIndex, true));
                break;
            case RefreshTag.FINISH:
                StartCoroutine(SetAppsData(CloudAppScrollControl.instance.GetCloudAppData(_dataIndex), _dataIndex, false));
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

    /// <summary>
    /// tag is the id of the app whose package finished downloading; the row holding it is
    /// refilled.
    /// </summary>
    public override void RefreshCellView(int tag = 0)
    {
        for (int i = 0; _data != null && i < _data.Count; i++)
        {
            if (_data[i].id == tag.ToString())
            {
                RefreshCellView(RefreshTag.NORMAL);
                break;
            }
        }
    }

    public IEnumerator SetAppsData(SmallList<CloudAppIconData> data, int dataIndex, bool delete)
    {
        _data = data;
        _dataIndex = dataIndex;
        _delete = delete;
        _items = GetComponentsInChildren<AppIcon>();

        for (int i = 0; i < _items.Length; i++)
        {
            if (i < data.Count)
            {
                CloudAppIconData cloud = data[i];
                AppIconData tile = new AppIconData();
                tile.appdata = cloud.appdata;
                tile.onclick = delegate(AppIconData app, Texture icon) { cloud.onclick(cloud); };
                _items[i].itemData = tile;
                _items[i].LoadIcon(cloud.iconurl);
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
