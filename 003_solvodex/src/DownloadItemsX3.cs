/*
 * Scroller cell that holds a row of DownloadItem children and fills them from one SmallList of
 * download infos, which DownloadScrollControl supplies for the cell's data index. SetSourceData
 * records the index and lays out each child by its download state. RefreshCellView later reuses
 * that index to reload the row, or switches click handling on the children on and off.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using EnhancedUI;

/// <summary>
/// 扩展滚动格子 x3
/// </summary>
public class DownloadItemsX3 : EnhancedScrollerCellView
{
    private DownloadItem[] _items;
    private int _dataIndex;

    protected override void Start()
    {
        base.Start();
        _items = transform.GetComponentsInChildren<DownloadItem>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Takes the cell itself out of pointer raycasts; only the children's raycastTarget is
        // toggled later by RefreshCellView.
        this.raycastTarget = false;
    }

    /// <summary>
    /// FINISH and DELETE reload the row for the index stored by the last SetSourceData, with DELETE
    /// using the edit layout. ENABLE and DISABLE touch only children holding data and leave empty
    /// slots as they are.
    /// </summary>
    public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
    {
        _items = GetComponentsInChildren<DownloadItem>();
        switch (tag)
        {
            case RefreshTag.FINISH:
                {
                    SmallList<DownloadItemLayoutInfo> data = DownloadScrollControl.instance.GetItemsData(_dataIndex);
                    StartCoroutine(SetSourceData(data, _dataIndex, false));
                }
                break;
            case RefreshTag.DELETE:
                {
                    SmallList<DownloadItemLayoutInfo> data = DownloadScrollControl.instance.GetItemsData(_dataIndex);
                    StartCoroutine(SetSourceData(data, _dataIndex, true));
                }
                break;
            case RefreshTag.ENABLE:
                {
                    for (int i = 0; i < _items.Length; i++)
                    {
                        if (_items[i].itemData != null)
                            _items[i].raycastTarget = true;
                    }
                }
                break;
            case RefreshTag.DISABLE:
                {
                    for (int i = 0; i < _items.Length; i++)
                    {
                        if (_items[i].itemData != null)
                            _items[i].raycastTarget = false;
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// StartCoroutine runs this body up to the yield at once, so all children are laid out in the
    /// calling frame. Example: with three children and data.Count 2, the third child gets null
    /// data, which shows the logo, and an empty layer list.
    /// </summary>
    public IEnumerator SetSourceData(SmallList<DownloadItemLayoutInfo> data, int dataIndex, bool edit = false)
    {
        _dataIndex = dataIndex;
        _items = GetComponentsInChildren<DownloadItem>();

        for (int i = 0; i < _items.Length; i++)
        {
            if (_items[i] == null)
                continue;

            if (i < data.Count)
            {
                _items[i].itemData = data[i];

                if (data[i].dlstate == DownloadItemLayoutInfo.DL_STATE.DL_Wait)
                {
                    _items[i].ComposeWaitMode();
                }
                else if (data[i].dlstate == DownloadItemLayoutInfo.DL_STATE.DL_Ing)
                {
                    _items[i].ComposeDownloadingMode();
                }
                else
                {
                    _items[i].Compose();
                }
                // The edit layout runs after the state layout and replaces its layers.
                if (edit)
                    _items[i].ComposeEditMode();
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
