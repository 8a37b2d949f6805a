/*
 * Renders one download tile as a stack of texture and text layers on a SolvodexUISlate, and keeps
 * it in step with a DownloadItemLayoutInfo. Assigning itemData runs SetData, which copies the
 * name, speed, percent and click handler, and loads the cover from a local file. One of the
 * Compose methods then picks which layers the slate holds: waiting, downloading, finished, edit,
 * placeholder or empty. Pointer enter and exit flip layer Enabled flags to give a hover look.
 * While the item is downloading, Update polls the download manager every five seconds to refresh
 * the speed and percent text. Every visible change ends in MarkContentDirty(true).
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

/// <summary>
/// Display model for one tile: the M3U8FileInfo fields plus live download text, a state, and the
/// click callback handed to the tile.
/// </summary>
public class DownloadItemLayoutInfo : M3U8FileInfo
{
    public enum DL_STATE
    {
        DL_Wait = 0,
        DL_Ing = 1,
        DL_Ed = 2
    };

    public string speed;
    public string downloadPercent;
    public DL_STATE dlstate;
    public DownloadItem.OnClickDelegate onclick;
    /// <summary>
    /// Copies the listed fields from an existing M3U8FileInfo. Speed, downloadPercent and onclick
    /// stay null, and dlstate keeps its default of 0, DL_Wait, so a fresh info counts as waiting
    /// until the caller sets it.
    /// </summary>
    public DownloadItemLayoutInfo(M3U8FileInfo info)
    {
        id = info.id;
        name = info.name;
        image = info.image;
        duration = info.duration;
        year = info.year;
        totalnum = info.totalnum;
        downloadnum = info.downloadnum;
    }
}

public class DownloadItem : SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public delegate void OnClickDelegate(DownloadItemLayoutInfo data);

    /// <summary>
    /// Counts pointer enters minus exits, so the hover look is applied on the first enter and
    /// undone only when the count returns to zero.
    /// </summary>
    private int _hoverCount;
    /// <summary>
    /// Set only by Compose (false) and ComposeEditMode (true). It gates the DelIcon and
    /// DelFocusIcon getters, so they read false outside edit mode even with the layer on, and it
    /// decides whether the name bar stays after hover ends.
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
    /* Packaging State wait*/
    private TextureLayer _WaitIcon = new TextureLayer(null, new Rect(0.31F, 0.21F, 0.39F, 0.58F), Color.white);
    [SerializeField]
    /* Packaging the download percent*/
    private TextureLayer _PercentIcon = new TextureLayer(null, new Rect(0.31F, 0.21F, 0.39F, 0.58F), Color.white);
    [SerializeField]
    /* Encapsulation of the downloaded percent text */
    private TextLayer _PercentText = new TextLayer();
    [SerializeField]
    /* packaging download speed text */
    private TextLayer _SpeedText = new TextLayer();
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
    public bool WaitIcon
    {
        get { return _WaitIcon.Enabled; }
        set
        {
            _WaitIcon.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool PercentIcon
    {
        get { return _PercentIcon.Enabled; }
        set
        {
            _PercentIcon.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool PercentText
    {
        get { return _PercentText.Enabled; }
        set
        {
            _PercentText.Enabled = value;
            MarkContentDirty(true);
        }
    }
    public bool SpeedText
    {
        get { return _SpeedText.Enabled; }
        set
        {
            _SpeedText.Enabled = value;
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

    private DownloadItemLayoutInfo _data;
    /// <summary>
    /// Assigning runs SetData at once, so assigning null resets hover and edit state and shows the
    /// logo texture from Resources.
    /// </summary>
    public DownloadItemLayoutInfo itemData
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


    /// <summary>
    /// Passes the current data, which is null for an emptied slot, to the handler taken from
    /// data.onclick; a null handler makes the click do nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
            return;

        OnClick(_data);
    }

    /// <summary>
    /// While hovered, the progress and wait layers are hidden and the name bar is shown. Example:
    /// two enters then one exit leave the count at 1, so the focus look stays until the second
    /// exit.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (++_hoverCount != 1)
            return;

        ShowFocus = true;
        DelFocusIcon = true;
        DelIcon = false;
        TextName = true;
        TextNameBar = true;
        SpeedText = false;
        PercentText = false;
        PercentIcon = false;
        WaitIcon = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (--_hoverCount != 0)
            return;

        // Restores the progress and delete layers. The name bar is kept only in edit mode,
        // matching what ComposeEditMode set up.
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


        SpeedText = true;
        PercentText = true;
        PercentIcon = true;
        WaitIcon = true;
    }

    /// <summary>
    /// Finished-item layout. It clears edit mode first, so the delete icon getters read false
    /// afterwards; the name bar and name are in the list but start hidden until hover.
    /// </summary>
    public void Compose()
    {
        _editmode = false;
        Cover = false;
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
    /// Replaces the whole layer list. When the grid calls this after a state layout, the percent,
    /// speed and wait layers are dropped.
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
        AddLayer(_TextNameBar);
        AddLayer(_Cover);
        AddLayer(_DelIcon);
        AddLayer(_DelFocusIcon);
        AddLayer(_TextName);
        AddLayer(_Focus);

        MarkContentDirty(true);
    }

    public void ComposeDownloadingMode()
    {
        Cover = true;
        TextName = false;
        TextNameBar = false;

        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_Cover);
        AddLayer(_TextNameBar);
        AddLayer(_PercentText);
        AddLayer(_PercentIcon);
        AddLayer(_SpeedText);
        AddLayer(_TextName);
        AddLayer(_Focus);

        MarkContentDirty(true);
    }

    public void ComposeWaitMode()
    {
        Cover = true;
        TextName = false;
        TextNameBar = false;

        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_Cover);
        AddLayer(_TextNameBar);
        AddLayer(_WaitIcon);
        AddLayer(_TextName);
        AddLayer(_Focus);

        MarkContentDirty(true);
    }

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

    /// <summary>
    /// Polls only while the state is DL_Ing and the network is reachable. _querySpeedTime starts at
    /// DateTime.MaxValue as a never-queried marker, so the first qualifying frame only seeds it. A
    /// query runs on the first frame more than 5000 ms later, and then the timer restarts. Example:
    /// seeded at 10.0 s, queries run on the first frames past 15.0 s, 20.0 s and so on.
    /// </summary>
    private void Update()
    {
        if (_data == null)
        {
            return;
        }

        if (_data.dlstate == DownloadItemLayoutInfo.DL_STATE.DL_Ing && ResourceManager.isInternetReachable())
        {
            if(_querySpeedTime == System.DateTime.MaxValue)
                _querySpeedTime = System.DateTime.Now;
            else if((System.DateTime.Now - _querySpeedTime).TotalMilliseconds > 5*1000)
            {
                UpdateDownloadState(_data.id);
                _querySpeedTime = System.DateTime.Now;
            }
        }
    }

    /// <summary>
    /// For non-null data, the cover is reloaded only when the image path is non-empty and differs
    /// from iconImage, so assigning the same item again skips the file read. For null, hover and
    /// edit state are cleared and iconImage is emptied, so the next item's image is not skipped by
    /// that check.
    /// </summary>
    void SetData(DownloadItemLayoutInfo data)
    {

        if (data != null)
        {
            if (iconImage != data.image && !string.IsNullOrEmpty(data.image))
            {
                SetBGImage(data.image);
                iconImage = data.image;
            }

            this._TextName.Text = data.name;
            this._SpeedText.Text = data.speed;
            this._PercentText.Text = data.downloadPercent;
            OnClick = data.onclick;
        }
        else
        {
            BGImage = Resources.Load("common/logo/360x190") as Texture2D;
            _hoverCount = 0;
            _editmode = false;
            iconImage = string.Empty;
            
        }
    }

    /// <summary>
    /// Reads the whole file into memory, and Texture2D.LoadImage replaces the 2x2 placeholder with
    /// the decoded image at its own size. A missing file returns early and leaves the current
    /// background in place. The previously loaded texture is destroyed only after the new one is
    /// assigned, so the background is not left pointing at it.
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
            UnityEngine.Object.Destroy(_loadedBG);
        _loadedBG = t;
    }
    private Texture2D _loadedBG;
    private string iconImage = string.Empty;
    private System.DateTime _querySpeedTime = System.DateTime.MaxValue;

    /// <summary>
    /// Looks up the live downloader by id in the manager singleton. If none is found, the texts
    /// keep their last values.
    /// </summary>
    private void UpdateDownloadState(string id)
    {
        M3U8Downloader info = M3U8DownloadManager.Instance().GetDownloadingItem(id);
        if (info != null)
        {
            this._PercentText.Text = info.GetDownloadPercent().ToString();
            this._SpeedText.Text = info.GetSpeed();
          
            MarkContentDirty(true);
        }
      
    }
}
