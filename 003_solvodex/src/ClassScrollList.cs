/*
 * Shows a scrollable list of tags, tracks the selected one and reports its url through
 * OnSelectTag. AddTags replaces the data and reloads the scroller. Clicking a cell selects it. A
 * snap moves the selection one step, in the direction found by comparing the snapped data index
 * with the last one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Only title and url are read in this code. id is never used here.
/// </summary>
public class TagData
{
    public string id;
    public string url;
    public string title;

    public TagData()
    {
    }
}

class ClassScrollList : MonoBehaviour, IEnhancedScrollerDelegate
{
    public delegate void OnTagDelegate(string tag);

    public EnhancedScroller myScroller;
	public OnTagDelegate OnSelectTag;
	public Tag cellview;
    List<TagData> _tagData = new List<TagData>();
	PageTurn _pageturn;
	int _count;
	/// <summary>
	/// Index of the selected tag, reset to 0 on enable.
	/// </summary>
	int _dataIndex;
	/// <summary>
	/// Data index of the last snap, used by SnapComplete to tell the snap direction.
	/// </summary>
	int _snapIndex;

    // Use this for initialization
    void Start()
    {
        myScroller.Delegate = this;

        _pageturn = GetComponentInChildren<PageTurn>();        
        _pageturn.OnPage = OnChangePage;
        
        myScroller.scrollerSnapped = SnapComplete;
    }

    void OnEnable()
    {
        _dataIndex = 0;
        _snapIndex = 0;
    }


	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return _count;
	}
 
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 82 + 1;
    }
	
    public void AddTags(List<TagData> tags)
    {
        _tagData.Clear();
        _tagData.AddRange(tags);
		// Cached here because GetNumberOfCells returns _count, which must be set before
		// ReloadData.
		_count = _tagData.Count;
		myScroller.ReloadData();
		myScroller.RefreshActiveCellViews();
    }
	
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		Tag cellView = scroller.GetCellView(cellview) as Tag;

		if (dataIndex < _tagData.Count)
		{
			cellView.TagText = _tagData[dataIndex].title;
			cellView.DataIndex = dataIndex;
			cellView.onclick = OnPointClick;			
		}
		return cellView;
	}

	void OnPointClick(int dataIndex)
	{
		UnityEngine.Debug.Log("=== OnPointClick " + dataIndex);
		
        _dataIndex = dataIndex;
		if (OnSelectTag != null)
		{
			// Reports the tag's url, not its title.
			OnSelectTag(_tagData[dataIndex].url);
		}
        // Passes the selected index so the visible cells can update for the new selection.
        myScroller.RefreshActiveCellViews(_dataIndex);
	}
	
	
    protected void OnChangePage(int index)
    {
        if (index == 1)
        {
            myScroller.snapWatchOffset = 0.2f;
        }
        else if (index == -1)
        {
            myScroller.snapWatchOffset = -0.5f;
        }
        myScroller.snapUseCellSpacing = true;
        myScroller.Snap();
    }

	
	/// <summary>
	/// If _snapIndex is 2 and the scroller snaps to 3, the selection moves forward by exactly one,
	/// however far the snap went. It stops at _count - 1 going forward and at 0 going back.
	/// </summary>
	void SnapComplete(EnhancedScroller scroller, int cellIndex, int dataIndex)
	{
        if (_snapIndex < dataIndex)
        {
            _snapIndex = dataIndex;
            if (_dataIndex < _count - 1)
            {
                OnPointClick(++_dataIndex);
            }
        }
        else if(_snapIndex > dataIndex)
        {
            _snapIndex = dataIndex;
            if (_dataIndex > 0)
            {
                OnPointClick(--_dataIndex);
            }
        }
        
	}

	
    public void InitClass()
    {
		// Refreshes the cells with index 0 but leaves _dataIndex unchanged.
		myScroller.RefreshActiveCellViews(0);
    }

	public void ClearAll()
	{
		myScroller.ClearAll();
	}
}
