/*
 * Scroller cell that shows one local file as a name and a type icon, drawn through two layer sets
 * on the slate: a normal set with focus highlighting and a hovering set with a delete icon.
 * Assigning ItemData rebuilds the layers, loads the icons and fills in the file, and the item's
 * del flag chooses which set is visible. Pointer enter and exit move focus within whichever set is
 * shown, and clicks pass the data to OnClickHandler. RefreshCellView applies tags from the
 * scroller, reloading data by DataIndex after a deletion.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

public class LocalFileItemData
{
	public string path;
	public ulong size;
	public int type;
	public bool del;
}

public class LocalFileItem : EnhancedScrollerCellView, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

	public OnClick OnClickHandler;
	private Texture2D[] _icon;
	public LocalFileItemData ItemData
	{
		// Null assignments are ignored and keep the previous data; a non-null one recomposes the
		// layers before LoadFiles fills them.
		set { 
			if (value != null) {
				Compose ();
				ImportLocalIcon ();
				LoadFiles (value);
			}
		} 
		get { return _itemData; }
	}

	/// <summary>
	/// 在数据引索
	/// </summary>
	public int DataIndex {
		set { this._dateIndex = value; }
		get { return _dateIndex; }
	}

	#region life cycle
	protected override void OnEnable()
	{
		base.OnEnable ();
	}

	/// <summary>
	/// A DontClearCache request skips the reset for this one disable and is then cleared; otherwise
	/// the cell returns to the unfocused normal state, as in Compose, without rebuilding layers.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable ();

		if (_dontClearCache) {
			_dontClearCache = false;
			return;
		}
		
		_normalState.Init ();
		_normalState.OnFocus (false);
		_hoveringState.OnFocus (false);
		_hoveringState.Show (false);
		_delete = false;

		MarkContentDirty (true);
	}
	#endregion

	#region private method
	private void Compose()
	{
		RemoveAllLayers ();
		_normalState.AddToSlate (this);
		_hoveringState.AddLayer (this);

		_normalState.Init ();
		_normalState.OnFocus (false);
		_hoveringState.OnFocus (false);
		_hoveringState.Show (false);
		_delete = false;
		MarkContentDirty (true);
	}

	/// <summary>
	/// In delete mode every hovering layer is shown, then OnFocus(false) hides the focused delete
	/// icon, leaving icon, name and plain delete icon; leaving delete mode hides those and shows
	/// the normal set with its icon and unfocused label.
	/// </summary>
	public void OnShowDeleteIcon(bool delete)
	{
		if (delete) {
			_hoveringState.Show (true);
			_hoveringState.OnFocus (false);
			_normalState.Show (false);
			_delete = delete;
		} else {
			_hoveringState.Show (false);
			_normalState.Show (true);
			_normalState.OnFocus (false);
			_delete = delete;
		}

		MarkContentDirty (true);
	}

	public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
	{
		switch (tag) {
		case RefreshTag.FINISH:
			OnShowDeleteIcon (false);
			break;
		case RefreshTag.DELETE:
			OnShowDeleteIcon (true);
			break;
		// Re-reads the entry now stored at DataIndex from FileScrollManager and reapplies the
		// current delete mode.
		case RefreshTag.DELETED:
			LocalFileItemData newItemData = FileScrollManager._instance.GetFileItemData (DataIndex);
			if (newItemData != null) {
				LoadFiles(newItemData);
				OnShowDeleteIcon(_delete);
			} else{
				//如果数据为空，那么关闭pos的显示
				this.gameObject.SetActive(false);
			}
			break;
		case RefreshTag.ENABLE:
			this.raycastTarget = true;
			break;
		case RefreshTag.DISABLE:
			this.raycastTarget = false;
			break;
		default:
			break;
		}		
	}

	private void LoadFiles(LocalFileItemData data)
	{
		_itemData = data;
		this.gameObject.SetActive(true);

		if (data == null) {
			this.gameObject.SetActive(false);
			return;
		}
		// The name is the text after the last '/': "a/b/c.mp4" gives "c.mp4", and a path without
		// '/' is used whole.
		int n = ItemData.path.LastIndexOf("/");
		string name = ItemData.path.Substring (n + 1);
		_normalState.SetLable (name, base.rectTransform);
		_hoveringState.SetLabel (name, base.rectTransform);

		SetIconImage (ItemData.type);
		OnShowDeleteIcon (data.del);
	}
	#endregion

	private void ImportLocalIcon()
	{
		// Indexes 0, 1 and 2 back file types 1, 2 and 3 in SetIconImage.
		_icon = new Texture2D[3];
		_icon[0] = (Texture2D)Resources.Load("windows/filemanager/video_focus");
		_icon[1] = (Texture2D)Resources.Load("windows/filemanager/pic_focus");
		_icon[2] = (Texture2D)Resources.Load("windows/filemanager/apk_focus");
	}


	/// <summary>
	/// Same effect as DontClearCache.
	/// </summary>
	public void OnDontClearcache()
	{
		_dontClearCache = true;
		_normalState.OnFocus (false);
		MarkContentDirty (true);
	}

	public override void DontClearCache ()
	{
		_dontClearCache = true;
		_normalState.OnFocus (false);
		MarkContentDirty (true);
	}
	#region implement delegate/interface events
	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClickHandler != null) {
			OnClickHandler(ItemData);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!_delete) {
			_normalState.OnFocus (true);
		} else {
			_hoveringState.OnFocus (true);
		}
		MarkContentDirty (true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (!_delete) {
			_normalState.OnFocus (false);
		} else {
			_hoveringState.OnFocus (false);
		}
		MarkContentDirty (true);
	}

	public delegate void OnClick(LocalFileItemData data);
	#endregion

	public void SetIconImage(int type)
	{
		if (_icon == null) {
			ImportLocalIcon ();
		}

		// Types outside 1 to 3 leave both icons unchanged; type 2 uses _icon[1].
		if (1 > type || 3 < type) {
			return;
		}

		_normalState.SetIcon (_icon [type - 1]);
		_hoveringState.SetIcon (_icon [type - 1]);

		MarkContentDirty (true);
	}

	#region private class
	/// <summary>
	/// Normal look: _label shows the name unfocused, and _labelFo replaces it together with _focus
	/// when focused; Init turns the labels and icon off but leaves _focus as it was.
	/// </summary>
	[System.Serializable]
	private class NormalState {
		[SerializeField] private TextureLayer _focus = new TextureLayer(null, new Rect(0.0f, 0.0f, 1, 1), Color.white);
		[SerializeField] private TextureLayer _icon = new TextureLayer(null, new Rect(0.0f, 0.0f, 0.25f, 1), Color.white);
		[SerializeField] private TextLayer _label = new TextLayer();
		[SerializeField] private TextLayer _labelFo = new TextLayer();

		public void SetLable(string name, RectTransform trans)
		{
			_label.Enabled = true;
			_label.Text = name;
			_labelFo.Text = name;

			// Each label is passed through StringFormat.truncateText with the cell's
			// RectTransform.
			_label.Text = StringFormat.truncateText (_label, trans);
			_labelFo.Text = StringFormat.truncateText (_labelFo, trans);
		}

		public void SetIcon(Texture icon)
		{
			_icon.Enabled = true;
			_icon.texture = icon;
		}

		public void Show(bool show)
		{
			_focus.Enabled = show;
			_label.Enabled = show;
			_labelFo.Enabled = show;
			_icon.Enabled = show;
		}

		public void Init()
		{
			_label.Enabled = false;
			_labelFo.Enabled = false;
			_icon.Enabled = false;
		}

		public void AddToSlate(SolvodexUISlate slate)
		{
			slate.AddLayer (_focus);
			slate.AddLayer (_icon);
			slate.AddLayer (_label);
			slate.AddLayer (_labelFo);
		}

		public void OnFocus(bool fo)
		{
			_focus.Enabled = fo;

			if (fo) {
				_label.Enabled = false;
				_labelFo.Enabled = true;
			}
			else {
				_label.Enabled = true;
				_labelFo.Enabled = false;
			}
		}
	}

	/// <summary>
	/// Delete-mode look: OnFocus swaps the plain and focused delete icons, and SetIcon, unlike
	/// NormalState's, does not enable the icon layer.
	/// </summary>
	[System.Serializable]
	private class HoveringState {
		[SerializeField] private TextureLayer _icon = new TextureLayer(null, new Rect(0.0f, 0.0f, 0.25f, 1), Color.white);
		[SerializeField] private TextureLayer _del = new TextureLayer(null, new Rect(0.0f, 0.0f, 0.25f, 1), Color.white);
		[SerializeField] private TextureLayer _delfocus = new TextureLayer(null, new Rect(0.0f, 0.0f, 0.25f, 1), Color.white);
		[SerializeField] private TextLayer _name = new TextLayer();

		public void AddLayer(SolvodexUISlate slate)
		{
			slate.AddLayer (_icon);
			slate.AddLayer (_name);
			slate.AddLayer (_del);
			slate.AddLayer (_delfocus);
		}
		
		public void Show(bool show)
		{
			_icon.Enabled = show;
			_name.Enabled = show;
			_del.Enabled = show;
			_delfocus.Enabled = show;
		}
		
		public void SetLabel(string name, RectTransform trans)
		{
			_name.Text = name;
			_name.Text = StringFormat.truncateText (_name, trans);
		}
		
		public void SetIcon(Texture icon)
		{
			_icon.texture = icon;
		}
		
		public void OnFocus(bool fo)
		{
			if (fo) {
				_del.Enabled = false;
				_delfocus.Enabled = true;
			}
			else {
				_del.Enabled = true;
				_delfocus.Enabled = false;
			}
		}
	}
	#endregion

	#region ref member
	[SerializeField] private NormalState _normalState = new NormalState();
	[SerializeField] private HoveringState _hoveringState = new HoveringState();
	#endregion

	#region private member
	private bool _delete;
	private LocalFileItemData _itemData;
	private int _dateIndex;
	private bool _dontClearCache;
	#endregion
}
