/*
 * Carries cover data and draws it as a clickable UI slate. Cover composes one background texture
 * layer, and a foreground image becomes a separate child slate. LoadImage requests both textures;
 * the foreground is sized from the background texture, so it waits until the background arrives.
 * Clicking passes the cover data to the callback and shows a tip when the internet is unreachable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WindowData
{
	public WindowGroup WinGroup;
	public WindowType WinType;
}

public class CoverData : WindowData
{
	public string url;
	public string images;
	public string effect_image;
	public Cover.OnClickDelegate onclick;
}


public class Cover : solvodex.SolvodexUISlate, IPointerClickHandler
{

	public delegate void OnClickDelegate(CoverData data);

	public delegate void OnTextureLoadedDelegate(Cover _thisCover, Texture2D tex, byte[] data);

	public Texture2D LoadingTexture;

	private solvodex.SolvodexUISlate _Foreground;

	[SerializeField]
	private solvodex.SolvodexUISlate.TextureLayer _bg = new solvodex.SolvodexUISlate.TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);

	[SerializeField]
	private solvodex.SolvodexUISlate.OutlineLayer _Outline = new solvodex.SolvodexUISlate.OutlineLayer();

	private CoverData _posterData;

	public OnTextureLoadedDelegate OnTextureLoaded;

	public OnClickDelegate OnClick;

	public bool TextActiveOnHover = false;



	#region TEXTURE_REQUEST
	private ResourceManager.TextureRequest _bgTexReq = null;
    private ResourceManager.TextureRequest _fgTexReq = null;
	#endregion
	private bool _bgLoaded = false;
	private Texture2D _pendingFG;

	public Cover()
	{
		BGImage = LoadingTexture;
	}

	public CoverData CoverData
	{
		get{ return _posterData;}
		set{ SetCoverData(value); }

	}
	public Texture BGImage
	{
		get{return _bg.texture;}
		// Each setter marks the content dirty so the slate redraws with the change.
		set{ _bg.texture = value; MarkContentDirty (); }
	}
	public bool ShowOutline
	{
		set{_Outline.Enabled = value; MarkContentDirty ();}
		get{return _Outline.Enabled;}
	}
	protected override void Start()
	{
		base.Start();
		ShowOutline = false;
		Compose ();
	}

	void Update () {

	}
	protected override void OnEnable()
	{
		base.OnEnable();
	}
	void Compose()
	{
		// Only the background layer is added here; the outline field is never layered.
		RemoveAllLayers ();
		AddLayer(_bg);
		MarkContentDirty();
	}

	solvodex.SolvodexUISlate CreateFGSlate (Texture tex)
	{
		GameObject go = new GameObject ();
		go.name = "foreground";
		RectTransform rt = go.AddComponent<RectTransform> ();
		rt.pivot = rectTransform.pivot;
		rt.sizeDelta = rectTransform.sizeDelta;
		// This divides by the background texture's height, so BGImage must already hold the loaded
		// background.
		float ratio = (float)tex.height / (float)BGImage.height;
		float height = rectTransform.rect.height;
		float fgHeight = ratio * height;
		Vector2 pos = Vector2.zero;

		// For example, with rect height 300 and a foreground half as tall as the background,
		// fgHeight is 150 and the y offset is -75.
		pos.y += (fgHeight/2.0f) - (height/2.0f);
		rt.anchoredPosition = pos;
		rt.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, fgHeight);

		go.AddComponent<CanvasRenderer> ();
		solvodex.SolvodexUISlate content = go.AddComponent<solvodex.SolvodexUISlate> ();
		content.raycastTarget = false;
		solvodex.SolvodexUISlate.TextureLayer layer = new solvodex.SolvodexUISlate.TextureLayer (tex, new Rect (0, 0, 1, 1), Color.white);
		content.AddLayer (layer);

		// The false argument keeps the local size and position set above instead of preserving
		// world placement.
		go.transform.SetParent (this.transform,false);//add so it can be transform
		return content;
	}

	public void LoadImage (string url, string fgurl="")
	{
		// Resetting these flags stops a foreground from an earlier call being attached to the new
		// background.
		_bgLoaded = false;
		_pendingFG = null;

		if( _bgTexReq != null )
		{
			// Cancelling the previous request stops a stale texture from replacing the new one.
			_bgTexReq.Cancel ();
		}

        _bgTexReq = ResourceManager.Instance.LoadTexture(url, (tex) => {

			if (tex == null)
				return;

			BGImage = tex;
			_bgLoaded = true;
			// A foreground that finished first was kept in _pendingFG, and it is built now that
			// its height can be computed.
			if (_pendingFG != null && _Foreground == null)
			{
				_Foreground = this.CreateFGSlate (_pendingFG);
				_pendingFG = null;
			}

			if(OnTextureLoaded != null)
				OnTextureLoaded(this, tex, _bgTexReq.Data);


			MarkContentDirty ();

		}, 3);

		// With no foreground URL, any existing foreground is destroyed and its pending request
		// cancelled.
		if (string.IsNullOrEmpty (fgurl)) 
		{
			if( _fgTexReq != null )
				_fgTexReq.Cancel ();
			Destroy (_Foreground);
			_Foreground = null;
			return;
		}
		if( _fgTexReq != null )
		{
			_fgTexReq.Cancel ();
		}

        _fgTexReq = ResourceManager.Instance.LoadTexture(fgurl, (tex) => {
			// A foreground that already exists is kept, and a null texture is ignored.
			if (_Foreground == null && tex != null)
			{
				if (_bgLoaded)
					_Foreground = this.CreateFGSlate (tex);
				else
					_pendingFG = tex;
				MarkContentDirty ();
			}
		},3);

	}


	public void OnPointerClick (PointerEventData eventData)
	{
		OnClickHandle ();
	}
	public void SetCoverData(CoverData data)
	{
		_posterData = data;
		OnClick = data.onclick;
		// Only the background is loaded, because no foreground URL is passed.
		LoadImage (_posterData.images);
	}
	
	public void OnClickHandle()
	{
		if(OnClick == null)
			return;
		
		// The callback runs before the reachability check, so the tip is shown in addition to the
		// click handling, not instead of it.
		OnClick(_posterData);
		
		if( !ResourceManager.isInternetReachable())
		{
			solvodex.GUIMessageCenter.GetInstance().PostGUIMessage(new solvodex.MessagePopNotification(solvodex.MessageType.POP_NOTIFICATION_TIPS,LocalStrings.Instance().Get(51351),3));
		}
	}
	
	
}
