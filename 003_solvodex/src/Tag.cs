/*
 * Shows a category tab as a scroller cell with a background and a text label; the default and
 * pressed textures are loaded in Awake. Hovering shows the pressed texture, and leaving restores
 * the default unless the tab is selected. RefreshCellView(int) selects the tab whose _dataIndex
 * equals the argument and deselects all others. RefreshCellView(RefreshTag) changes alpha and dims
 * index 5 on a NORMAL refresh. A click reports _dataIndex to onclick.
 */
using EnhancedUI.EnhancedScroller;
using solvodex;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Tag : EnhancedScrollerCellView, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public delegate void OnClick(int dataindex);

	public OnClick onclick;

	private bool _selected = false;
	private int _dataIndex;


	Texture2D[]	_icon;
	
	[SerializeField]
	private SolvodexUISlate.TextLayer _tag= new SolvodexUISlate.TextLayer();

	[SerializeField]
	private SolvodexUISlate.TextureLayer _bg = new SolvodexUISlate.TextureLayer(null, new Rect (0, 0, 1, 1), Color.gray);

	public string TagText
	{
		get{return _tag.Text;}
		set{_tag.Text = value; MarkContentDirty(true);}
	}



	public int DataIndex
	{
		get { return _dataIndex; }
		set { _dataIndex = value; }
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Layers are added again on every enable, and clearing first avoids duplicates.
		RemoveAllLayers();

		AddLayer(_bg);
		AddLayer(_tag);

		MarkContentDirty(true);
	}

	protected override void Awake ()
	{
		base.Awake ();
		LoadLocalIcon ();
	}
	
	public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
	{
		base.RefreshCellView(tag);

		if (tag == RefreshTag.TRANSPARENCE)
		{
			foreach (var i in this.transform.GetComponents<Graphic>())
			{
				var c = i.color;
				c.a = 0.8f;
				i.color = c;
			}
		}
		else if (tag == RefreshTag.OPACITY)
		{
			foreach (var i in this.transform.GetComponents<Graphic>())
			{
				var c = i.color;
				c.a = 1f;
				i.color = c;
			}
		}
		else if (tag ==  RefreshTag.NORMAL)
		{
			// Only index 5 is dimmed; other tabs keep their current alpha.
			if (_dataIndex == 5)
			{
				foreach (var i in this.transform.GetComponents<Graphic>())
				{
					var c = i.color;
					c.a = 0.8f;
					i.color = c;
				}
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		_bg.texture = _icon [1];
		MarkContentDirty (true);
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		// A selected tab keeps its pressed texture after the pointer leaves.
		if (_selected)
		{
			return;
		}
		_bg.texture = _icon [0];
		MarkContentDirty (true);
	}

	public void OnSelected(bool select)
	{
		_selected =  select;
		if(select)
		{
			_bg.texture = _icon [1];
		}
		else
		{
			_bg.texture = _icon [0];
		}
		MarkContentDirty (true);
	}

	void LoadLocalIcon()
	{
		_icon = new Texture2D[2];
		_icon[0] = Resources.Load ("windows/secondpage/classification_btn_default") as Texture2D;
		_icon[1] = Resources.Load ("windows/secondpage/classification_btn_pressed") as Texture2D;
	}

	public void OnPointerClick(PointerEventData data)
	{
		if (onclick != null)
		{
			onclick (_dataIndex);
		}
	}

	public override void RefreshCellView (int tag = 0)
	{
		base.RefreshCellView (tag);
		// For example, RefreshCellView(3) selects the tab with _dataIndex 3 and deselects every
		// other tab.
		if (tag != _dataIndex) {
			OnSelected(false);
		} else {
			OnSelected(true);
		}
	}

}
