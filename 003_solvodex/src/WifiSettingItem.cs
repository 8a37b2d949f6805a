/*
 * Draws a scroller row from layers that Compose adds: background, icon, name, state and divider.
 * The WifiItemData setter fills the text and icon. Pointer enter and exit toggle the background
 * highlight. Each content change calls MarkContentDirty so the cell redraws.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Row for one Wi-Fi network showing its signal icon, name and state; a click hands the network
/// to OnClick. Data with no name hides the row.
/// </summary>
public class WifiSettingItem : EnhancedScrollerCellView, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public delegate void OnClickDelegate(WifiItemData data);

    /// <summary>
    /// Counts pointer enters not yet matched by an exit, so the highlight goes on at the first
    /// enter and off only when the count is back to 0; enter, enter, exit leaves 1 and the
    /// background stays on.
    /// </summary>
    private int _hoverCount;
    public OnClickDelegate OnClick;

    [SerializeField]
    private TextureLayer _Background = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);
    [SerializeField]
    private TextureLayer _Icon = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);
    [SerializeField]
    private TextLayer _Name = new TextLayer();
    [SerializeField]
    private TextLayer _State = new TextLayer();
    [SerializeField]
    private TextureLayer _Line = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);

    private WifiItemData _itemData;

    public WifiItemData WifiItemData
    {
        get { return _itemData; }
        set
        {
            _itemData = value;

            if (!string.IsNullOrEmpty(_itemData.name))
            {
                this.gameObject.SetActive(true);
                _Name.Text = _itemData.name;
                _State.Text = _itemData.state;
                // The icon path is loaded from Resources; a path that finds nothing, or finds a
                // non-texture, leaves the icon null.
                _Icon.texture = Resources.Load(_itemData.icon) as Texture2D;
                MarkContentDirty(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
            return;

        // _itemData is a struct, so the handler gets a copy and its changes do not reach the row.
        OnClick(_itemData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (++_hoverCount != 1)
            return;

        _Background.Enabled = true;
        MarkContentDirty(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (--_hoverCount != 0)
            return;

        _Background.Enabled = false;
        MarkContentDirty(true);
    }

    public void Compose()
    {
        RemoveAllLayers();
        AddLayer(_Background);
        AddLayer(_Icon);
        AddLayer(_Name);
        AddLayer(_State);
        AddLayer(_Line);

        MarkContentDirty(true);
    }

    public void ComposeDefault()
    {
        RemoveAllLayers();
        MarkContentDirty(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A row hidden and shown again may have missed its pointer exit, so the count and
        // highlight restart from zero.
        _hoverCount = 0;
        _Background.Enabled = false;
        MarkContentDirty(true);
    }
}
