/*
 * Menu entry on a slate that shows a background, an icon, a title and a count, with a separate
 * focused copy of the icon, title and count. OnEnable rebuilds the layers and shows the unfocused
 * copies, and hovering swaps to the focused ones. A click activates the window for the entry's
 * ManagerType through LocalWindowManager before calling OnClick. Assigning ItemData copies the
 * strings into both copies and loads the pair of icons for the type.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

public class ManagerData
{
	public string title;
	public string count;
	public ManagerType type;
}

class LocalManager : SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	private Texture2D[] _tex;
	public LoacalManagerOnClick OnClick;
	[SerializeField] private TextureLayer _bg = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
	[SerializeField] private TextureLayer _focus = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
	[SerializeField] private TextureLayer _icon = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
	[SerializeField] private TextLayer _title = new TextLayer();
	[SerializeField] private TextLayer _count = new TextLayer();

	[SerializeField] private TextureLayer _icon_fo = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
	[SerializeField] private TextLayer _title_fo = new TextLayer();
	[SerializeField] private TextLayer _count_fo = new TextLayer();

	private ManagerData _data = new ManagerData();

	#region life cycle
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		RemoveAllLayers();
		Compose();
		OnState(false);
		MarkContentDirty(true);
	}
	#endregion

    /// <summary>
    /// Get or Set
    /// </summary>
    public ManagerData ItemData {
		set { LoadData(value); }
		get { return _data; }
	}
    #region public interface


    public void Compose()
	{
		RemoveAllLayers ();
		AddLayer (_bg);
		AddLayer (_focus);
		AddLayer (_icon);
		AddLayer (_icon_fo);
		AddLayer (_title);
		AddLayer (_title_fo);
		AddLayer (_count);
		AddLayer (_count_fo);

		MarkContentDirty (true);
	}
    #endregion

    #region private method
    /// <summary>
    /// _data is stored before ImportLocalIcon, which picks the textures from _data.type.
    /// </summary>
    private void LoadData(ManagerData data)
	{
		_data = data;
		_title.Text = data.title;
		_count.Text = data.count;

		_title_fo.Text = data.title;
		_count_fo.Text = data.count;

		ImportLocalIcon ();
	}

	//默认的读取方式
	private void ImportLocalIcon()
	{
		// Only the order, file and app types have texture paths; the normal texture goes to _icon
		// and the "_sel" one to _icon_fo.
		_tex = new Texture2D[2];
		string addr = string.Empty, addrFo = string.Empty;
		if(ManagerType.WINDOW_ORDER == _data.type){
			addr = "windows/account/order";
			addrFo = "windows/account/order_sel";
		}
		else if(ManagerType.WINDOW_FILE == _data.type){
			addr = "windows/account/icon_file";
			addrFo = "windows/account/icon_file_sel";
		}
		else if(ManagerType.WINDOW_APP == _data.type){
			addr = "windows/account/app";
			addrFo = "windows/account/app_sel";
		}

		_tex[0] = (Texture2D)Resources.Load(addr);
		_icon.texture = _tex[0];

		_tex[1] = (Texture2D)Resources.Load(addrFo);
		_icon_fo.texture = _tex[1];

		MarkContentDirty (true);
	}

	/// <summary>
	/// Shows either the focused set, with the _focus highlight, or the normal set, never both; _bg
	/// is left to OnSelect.
	/// </summary>
	private void OnState(bool enable)
	{
		_focus.Enabled = enable;
		_icon_fo.Enabled = enable;
		_title_fo.Enabled = enable;
		_count_fo.Enabled = enable;

		_icon.Enabled = !enable;
		_title.Enabled = !enable;
		_count.Enabled = !enable;

		MarkContentDirty (true);
	}

	#endregion

	#region implement IPointerEventHandler
	public void OnPointerEnter(PointerEventData eventData)
	{
		OnState (true);
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		OnState (false);
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		UnityEngine.Debug.Log(" ActiveWindow: " + _data.type + _data.title);
		LocalWindowManager.ActiveWindow (_data.type);

		if (OnClick != null) {
			OnClick();
		}
	}

	/// <summary>
	/// Toggles only the background, independent of hover focus.
	/// </summary>
	public void OnSelect(bool focus)
	{
		_bg.Enabled = focus;
		MarkContentDirty (true);
	}
	#endregion
}
