/*
 * Draws one Bluetooth device row from layers and reports clicks through the OnClick delegate.
 * Assigning BTItemData copies the device's text into the layers and loads its icon, but Compose
 * must add the layers before any of it shows. Hovering lights the background layer, and the hovers
 * are counted so the highlight turns on once and off once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Row for one Bluetooth device showing its icon, name, address and state; a click hands the
/// device to OnClick.
/// </summary>
public class BTSettingItem : EnhancedScrollerCellView, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public delegate void OnClickDelegate(BTItemData data);

    /// <summary>
    /// Counts enter events minus exit events. The highlight turns on when the count goes from 0 to
    /// 1 and off when it goes from 1 to 0, so an extra enter from a child object leaves it on.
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
    private TextLayer _Addr = new TextLayer();
    [SerializeField]
    private TextLayer _State = new TextLayer();
    [SerializeField]
    private TextureLayer _Line = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);

    private BTItemData _itemData;

    public BTItemData BTItemData
    {
        get { return _itemData; }
        set
        {
            // value must not be null, since its fields are read at once.
            _itemData = value;
            _Name.Text = _itemData.name;
            _Addr.Text = _itemData.addr;
            _State.Text = _itemData.state;
            // Resources.Load takes a path under a Resources folder. The as cast gives null when
            // nothing is found there or the asset is not a Texture2D, which leaves the icon blank.
            _Icon.texture = Resources.Load(_itemData.icon) as Texture2D;
            MarkContentDirty(true);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
            return;

        // Passes the row's current data, which is null if BTItemData was never assigned.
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
        AddLayer(_Addr);
        AddLayer(_State);
        AddLayer(_Line);

        MarkContentDirty(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A cell re-enabled after recycling may have missed its exit event, so the count and the
        // highlight start over here.
        _hoverCount = 0;
        _Background.Enabled = false;
        MarkContentDirty(true);
    }
}
