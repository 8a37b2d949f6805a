using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

/// <summary>
/// Tile for one app: icon and name, with a delete mark in delete mode. A click hands the app and
/// the icon shown to OnClick.
/// </summary>
public class AppIcon : SolvodexUISlate, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public delegate void OnClickDelegate(AppIconData data, Texture icon);

    private int _hoverCount;
    public OnClickDelegate OnClick;

    /// <summary>
    /// Shown until an icon is set; the device's own icons are not read here.
    /// </summary>
    public Texture2D _defaultTexture;

    [SerializeField]
    private TextureLayer _Icon = new TextureLayer(null, new Rect(0.25F, 0.30F, 0.50F, 0.60F), Color.white);
    [SerializeField]
    private TextLayer _Name = new TextLayer();
    [SerializeField]
    private TextureLayer _DelIcon = new TextureLayer(null, new Rect(0.70F, 0.70F, 0.25F, 0.25F), Color.white);
    [SerializeField]
    private TextureLayer _Focus = new TextureLayer(null, new Rect(0.00F, 0.00F, 1F, 1F), Color.white);

    private AppIconData _data;

    public AppIconData itemData
    {
        get { return _data; }
        set
        {
            _data = value;
            _hoverCount = 0;
            _Focus.Enabled = false;
            _Icon.texture = _defaultTexture;
            _Name.Text = _data != null ? _data.appdata.appName : string.Empty;
            OnClick = _data != null ? _data.onclick : null;
            MarkContentDirty(true);
        }
    }

    public Texture IconImage
    {
        get { return _Icon.texture; }
        set
        {
            _Icon.texture = value;
            MarkContentDirty(true);
        }
    }

    /// <summary>
    /// Loads the icon from url; an answer that comes after the tile got other data is dropped.
    /// </summary>
    public void LoadIcon(string url)
    {
        AppIconData data = _data;
        ResourceManager.Instance.LoadTexture(url, delegate(Texture2D tex)
        {
            if (_data == data && tex != null)
            {
                IconImage = tex;
            }
        });
    }

    public void Compose()
    {
        RemoveAllLayers();
        AddLayer(_Icon);
        AddLayer(_Name);
        AddLayer(_Focus);
        MarkContentDirty(true);
    }

    public void ComposeEditMode()
    {
        RemoveAllLayers();
        AddLayer(_Icon);
        AddLayer(_Name);
        AddLayer(_DelIcon);
        AddLayer(_Focus);
        MarkContentDirty(true);
    }

    /// <summary>
    /// Draws nothing; used for the slots of a row past the end of the data.
    /// </summary>
    public void ComposeEmpty()
    {
        RemoveAllLayers();
        MarkContentDirty(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
            return;

        OnClick(_data, _Icon.texture);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (++_hoverCount != 1)
            return;

        _Focus.Enabled = true;
        MarkContentDirty(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (--_hoverCount != 0)
            return;

        _Focus.Enabled = false;
        MarkContentDirty(true);
    }
}
