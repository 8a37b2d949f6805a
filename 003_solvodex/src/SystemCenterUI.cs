/*
 * A slate with five layers: a center image, time, battery and percentage text, and a charge image.
 * SystemCenter writes the public layers directly and then calls MarkContentDirty itself, while the
 * three properties mark the slate dirty on their own. Start adds the layers in the order listed
 * there.
 */
using UnityEngine;
using solvodex;

public class SystemCenterUI : SolvodexUISlate
{	

	[SerializeField]
	private TextureLayer _CenterImage = new TextureLayer(null, new Rect(0f,0f,1f,1f), Color.white);
	[SerializeField]
	public TextureLayer _ChargeImage = new TextureLayer(null, new Rect(0f,0f,1f,1f), Color.white);
	[SerializeField]
	public TextLayer _TimeText = new TextLayer();
	[SerializeField]
	public TextLayer _BatteryText = new TextLayer();
	[SerializeField]
	public TextLayer _Percentage = new TextLayer();

	public Texture CenterImage
	{
		get
		{
			return _CenterImage.texture;
		}			
		
		set
		{
			_CenterImage.texture = value;
			MarkContentDirty(true);
		}
	}
	public string TimeText
	{
		get
		{
			return _TimeText.Text;
		}
		
		set
		{
			_TimeText.Text = value;
			MarkContentDirty(true);
		}
	}
	public string BatteryText
	{
		get
		{
			return _BatteryText.Text;
		}
		
		set
		{
			_BatteryText.Text = value;
			MarkContentDirty(true);
		}
	}

	protected override void Start()
	{
		AddLayer(_CenterImage);
		AddLayer(_TimeText);
		AddLayer(_BatteryText);
		AddLayer(_Percentage);
		AddLayer(_ChargeImage);
		MarkContentDirty(true);
	}
}
