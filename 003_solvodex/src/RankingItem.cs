/*
 * Shows one ranking entry as a scroller cell: background, picture, usage icon, name, rank badge
 * and play count. Assigning ItemData composes the layers, loads the local textures and then fills
 * them from the data, while null hides the cell. Whether type is 0 or not decides the layout
 * rectangles, the usage icon and which layer receives the downloaded picture. RefreshCellView
 * changes the alpha of Graphic components for the transparency tags and dims index 2 on a NORMAL
 * refresh. A click forwards the row data to its OnClickHandle.
 */
using solvodex;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;

public class RankingItem : EnhancedScrollerCellView, IPointerClickHandler
{
	public Texture2D DefaultIcon;
	Texture2D[] _localIcons;
	Texture2D[] _rankIcon;

	/// <summary>
	/// Starting with an empty instance lets a click before assignment find a null handler instead
	/// of null data.
	/// </summary>
	private RankItemData _itemData = new RankItemData();
	
	[SerializeField]
	private SolvodexUISlate.TextureLayer _bg = new SolvodexUISlate.TextureLayer(null, new Rect(0, 0, 0.65f, 1.05f), Color.white);
	
	[SerializeField]
	private SolvodexUISlate.TextureLayer _icon = new SolvodexUISlate.TextureLayer(null, new Rect(0.01f, 0.05f, 0.35f, 0.9f), Color.white);
	[SerializeField]
	private SolvodexUISlate.MultiplyTextureLayer _appicon = new SolvodexUISlate.MultiplyTextureLayer(null, null, new Rect(0.07f, 0.13f, 0.22f, 0.74f), Color.white);

	[SerializeField]
	private SolvodexUISlate.TextureLayer	_usage = new SolvodexUISlate.TextureLayer(null,new Rect(0.4f, 0.35f, 0.05f, 0.1f), Color.white);

	[SerializeField]
	private SolvodexUISlate.TextLayer _labelText = new SolvodexUISlate.TextLayer();

	[SerializeField]
	private SolvodexUISlate.TextureLayer _ranking = new SolvodexUISlate.TextureLayer(null, new Rect(0, 0.3f, 0.25f, 0.4f), Color.white);

	[SerializeField]
	private SolvodexUISlate.TextLayer _playtimes = new SolvodexUISlate.TextLayer();

	private LayoutElement _layout;
	public LayoutElement Layout 
	{
		get
		{
			if (_layout != null)
			{
				return _layout;
			}
			
			_layout = this.GetComponent<LayoutElement>();
			return _layout;
		}
	}

	public RankItemData ItemData
	{
		get{return _itemData;}
		set{
			if (value != null)
			{
				Compose();
				// The local textures are loaded again on every assignment.
				LoadTexture();
				LoadItemData(value);
			}
			else
			{
				// Null hides the cell but keeps the previous _itemData.
				this.gameObject.SetActive(false);
			}
		}
	}

	public void Compose ()
	{
		RemoveAllLayers();

		AddLayer(_bg);
		AddLayer(_icon);
		AddLayer (_appicon);
		AddLayer(_usage);
		AddLayer(_labelText);
		AddLayer (_ranking);
		AddLayer(_playtimes);

		MarkContentDirty(true);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		// DontClearCache sets a flag that the next disable clears, so it covers a single disable.
		if (_dontClearCache)
		{
			_dontClearCache = false;
			return;
		}

	}
	
	private bool _dontClearCache;
	public override void DontClearCache()
	{
		_dontClearCache = true;
	}


	void SetComponentPos()
	{
		// Type 0 uses a wide icon and starts the text at 0.5; other types use a narrow icon and
		// start the text at 0.3 with width 0.6.
		if (_itemData.type == 0) {
			Rect uvrectIcon = new Rect (0.05f, 0.12f, 0.42f, 0.76f);
			Rect uvrectUsage = new Rect (0.5f, 0.19f, 0.055f, 0.16f);
			Rect uvrectLabel = new Rect (0.5f, 0.42f, 0.4f, 0.5f);
			Rect uvrectPlayRank  = new Rect(0.6f, 0.17f, 0.2f, 0.2f);

			_icon.UVRect = uvrectIcon;
			_usage.UVRect = uvrectUsage;
			_labelText.UVRect = uvrectLabel;
			_playtimes.UVRect = uvrectPlayRank;

		} else {
			Rect uvrectIcon = new Rect (0.058f, 0.12f, 0.232f, 0.76f);
			Rect uvrectUsage = new Rect (0.3f, 0.19f, 0.055f, 0.16f);
			Rect uvrectLabel = new Rect (0.3f, 0.42f, 0.6f, 0.5f);
			Rect uvrectPlayRank  = new Rect(0.35f, 0.17f, 0.2f, 0.2f);
			
			_icon.UVRect = uvrectIcon;
			_usage.UVRect = uvrectUsage;
			_labelText.UVRect = uvrectLabel;
			_playtimes.UVRect = uvrectPlayRank;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (ItemData.OnClickHandle != null)
		{
			ItemData.OnClickHandle(ItemData);
		}
	}

	private void LoadItemData(RankItemData data)
	{
		_itemData = data;

		_icon.texture = DefaultIcon;
		// The default icon shows until the download finishes; the layer that receives it depends
		// on type at callback time.
		ResourceManager.Instance.LoadTexture(_itemData.imgUrl, SetIconImage, 3);


		if (_itemData.type == 0) {
			_usage.texture = _localIcons [0];
		} else {
			_usage.texture = _localIcons [1];
		}

		_labelText.Text = ItemData.name;
		_playtimes.Text = ItemData.playedCount.ToString();
		// index must be in 0–9, because _rankIcon holds superscript1 to superscript10; index 0
		// shows superscript1.
		_ranking.texture = _rankIcon [ItemData.index];
		SetComponentPos ();

		MarkContentDirty(true);

	}

	private void LoadTexture()
	{	
		_localIcons = new Texture2D[2];
		_localIcons [0] = Resources.Load ("windows/ranking/play_icon") as Texture2D;
		_localIcons [1] = Resources.Load ("windows/ranking/download_icon") as Texture2D;

		_rankIcon = new Texture2D[10];

		// Builds the resource names "superscript1" through "superscript10".
		for (int i = 0; i < 10; ++i) {
			string temp = "windows/ranking/superscript" + (i + 1).ToString ();
			_rankIcon [i] = Resources.Load (temp) as Texture2D;
		}
	}

	private void SetIconImage(Texture tex)
	{
		// Type 0 shows the plain texture layer; other types show the picture through the multiply
		// layer.
		if (_itemData.type == 0) {
			_icon.Enabled =  true;
			_appicon.Enabled = false;
			_icon.texture = tex;
		} else {
			_icon.Enabled = false;
			_appicon.Enabled =  true;
			_appicon.matexture = tex;
		}

		MarkContentDirty(true);

	}
	
	public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
	{
		base.RefreshCellView(tag);
		
		if (tag == EnhancedUI.EnhancedScroller.EnhancedScrollerCellView.RefreshTag.TRANSPARENCE)
		{
			// GetComponents reads only the cell's own GameObject, not its children.
			foreach (var i in this.transform.GetComponents<Graphic>())
			{
				var c = i.color;
				c.a = 0.6f;
				i.color = c;
			}
		}
		else if (tag == EnhancedUI.EnhancedScroller.EnhancedScrollerCellView.RefreshTag.OPACITY)
		{
			foreach (var i in this.transform.GetComponents<Graphic>())
			{
				var c = i.color;
				c.a = 1f;
				i.color = c;
			}
		}
		else if (tag ==  EnhancedUI.EnhancedScroller.EnhancedScrollerCellView.RefreshTag.NORMAL)
		{
			// Only index 2 is dimmed; other rows keep whatever alpha they already have.
			if (ItemData.index == 2)
			{
				foreach (var i in this.transform.GetComponents<Graphic>())
				{
					var c = i.color;
					c.a = 0.6f;
					i.color = c;
				}
			}
		}
	}
}
