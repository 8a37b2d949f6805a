/*
 * Tracks the current page of a paged view and drives it from child buttons named Prev and Next.
 * Clicks move the index within 0 to PageCount-1 and report each actual change through OnPage;
 * clicks at either end do nothing.
 */
using solvodex;
using UnityEngine;

public class PageNavigator : MonoBehaviour
{

	public delegate void OnPageDelegate(int index);
	public OnPageDelegate OnPage;

	int _pageCount = 1;
	SolvodexUISimpleButton _prev;
	SolvodexUISimpleButton _next;

	public int CurrentPageIndex = 0;

	/// <summary>
	/// Looks up the child named Prev once and caches its button. It returns null when no such child
	/// exists.
	/// </summary>
	public SolvodexUISimpleButton PrevBtn
	{
		get
		{
			if (_prev != null)
			{
				return _prev;
			}

			Transform prevBtn = transform.Find("Prev");
			if (prevBtn == null)
			{
				return null;
			}

			_prev = prevBtn.GetComponent<SolvodexUISimpleButton>();
			return _prev;
		}
	}

	public SolvodexUISimpleButton NextBtn
	{
		get
		{
			if (_next != null)
			{
				return _next;
			}
			Transform nextBtn = transform.Find("Next");
			if (nextBtn == null)
			{
				return null;
			}
			_next = nextBtn.GetComponent<SolvodexUISimpleButton>();
			return _next;
		}
	}

	/// <summary>
	/// Setting the count also resets the index to 0 without calling OnPage.
	/// </summary>
	public int PageCount
	{
		get
		{
			return _pageCount;
		}
		set
		{
			CurrentPageIndex = 0;
			_pageCount = value;
		}
	}


	void OnEnable()
	{

		// Assigns rather than adds handlers, so re-enabling the object replaces the previous ones
		// instead of stacking them.
		NextBtn.OnClick = OnNext;
		PrevBtn.OnClick = OnPrev;
	}

	// Use this for initialization
	void Start()
	{

	}

	void ClearAll()
	{

	}

	/// <summary>
	/// With _pageCount 3, indices run from 0 to 2, and a click at index 2 returns without a
	/// callback.
	/// </summary>
	void OnNext()
	{

		if (CurrentPageIndex >= (_pageCount - 1))
		{
			return;
		}
		CurrentPageIndex++;
		if (OnPage != null)
			OnPage(CurrentPageIndex);
	}

	void OnPrev()
	{

		if (CurrentPageIndex <= 0)
		{
			return;
		}

		CurrentPageIndex--;
		if (OnPage != null)
			OnPage(CurrentPageIndex);
	}

	// Update is called once per frame
	void Update()
	{

	}

}
