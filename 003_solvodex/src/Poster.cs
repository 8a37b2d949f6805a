/*
 * Displays a poster built from stacked layers (a background texture, a label strip with text, and
 * a corner badge) and fills them from a PosterData record. SetPosterData resets the view, starts
 * the background and optional foreground downloads through ResourceManager, and truncates the
 * label text to the label width. The two download callbacks share _bgLoaded and _pendingFG, so the
 * foreground slate is built only once the background is in place, whichever download finishes
 * first. Pointer enter and exit show and hide the label, and a click passes the current PosterData
 * to OnClick and logs a statistics tag. OnDisable frees downloaded textures when the poster sits
 * in certain list parents.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Poster是通用的海报控件，可以支持显示各类海报，并可设定背景图，背景图片，并可设定Tag or Label
/// </summary>
[DisallowMultipleComponent, ExecuteInEditMode]
public class Poster : solvodex.SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	/// <summary>
	/// Placeholder shown while the background downloads. This class never destroys it, which is why
	/// every Destroy of BGImage first checks that the texture is not this one.
	/// </summary>
	public Texture LoadingTexture;
	
	/// <summary>
	/// Background layer covering the whole poster rect; BGImage reads and writes its texture.
	/// </summary>
	[SerializeField] private TextureLayer _Background = new TextureLayer (null, new Rect (0f, 0f, 1f, 1f), Color.white);
	/// <summary>
	/// Label strip spanning the full width and a quarter of the height. It is hidden except on
	/// pointer enter or when the foreground fails to load.
	/// </summary>
	[SerializeField] private TextureLayer _LabelBackground = new TextureLayer (null, new Rect (0f, 0f, 1f, 0.25f), Color.white);
	[SerializeField] private TextLayer _Label = new TextLayer ();
	/// <summary>
	/// Corner badge in a small region starting at 0.7 of the height. Only PosterData.ShowCorner
	/// turns it on, and every OnEnable turns it off again.
	/// </summary>
	[SerializeField] private TextureLayer _corner = new TextureLayer (null, new Rect (0f, 0.7f, 0.15f, 0.25f), Color.white);

	/// <summary>
	/// Child slate holding the foreground image and its own copy of the label; CreateFGSlate
	/// creates it and PrepareLoading destroys it.
	/// </summary>
	private solvodex.SolvodexUISlate _Foreground;
	/// <summary>
	/// DontClearCache sets this to skip one texture cleanup in OnDisable. Both OnDisable and
	/// OnEnable reset it, so it covers a single disable only.
	/// </summary>
	private bool _dontClearCache = false;
	/// <summary>
	/// True once the current background request has delivered a texture. LoadBGAndFG resets it, so
	/// a foreground from a new request waits for its own background.
	/// </summary>
	private bool _bgLoaded = false;
	/// <summary>
	/// Foreground texture that arrived before the background; the background callback turns it into
	/// the foreground slate.
	/// </summary>
	private Texture2D _pendingFG;

	/// <summary>
	/// Starts with the loading placeholder as the background. SkipLoadingTexture defaults to false,
	/// so PrepareLoading also shows the placeholder.
	/// </summary>
	public Poster ()
	{
		SkipLoadingTexture = false;
		
		BGImage = LoadingTexture;
	}

	/// <summary>
	/// When true, PrepareLoading leaves the current background in place instead of switching to
	/// LoadingTexture.
	/// </summary>
	public bool SkipLoadingTexture { get; set; }

	public Texture BGImage {
		get { return _Background.texture; }
		// Only a different texture marks the content dirty; assigning the same one again does
		// nothing. The old texture is not destroyed here, so callers free it before replacing it.
		set
		{
			if (value != _Background.texture)
			{
				_Background.texture = value;

				MarkContentDirty (true);
			}
		}
	}

	public Texture LabelBackground {
		get { return _LabelBackground.texture; }
		// Unlike BGImage, this always marks the content dirty, even if the texture is unchanged.
		set
		{
			_LabelBackground.texture = value;

			MarkContentDirty (true);
		}
	}

	public string LabelText {
		get { return _Label.Text; }
		set
		{
			_Label.Text = value;
			
			MarkContentDirty (true);
		}
	}

	/// <summary>
	/// Changing the size neither marks the content dirty nor re-runs truncateText.
	/// </summary>
	public int TextFontSize {
		get { return _Label.FontSize; }
		set { _Label.FontSize = value; }
	}

	/// <summary>
	/// Clears the slate's layers and adds the four owned layers in a fixed order: background, label
	/// background, label, corner. Start calls it once; after that the property setters only change
	/// the layer objects already added.
	/// </summary>
	private void Compose ()
	{
		RemoveAllLayers ();
		AddLayer (_Background);
		AddLayer (_LabelBackground);
		AddLayer (_Label);
		AddLayer (_corner);

		MarkContentDirty (true);
	}
	
	/// <summary>
	/// Toggles the background and label layers together. The corner is handled separately by
	/// SetPosterData and OnEnable.
	/// </summary>
	private void OnShow (bool show)
	{
		_Background.Enabled = show;
		_LabelBackground.Enabled = show;
		_Label.Enabled = show;
	}

	protected override void Start ()
	{
		base.Start ();
		
		// Layers are attached here, after the base slate has started.
		Compose ();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		// The corner stays hidden after a re-enable until SetPosterData turns it on again.
		_corner.Enabled = false;
		
		_dontClearCache = false;
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable();
		// Cleanup applies only to posters whose parent is one of these two containers. Posters
		// elsewhere keep their textures and requests when disabled.
		if(transform.parent.name == "RecommandList" || transform.parent.name == "Content")
		{
		// A DontClearCache call skips this one cleanup, and the else branch consumes the flag.
		if(!_dontClearCache)
		{
			if(_bgImageReq != null)
			{
				_bgImageReq.Cancel ();
			}
			if(_fgImageReq != null)
			{
				_fgImageReq.Cancel ();
			}
			// Downloaded textures belong to this poster, so they are destroyed before switching
			// back to the placeholder; the placeholder itself is kept.
			if(BGImage != null && BGImage != LoadingTexture)
			{
				Destroy (BGImage);
			}
			BGImage = LoadingTexture;
		}
		else
		{
			_dontClearCache = false;
		}
		}
	}

	/// <summary>
	/// Protects the downloaded textures through the next OnDisable only.
	/// </summary>
	public void DontClearCache()
	{
		_dontClearCache = true;
	}

	/// <summary>
	/// Builds a child slate as wide as the poster, with a height following the
	/// foreground-to-background height ratio. It draws the foreground texture with a copy of the
	/// label strip and text on top, and needs BGImage loaded because the ratio uses its height.
	/// Example: a 512 px background and a 256 px foreground give ratio 0.5. A 300 px poster then
	/// gets a 150 px slate shifted down by 75, which with a centered pivot puts its bottom edge on
	/// the poster's bottom edge.
	/// </summary>
	private solvodex.SolvodexUISlate CreateFGSlate (Texture tex)
	{
		GameObject go = new GameObject();
		go.name = "foreground";
		RectTransform rt = go.AddComponent<RectTransform>();
		rt.pivot = this.rectTransform.pivot;
		rt.sizeDelta = this.rectTransform.sizeDelta;
		float ratio = (float)tex.height / (float)this.BGImage.height;
		float h = this.rectTransform.rect.height;
		float fh = ratio * h;
		Vector2 pos = Vector2.zero;
		pos.y += fh / 2 - h / 2;
		rt.anchoredPosition = pos;
		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, fh);

		go.AddComponent<CanvasRenderer> ();
		solvodex.SolvodexUISlate p = go.AddComponent<solvodex.SolvodexUISlate> ();
		// The child takes no raycasts, so it does not block pointer hits on the poster.
		p.raycastTarget = false;
		TextureLayer layer1 = new TextureLayer (tex, new Rect (0f, 0f, 1f, 1f), Color.white);
		p.AddLayer (layer1);
		// The strip copy has no texture but keeps the same rect and color. The text layer copies
		// every font setting plus the current, already truncated, text.
		TextureLayer layer2 = new TextureLayer (null, _LabelBackground.UVRect, _LabelBackground.color);
		p.AddLayer (layer2);
		TextLayer layer3 = new TextLayer ();
		layer3.Font = _Label.Font;
		layer3.FontAlignment = _Label.FontAlignment;
		layer3.FontColor = _Label.FontColor;
		layer3.FontHorizontalOverflow = _Label.FontHorizontalOverflow;
		layer3.FontSize = _Label.FontSize;
		layer3.FontStyle = _Label.FontStyle;
		layer3.FontVerticalOverflow = _Label.FontVerticalOverflow;
		layer3.RichText = _Label.RichText;
		layer3.Text = _Label.Text;
		layer3.UVRect = _Label.UVRect;
		p.AddLayer (layer3);

		// Label heights are fractions of the slate, so dividing by the ratio keeps their pixel
		// height: 0.25 / 0.5 = 0.5 of a 150 px slate is still 75 px, as on the 300 px poster.
		layer2.UVRect.height /= ratio;
		layer3.UVRect.height /= ratio;

		// Passing false keeps the local size and position set above, relative to the poster.
		go.transform.SetParent (this.transform, false);		
		return p;		
	}

	/// <summary>
	/// Raised after the background arrives, with the poster, the texture and the request's raw
	/// data.
	/// </summary>
	public delegate void OnTextureLoadedDelegate (Poster _thisPoster, Texture2D tex, byte[] data);

	/// <summary>
	/// Starts the background download and, if fgurl is non-empty, the foreground download,
	/// cancelling any request still running for either. The callbacks may finish in either order.
	/// The foreground slate needs the background's height, so a foreground that arrives first is
	/// parked in _pendingFG and built later by the background callback.
	/// </summary>
	public void LoadBGAndFG (string url, string fgurl = "")
	{
		_bgLoaded = false;
		_pendingFG = null;
		if (_bgImageReq != null)
		{
		   _bgImageReq.Cancel ();
		}
		_bgImageReq = ResourceManager.Instance.LoadTexture(url, delegate(Texture2D tex) {
			// A failed background keeps the current texture and leaves _bgLoaded false, so a
			// parked foreground stays unbuilt.
			if(tex == null)
			{
				Debug.Log ("Failed to load poster BG " + url);
				return;
			}
			if(BGImage != null && BGImage != LoadingTexture)
			{
				Destroy (BGImage);
			}
			BGImage = tex;
			_bgLoaded = true;
			// The null check prevents a second foreground slate when one already exists.
			if (_pendingFG != null && _Foreground == null)
			{
				_Foreground = CreateFGSlate (_pendingFG);
				_pendingFG = null;
			}
			if (OnTextureLoaded != null)
			{
				OnTextureLoaded (this, tex, _bgImageReq.Data);
			}
			///有海报大图加载完成了来更新Label，与FG那边没关系。
			MarkContentDirty(true);
			return;
		}, 3);
		
		if (_fgImageReq != null)
		{
		   _fgImageReq.Cancel ();
		}
		// With no foreground URL, the previous foreground request is still cancelled above, but no
		// new one starts.
		if (string.IsNullOrEmpty (fgurl)) 
			return;

		_fgImageReq = ResourceManager.Instance.LoadTexture (fgurl, delegate(Texture2D tex) {
			// A missing foreground brings the label strip back so the poster still shows its text.
			if (tex == null) {
				_LabelBackground.Enabled = true;
				_Label.Enabled = true;
				MarkContentDirty (true);	
				return;
			} 

			// The foreground slate carries its own label copy, so the poster's own label layers
			// are hidden.
			_LabelBackground.Enabled = false;
			_Label.Enabled = false;

			if (_Foreground == null) {
				if (_bgLoaded)
					_Foreground = CreateFGSlate (tex);
				else
					_pendingFG = tex;
			}

			MarkContentDirty (true);
			return;
		}, 3);
	}

	public delegate void OnClickDelegate (PosterData data);
	public delegate void OnEnterDelegate ();
	public delegate void OnExitDelegate ();
	
	public OnTextureLoadedDelegate OnTextureLoaded;
	/// <summary>
	/// SetPosterData replaces this with the data's own handler, so a handler assigned directly is
	/// overwritten by the next SetPosterData.
	/// </summary>
	public OnClickDelegate OnClick;
	public OnExitDelegate OnExit;
	public OnEnterDelegate OnEnter;
	
	/// <summary>
	/// Current download requests, kept so they can be cancelled on reload, on null data and on
	/// disable.
	/// </summary>
	private ResourceManager.TextureRequest _bgImageReq;
	private ResourceManager.TextureRequest _fgImageReq;
	public void OnPointerEnter (PointerEventData eventData)
	{
        // Two fixed slots, identified by object name and parent name, never show the label on
        // hover, and for them OnEnter fires even without poster data. Every other poster without
        // data returns here and skips OnEnter.
        if (!(name == "Poster#1" && transform.parent.name == "HomeInfoWindow") && !(name == "Poster#3" && transform.parent.name == "RecommandList"))
        {
            if (_posterData == null)
                return;
            _LabelBackground.Enabled = true;
            _Label.Enabled = true;
        }

		
		if (OnEnter != null) 
			OnEnter ();

		MarkContentDirty (true);
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		// Hides the label whichever branch OnPointerEnter took.
		_LabelBackground.Enabled = false;
		_Label.Enabled = false;

		if (OnExit != null) 
			OnExit ();

		MarkContentDirty (true);
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		ClickFunction ();
	}

	/// <summary>
	/// Public, so the same click can be triggered outside the event system. OnClick receives the
	/// data even when it is null, but statistics are logged only when data is present.
	/// </summary>
	public void ClickFunction ()
	{
		if (OnClick == null)
			return;


        OnClick(_posterData);
        if (_posterData != null)
            UmengAndBaiduStatistics ();
    }
    
   
	
	/// <summary>
	/// Resets the visuals before a new load. It frees a downloaded background unless
	/// SkipLoadingTexture is set, clears and hides the label, and destroys the foreground slate.
	/// </summary>
	private void PrepareLoading()
	{
		/// 只有不是无图海报的情况才显示loading
		if (!SkipLoadingTexture)
		{
			if(BGImage != null && BGImage != LoadingTexture)
			{
				Destroy (BGImage);
			}
			BGImage = LoadingTexture;
		}
		LabelText = string.Empty;
		_Label.Enabled = false;
		_LabelBackground.Enabled = false;
		// The field keeps its reference after Destroy; Unity's overloaded null comparison treats
		// the object as null once destruction has taken effect.
		if (_Foreground)
		{
			Destroy (_Foreground.gameObject);
		}
	}

	private PosterData _posterData;
	public PosterData PosterData
	{
		get { return _posterData; }
		set { SetPosterData (value); }
	}

    /// <summary>
    /// Null data hides the poster and cancels downloads without freeing textures. Otherwise the
    /// steps run in order: set the corner, show the layers, reset through PrepareLoading (which
    /// hides the label again), start the downloads, set and truncate the label, then take OnClick
    /// from the data.
    /// </summary>
    public void SetPosterData(PosterData data)
    {
        _posterData = data;
        if (_posterData == null)
        {
            OnShow(false);
            if (_bgImageReq != null)
            {
                _bgImageReq.Cancel();
            }
            if (_fgImageReq != null)
            {
                _fgImageReq.Cancel();
            }
            MarkContentDirty(true);
            return;
        }

        if (_posterData.ShowCorner)
        {
            _corner.Enabled = true;
        }
        else
        {
            _corner.Enabled = false;
        }

        OnShow(true);
        PrepareLoading();
        LoadBGAndFG(_posterData.ImageUrl, data.ImageUrl_FG);
        LabelText = _posterData.ImageText;
        // Truncation must follow the text assignment, since it measures and rewrites LabelText.
        truncateText();
        OnClick = _posterData.OnClick;

        MarkContentDirty(true);
    }

	/// <summary>
	/// Cuts LabelText to the label width, measured as the rect width times the label's width
	/// fraction, and appends "..." when the text does not fit. Character advances are summed until
	/// the total reaches the width, and idx counts the characters before that point; the kept part
	/// is idx - 1 characters. Example: with width 200 and each advance 30, six characters give 180
	/// and the seventh reaches 210 and stops with idx = 6, so a longer text becomes its first 5
	/// characters plus "...".
	/// </summary>
	private void truncateText() {
		Font font = _Label.Font;
		int size = _Label.FontSize;
		// Characters must be in the font texture before GetCharacterInfo can return their
		// advances.
		font.RequestCharactersInTexture (LabelText, size);
		CharacterInfo info;
		float w = 0;
		int idx = 0;
		float len = _Label.UVRect.width;
		// Without a rectTransform, len stays the bare width fraction.
		if (rectTransform != null) {
			len = rectTransform.sizeDelta.x * _Label.UVRect.width;
		}
		if(string.IsNullOrEmpty (LabelText))
		return;
		for (int i = 0; i < LabelText.Length; i++) {
			font.GetCharacterInfo (LabelText [i], out info, size);
			w += info.advance;
			if (w >= len) {
					break;
			}
			idx++;
		}
		// Text that fit completely, where idx equals its length, is left unchanged.
		if(LabelText.Length > idx)
		LabelText = LabelText.Substring (0, Math.Max (0, idx - 1)) + "...";
	}
    /// <summary>
    /// Picks a statistics tag from this object's name and its parent's name. In list parents it
    /// also uses the window type, taken from a RecommendList above it or from
    /// VidAppListScroll._instance. It then logs the tag with the label text, and unmatched
    /// combinations log an empty tag.
    /// </summary>
    private void UmengAndBaiduStatistics()
    {
       
        string statisticsNameStr = string.Empty;
        switch (this.name)
        {
            case "Poster#1":
                if (this.transform.parent.name == "HomeInfoWindow")
                    statisticsNameStr = "recommend_rt";
                else if (this.transform.parent.name == "RecommandList")
                {
                    // GetComponentInParent searches this object and its ancestors for the
                    // RecommendList.
                    if (this.transform.GetComponentInParent<RecommendList>().WinType == WindowType.WINDOW_TYPE_3DVIDEO)
                        statisticsNameStr = "3d_recommed_lt";
                    else if (this.transform.GetComponentInParent<RecommendList>().WinType == WindowType.WINDOW_TYPE_360VIDEO)
                        statisticsNameStr = "360_recommend_lt";
                    else if (this.transform.GetComponentInParent<RecommendList>().WinType == WindowType.WINDOW_TYPE_APP)
                        statisticsNameStr = "app_recommed_lt";
                }
                else if (this.transform.parent.name == "VerticalPostsX4")
                {
                    // Here the window type comes from the static list instance, not from the
                    // hierarchy.
                    if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_3DVIDEO)
                        statisticsNameStr = "3d_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_360VIDEO)
                        statisticsNameStr = "360_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_APP)
                        statisticsNameStr = "app_list";
                }
                break;
            case "Poster#2":
                if (this.transform.parent.name == "HomeInfoWindow")
                    statisticsNameStr = "recommend_lt";
                else if (this.transform.parent.name == "RecommandList")
                {
                    if (this.transform.GetComponentInParent<RecommendList>().WinType == WindowType.WINDOW_TYPE_3DVIDEO)
                        statisticsNameStr = "3d_recommed_md";
                    else if (this.transform.GetComponentInParent<RecommendList>().WinType == WindowType.WINDOW_TYPE_360VIDEO)
                        statisticsNameStr = "360_recommend_md";
                    else if (this.transform.GetComponentInParent<RecommendList>().WinType == WindowType.WINDOW_TYPE_APP)
                        statisticsNameStr = "app_recommed_md";
                }
                else if (this.transform.parent.name == "VerticalPostsX4")
                {
                    if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_3DVIDEO)
                        statisticsNameStr = "3d_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_360VIDEO)
                        statisticsNameStr = "360_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_APP)
                        statisticsNameStr = "app_list";
                }
                break;
            case "Poster#3":
                if (this.transform.parent.name == "HomeInfoWindow")
                    statisticsNameStr = "recommend_lb";
                else if (this.transform.parent.name == "VerticalPostsX4")
                {
                    if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_3DVIDEO)
                        statisticsNameStr = "3d_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_360VIDEO)
                        statisticsNameStr = "360_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_APP)
                        statisticsNameStr = "app_list";
                }
                break;
            case "Poster#4":
                if (this.transform.parent.name == "HomeInfoWindow")
                    statisticsNameStr = "recommend_mb";
                else if (this.transform.parent.name == "VerticalPostsX4")
                {
                    if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_3DVIDEO)
                        statisticsNameStr = "3d_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_360VIDEO)
                        statisticsNameStr = "360_list";
                    else if (VidAppListScroll._instance.WinType == WindowType.WINDOW_TYPE_APP)
                        statisticsNameStr = "app_list";
                }
                break;
            case "Poster#5":
                if (this.transform.parent.name == "HomeInfoWindow")
                    statisticsNameStr = "recommend_rb";
                break;
            default:
                break;
        }
        Debug.Log("UmengAndBaiduStatistics name:" + statisticsNameStr + "label: " + _posterData.ImageText);
    }
}
