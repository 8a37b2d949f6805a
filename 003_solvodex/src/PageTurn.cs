/*
 * Connects the child buttons named "Prev" and "Next" to OnPage, which receives -1 or +1 as the
 * page step. The buttons are found by name on first access and cached; OnEnable assumes both of
 * them exist.
 */
using UnityEngine;
using UnityEngine.UI;
using solvodex;

public class PageTurn : MonoBehaviour 
{
	public delegate void OnPageDelegate(int index);
	public OnPageDelegate OnPage;

	private SolvodexUISimpleButton _prev;
	/// <summary>
	/// Returns null when the child is missing and does not cache that result, so the search runs
	/// again on the next access.
	/// </summary>
	public SolvodexUISimpleButton PrevBtn
	{
		get
		{
			if (_prev != null)
			{
				return _prev;
			}
			
			var t = transform.Find("Prev");
			if (t == null)
			{
				return null;
			}
			_prev = t.GetComponent<SolvodexUISimpleButton>();
			return _prev;
		}
	}
	
	private SolvodexUISimpleButton _next;
	public SolvodexUISimpleButton NextBtn
	{
		get
		{
			if (_next != null)
			{
				return _next;
			}
			
			var t = transform.Find("Next");
			if (t == null)
			{
				return null;
			}
			_next = t.GetComponent<SolvodexUISimpleButton>();
			return _next;
		}
	}
	
	protected virtual void OnEnable()
	{
		NextBtn.OnClick = OnNext;
		PrevBtn.OnClick = OnPrev;
	}
	
	private void OnNext()
	{
		Debug.Log("OnNext.");

		if (OnPage != null)
		{
			OnPage(1);
		}
	}
	
	private void OnPrev()
	{
		Debug.Log("OnPrev.");

		if (OnPage != null)
		{
			OnPage(-1);
		}
	}
	
	/// <summary>
	/// Switches only the button components' enabled flags, not their GameObjects.
	/// </summary>
	public void OnVisible(bool visible)
	{
		PrevBtn.enabled = visible;
		NextBtn.enabled = visible;
	}   
}
