/*
 * Builds a button slate from an icon sprite layer and a text layer, and reports a pointer click by
 * passing itself to OnClick. Changing the color or the text marks the slate content dirty so it is
 * redrawn.
 */
using solvodex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class PageNavigatorBtn : SolvodexUISlate, IPointerClickHandler
{
	public delegate void OnClickDelegate(PageNavigatorBtn value);
	public OnClickDelegate OnClick;

	[SerializeField]
	private SpriteLayer _BtnIcon = new SpriteLayer(null, new Rect(0, 0, 1, 1), Color.white);
	[SerializeField]
	private TextLayer _BtnText = new TextLayer();

	public Color BtnColor
	{
		get { return _BtnIcon.color; }
		set
		{
			_BtnIcon.color = value;
			MarkContentDirty();
		}
	}

	public string BtnText
	{
		get { return _BtnText.Text; }
		set
		{
			_BtnText.Text = value;
			MarkContentDirty();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClick == null)
			return;

		OnClick(this);
	}

	/// <summary>
	/// Clears all layers and adds the icon before the text, then marks the content dirty. Start
	/// runs this after the base Start.
	/// </summary>
	void Compose()
	{
		RemoveAllLayers();

		AddLayer(_BtnIcon);
		AddLayer(_BtnText);
		MarkContentDirty();
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		Compose();
	}

	// Update is called once per frame
	void Update()
	{

	}
}
