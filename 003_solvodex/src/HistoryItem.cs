/*
 * Draws one grid tile from stacked slate layers: a thumbnail background, a cover, a name bar and
 * name text, a focus frame, and delete icons. Setting itemData reads the thumbnail file from disk
 * into a texture and fills in the name. A Compose method then picks which layers make up the
 * normal, edit, placeholder or empty look. Hover toggles focus and delete layers, and a click
 * passes the item to OnClick. Each setter marks the slate dirty, so changes are redrawn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HistoryItem : solvodex.SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Texture BGImage
    {
        get { return _Background.texture; }
        set
        {
            _Background.texture = value;
            MarkContentDirty(true);
        }
    }

    public bool Name
    {
        get { return _Name.Enabled; }
        set
        {
            _Name.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool Duration
    {
        get { return _Duration.Enabled; }
        set
        {
            _Duration.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool Year
    {
        get { return _Year.Enabled; }
        set
        {
            _Year.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool Cover
    {
        get { return _Cover.Enabled; }
        set
        {
            _Cover.Enabled = value;
            MarkContentDirty(true);
        }
    }
    /// <summary>
    /// Reports true only while _editmode is set. The setter still toggles the layer in normal mode.
    /// </summary>
    public bool DelIcon
    {
        get { return _DelIcon.Enabled && _editmode; }
        set
        {
            _DelIcon.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool DelFocusIcon
    {
        get { return _DelFocusIcon.Enabled && _editmode; }
        set
        {
            _DelFocusIcon.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool TextNameBar
    {
        get { return _TextNameBar.Enabled; }
        set
        {
            _TextNameBar.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool TextName
    {
        get { return _TextName.Enabled; }
        set
        {
            _TextName.Enabled = value;
            MarkContentDirty(true);
        }
    }
    // shown without thumbnail
    public Texture Nonground
    {
        get { return _Nonground.texture; }
        set
        {
            _Nonground.texture = value;
            MarkContentDirty(true);
        }
    }
    public string NonText
    {
        get { return _NonText.Text; }
        set
        {
            _NonText.Text = value;
            MarkContentDirty(true);
        }
    }

    /// <summary>
    /// The setter activates the GameObject and refreshes the background and name. A null item gets
    /// the fallback logo.
    /// </summary>
    public SourceItem itemData
    {
        get { return _data; }
        set
        {
            _data = value;
            SetData(_data);
        }
    }

    // 是否显示移出角标框
    public bool ShowFocus
    {
        get { return _Focus.Enabled; }
        set
        {
            _Focus.Enabled = value;
            MarkContentDirty(true);
        }
    }

    /// <summary>
    /// A missing handler makes the click a no-op. _data may be null when the slot is empty.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
            return;
        OnClick(_data);
    }

    /// <summary>
    /// Counting enters lets only the first one change the look. The matching exit that brings the
    /// count back to 0 undoes it.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        _hoverCount++;
        if (_hoverCount == 1)
        {
            ShowFocus = true;
            DelFocusIcon = true;
            DelIcon = false;
            TextName = true;
            TextNameBar = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _hoverCount--;
        if (_hoverCount == 0)
        {
            ShowFocus = false;
            DelFocusIcon = false;
            DelIcon = true;
            // Outside edit mode the name is hidden again. In edit mode it stays visible.
            if (_editmode == false)
            {
                TextNameBar = false;
                this.TextName = false;
            }
            else
            {
                TextNameBar = true;
                this.TextName = true;
            }
        }
    }
    #region Composition

    public delegate void OnClickDelegate(SourceItem data);

    /// <summary>
    /// The name starts hidden and is shown by hover. Cover and delete layers are left out, so their
    /// hover toggles have no visible effect here.
    /// </summary>
    public void Compose()
    {
        _editmode = false;
        TextName = false;
        TextNameBar = false;
        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_TextNameBar);
        AddLayer(_TextName);
        AddLayer(_Focus);
        MarkContentDirty(true);
    }

    /// <summary>
    /// The name, cover and delete icon are always shown. On hover, _DelFocusIcon takes the place of
    /// _DelIcon.
    /// </summary>
    public void ComposeEditMode()
    {
        _editmode = true;
        Cover = true;
        TextName = true;
        TextNameBar = true;
        DelFocusIcon = false;
        DelIcon = true;
        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_Cover);
        AddLayer(_TextNameBar);
        AddLayer(_TextName);
        AddLayer(_Focus);
        AddLayer(_DelIcon);
        AddLayer(_DelFocusIcon);
        MarkContentDirty(true);
    }

    /// <summary>
    /// Shows only the layers used when there is no thumbnail.
    /// </summary>
    public void ComposeDefault()
    {
        RemoveAllLayers();
        AddLayer(_Nonground);
        AddLayer(_NonText);
        MarkContentDirty(true);
    }

    /// <summary>
    /// Removes all layers, leaving the slot blank.
    /// </summary>
    public void ComposeEmpty()
    {
        RemoveAllLayers();
        MarkContentDirty(true);
    }
    #endregion

    // Private Properties
    private int _hoverCount;

    /// <summary>
    /// Written only by Compose and ComposeEditMode. It decides the delete-icon getters and what
    /// OnPointerExit restores.
    /// </summary>
    private bool _editmode;

    public OnClickDelegate OnClick;
    
    private SourceItem _data;
    /// <summary>
    /// A single texture reused for every thumbnail this tile loads. It is created on the first
    /// load.
    /// </summary>
    private Texture2D _thumbTex;
    [SerializeField]
    private TextureLayer _Background = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
    [SerializeField]
    private TextLayer _Name = new TextLayer();
    [SerializeField]
    private TextLayer _Duration = new TextLayer();
    [SerializeField]
    private TextLayer _Year = new TextLayer();

     [SerializeField]
    private TextureLayer _Cover = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
    [SerializeField]
    private TextureLayer _DelIcon = new TextureLayer(null, new Rect(0.39f, 0.29f, 0.22f, 0.42f), Color.white);
    /// <summary>
    /// Shares the same rectangle as _DelIcon, so the hover swap keeps the icon in place.
    /// </summary>
    [SerializeField]
    private TextureLayer _DelFocusIcon = new TextureLayer(null, new Rect(0.39f, 0.29f, 0.22f, 0.42f), Color.white);
    [SerializeField]
    private TextureLayer _TextNameBar = new TextureLayer(null, new Rect(0, 0, 1, 0.24f), Color.white);
    [SerializeField]
    private TextLayer _TextName = new TextLayer();

    [SerializeField]
    private TextureLayer _Nonground = new TextureLayer(null, new Rect(0.37f, 0.4f, 0.26f, 0.48f), Color.white);
    [SerializeField]
    private TextLayer _NonText = new TextLayer();

    [SerializeField]
    private TextureLayer _Focus = new TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
    /// <summary>
    /// Clears hover and edit state and hides the optional layers, so a recycled tile starts
    /// neutral.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        _hoverCount = 0;
        Duration = false;
        Year = false;
        Name = false;
        Cover = false;
        ShowFocus = false;
        _editmode = false;
        DelIcon = false;
        MarkContentDirty(true);
    }

    /// <summary>
    /// If the thumbnail file is absent, the background from before is kept, because SetBGImage
    /// returns early.
    /// </summary>
    private void SetData(SourceItem data)
    {
        gameObject.SetActive(true);
        if (data != null)
        {
            SetBGImage(data.thumbnail);
            _TextName.Text = data.Name;
        }
        else
        {
            BGImage = Resources.Load("common/logo/360x190") as Texture2D;
        }
    }
    /// <summary>
    /// Reads the file fully and decodes it into _thumbTex with LoadImage, which resizes the texture
    /// to the image. Reusing one texture means a new thumbnail overwrites the previous one rather
    /// than adding another texture.
    /// </summary>
    private void SetBGImage(string url)
    {
        if (!System.IO.File.Exists(url))
        {
            return;
        }
        System.IO.FileStream files = new System.IO.FileStream(url, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        files.Seek(0, System.IO.SeekOrigin.Begin);
        byte[] imgBytes = new byte[files.Length];
        files.Read(imgBytes, 0, (int)files.Length);
        files.Close();
        files.Dispose();
        files = null;
        if (_thumbTex == null)
            _thumbTex = new Texture2D(2, 2);
        _thumbTex.LoadImage(imgBytes);
        BGImage = _thumbTex;
    }
}
