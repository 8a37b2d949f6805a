/*
 * A clickable cover slate that draws a background texture, an optional mark texture and a title,
 * and passes its GameObject name to OnClick when clicked. Each property setter changes its layer
 * and marks the slate dirty for redraw. Start records the name and calls Compose, which clears all
 * layers and re-adds the background, mark and title in that order.
 */
using UnityEngine;
using solvodex;
using UnityEngine.EventSystems;

public class StaticCover: SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler  {
	public delegate void OnClickDelegate( string cover );
	
	private bool _isMarkEnabled;
	
	[SerializeField]
	private TextureLayer _Background = new TextureLayer(null, new Rect(0f,0f,1f,1f), Color.white);
	[SerializeField]
	private TextLayer _CoverTitle = new TextLayer();
	[SerializeField]
	private TextureLayer _Mark = new TextureLayer( null, new Rect( 0.65f, 0.75f, 0.35f, 0.25f), Color.white );
	[SerializeField]
	private OutlineLayer _Outline = new OutlineLayer();
	
	public OnClickDelegate OnClick;

	/// <summary>
	/// Captured once in Start, so renaming the GameObject afterwards does not change what OnClick
	/// receives.
	/// </summary>
	private string coverName;
	
	public Texture BGImage
	{
		get{
			return _Background.texture;
		}
		
		set{
			_Background.texture = value;
			MarkContentDirty(true);
		}
	}
	
	public string CoverTitle
	{
		get
		{
			return _CoverTitle.Text;
		}
		
		set
		{
			_CoverTitle.Text = value;
			MarkContentDirty(true);
		}
	}	
	
	public Texture MarkImage
	{
		get{
			return _Mark.texture;
		}
		
		set{
			_Mark.texture = value;
			MarkContentDirty (true);
		}
	}
	
	public bool ShowOutline
	{
		get
		{
			return _Outline.Enabled;
		}
		
		set
		{
			_Outline.Enabled = value;
			MarkContentDirty(true);
		}
	}
	
	public bool isMarkEnabled
	{
		get
		{
			return _isMarkEnabled;
		}

		set
		{
			_isMarkEnabled = value;
			// Also enables or disables the mark layer itself, so the mark is drawn only while this
			// is true.
			_Mark.Enabled = _isMarkEnabled;
			MarkContentDirty(true);
		}
	}

	protected override void Start()
	{
		coverName = gameObject.name;
		Compose();
		MarkContentDirty(true);
	}
	
	void Update()
	{
	}
	
	public void Compose()
	{
		RemoveAllLayers ();
		AddLayer(_Background);
		AddLayer(_Mark);
		AddLayer(_CoverTitle);
		MarkContentDirty(true);
	}
	

	protected override void OnEnable() {
		base.OnEnable ();
	}

	
	public void OnPointerClick(PointerEventData eventData)
	{
		OnClickHandle();
	}
	
	public void OnPointerEnter(PointerEventData eventData)
	{

	}
	public void OnPointerExit(PointerEventData eventData)
	{

	}

	public void OnClickHandle()
	{
		// With no subscriber, a click is ignored.
		if (OnClick == null)
		{
			return;

		}
		
		OnClick(coverName);
	}

}
