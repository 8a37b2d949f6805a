/*
 * Renders one favorite or history tile for a SourceItem as layers on a SolvodexUISlate. Assigning
 * itemData loads the thumbnail from a local file and sets the name text. Compose or
 * ComposeEditMode then chooses the layer set. Pointer enter and exit toggle the focus, delete and
 * name layers to give a hover look that depends on edit mode. OnEnable clears the hover count,
 * edit mode and several layer flags, so a reused tile starts unfocused.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

public class FavoriteHistoryItem : SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public delegate void OnClickDelegate(SourceItem data);

    /// <summary>
    /// Net count of enters minus exits; only the change to 1 and back to 0 alters the layers.
    /// </summary>
    private int _hoverCount;
    /// <summary>
    /// True only between ComposeEditMode and the next Compose or OnEnable. It gates the delete icon
    /// getters and decides whether the name stays shown after hover ends.
    /// </summary>
    private bool _editmode;
    public OnClickDelegate OnClick;

    [SerializeField]
    /* packaging background */
    private TextureLayer _Background = new TextureLayer(null, new Rect(0.00F, 0.00F, 1F, 1F), Color.white);
    [SerializeField]
    /* packaging name content */
    private TextLayer _Name = new TextLayer();
    [SerializeField]
    /* package Duration */
    private TextLayer _Duration = new TextLayer();
    [SerializeField]
    /* package Year */
    private TextLayer _Year = new TextLayer();
    [SerializeField]
    /* packaging the cover */
    private TextureLayer _Cover = new TextureLayer(null, new Rect(0.00F, 0.00F, 1F, 1F), Color.white);
    [SerializeField]
    /* Packaging the deleted icon */
    private TextureLayer _DelIcon = new TextureLayer(null, new Rect(0.39F, 0.29F, 0.22F, 0.42F), Color.white);
    [SerializeField]
    /* packaging delete locked icons */
    private TextureLayer _DelFocusIcon = new TextureLayer(null, new Rect(0.39F, 0.29F, 0.22F, 0.42F), Color.white);
    [SerializeField]
    /* package name text background */
    private TextureLayer _TextNameBar = new TextureLayer(null, new Rect(0.00F, 0.00F, 1F, 0.24F), Color.white);
    [SerializeField]
    /* packaging The File Name text */
    private TextLayer _TextName = new TextLayer();
    [SerializeField]
    /* non-video packaging background */
    private TextureLayer _Nonground = new TextureLayer(null, new Rect(0.37F, 0.40F, 0.26F, 0.48F), Color.white);
    [SerializeField]
    /* non-video package text */
    private TextLayer _NonText = new TextLayer();
    [SerializeField]
    /* package focus */
    private TextureLayer _Focus = new TextureLayer(null, new Rect(0.00F, 0.00F, 1F, 1F), Color.white);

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
    /// Reads false outside edit mode even when the layer flag is on.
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

    private SourceItem _data;
    /// <summary>
    /// Assigning runs SetData at once. Null shows the logo from Resources but keeps hover and edit
    /// state.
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

    public bool ShowFocus
    {
        get { return _Focus.Enabled; }
        set
        {
            _Focus.Enabled = value;
            MarkContentDirty(true);
        }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
            return;

        // The handler receives the current data, which may be null.
        OnClick(_data);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (++_hoverCount != 1)
            return;

        ShowFocus = true;
        DelFocusIcon = true;
        DelIcon = false;
        TextName = true;
        TextNameBar = true;
    }

    /// <summary>
    /// Example: after enter, enter, exit, the count is 1 and nothing changes. The next exit hides
    /// the focus, re-enables the delete icon layer, and hides the name unless editing.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (--_hoverCount != 0)
            return;

        ShowFocus = false;
        DelFocusIcon = false;
        DelIcon = true;

        if (!_editmode)
        {
            TextNameBar = false;
            TextName = false;
        }
        else
        {
            TextNameBar = true;
            TextName = true;
        }
    }

    /// <summary>
    /// Clears edit mode and hides the name until hover. Unlike ComposeEditMode, it leaves the cover
    /// and delete flags as they were.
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
    /// Sets edit mode before the flags, so the delete icon getters read true. The delete icon
    /// starts shown and its focus variant stays hidden until hover.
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
    /// Placeholder layout showing only the non-video background and text.
    /// </summary>
    public void ComposeDefault()
    {
        RemoveAllLayers();
        AddLayer(_Nonground);
        AddLayer(_NonText);

        MarkContentDirty(true);
    }

    public void ComposeEmpty()
    {
        RemoveAllLayers();
        MarkContentDirty(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _hoverCount = 0;

        // Each assignment yields the value assigned, false, so every property in the chain and
        // _editmode end false. Each setter also marks the content dirty.
        Duration = Year = Name = Cover = ShowFocus = _editmode = DelIcon = false;

        MarkContentDirty(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Reads the thumbnail on every assignment, with no check whether the path changed.
    /// </summary>
    void SetData(SourceItem data)
    {

        if (data != null)
        {
            SetBGImage(data.thumbnail);
            this._TextName.Text = data.Name;
        }
        else
        {
            BGImage = Resources.Load("common/logo/360x190") as Texture2D;
        }
    }

    /// <summary>
    /// Texture created by SetBGImage, kept so the next load can destroy it.
    /// </summary>
    private Texture2D _loadedBG;

    /// <summary>
    /// Reads the file whole and decodes it with LoadImage, which resizes the 2x2 placeholder; a
    /// missing file leaves the current background in place. The old owned texture is destroyed
    /// after the new one is assigned.
    /// </summary>
    private void SetBGImage(string url)
    {
        if (!File.Exists(url))
        {
            return;
        }

        FileStream image = new FileStream(url, FileMode.Open, FileAccess.Read);
        image.Seek(0, 0);
        byte[] imagebytes = new byte[image.Length];
        image.Read(imagebytes, 0, (int)image.Length);
        image.Close();
        image.Dispose();
        image = null;

        Texture2D t = new Texture2D(2, 2);
        t.LoadImage(imagebytes);

        BGImage = t;
        if (_loadedBG != null)
        {
            Destroy(_loadedBG);
        }
        _loadedBG = t;
    }
}
