/*
 * Scroller cell showing one controller entry as slate layers: an icon, name, address, a connected
 * icon and a separator. It also uses two scene objects, a connecting indicator and an unpair
 * button. Assigning SolvodexControllerItemData fills these, or hides the cell when the name is
 * empty. Hover turns on the background layer as a cursor. A click slides the unpair button in and
 * reports the data, and hover end slides it out. OnEnable resets the hover count and binds the
 * unpair button to the adaptor's address reset.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using EnhancedUI;
using UnityEngine.EventSystems;
using solvodex;

public class SolvodexControllerItem : EnhancedScrollerCellView, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public delegate void OnClickDelegate(SolvodexControllerItemData data);

    private int _hoverCount;
    public OnClickDelegate OnClick;

    [SerializeField]
    /* Encapsulation of the background */
    private TextureLayer _Backgrourd = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);
    [SerializeField]
    /* icon package */
    private TextureLayer _Icon = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);
    [SerializeField]
    /* packaging name text*/
    private TextLayer _Name = new TextLayer();
    [SerializeField]
    /* packaging text address */
    private TextLayer _Addr = new TextLayer();
    [SerializeField]
    /* Encapsulation of the connected status icon */
    private TextureLayer _StateConnected = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);
    [SerializeField]
    /* packaging separator line */
    private TextureLayer _Line = new TextureLayer(null, new Rect(0.25F, 0.25F, 0.5F, 0.5F), Color.white);

    public GameObject _connectingPic;
    public GameObject _unpairButton;

    public Texture IconImage
    {
        get { return _Icon.texture; }
        set
        {
            _Icon.texture = value;

            MarkContentDirty(true);
        }
    }

    public string Name
    {
        get { return _Name.Text; }
        set
        {
            _Name.Text = value;
            MarkContentDirty(true);
        }
    }

    public string Addr
    {
        get { return _Addr.Text; }
        set
        {
            _Addr.Text = value;
            MarkContentDirty(true);
        }
    }

    /// <summary>
    /// Write-only. Connected shows the connected layer, Connecting shows the connecting object, and
    /// any other value hides both.
    /// </summary>
    DayDreamConnectionState State
    {
        set
        {
            if (value == DayDreamConnectionState.Connected)
            {
                _StateConnected.Enabled = true;
                _connectingPic.SetActive(false);
            }
            else if (value == DayDreamConnectionState.Connecting)
            {
                _StateConnected.Enabled = false;
                _connectingPic.SetActive(true);
            }
            else
            {
                _StateConnected.Enabled = false;
                _connectingPic.SetActive(false);
            }

            MarkContentDirty(true);
        }
    }
    public bool Cursor
    {
        get { return _Backgrourd.Enabled; }
        set
        {
            _Backgrourd.Enabled = value;
            MarkContentDirty(true);
        }
    }

    public Texture Line
    {
        get { return _Line.texture; }
        set
        {
            _Line.texture = value;
            MarkContentDirty(true);
        }
    }

    private SolvodexControllerItemData _itemData;

    /// <summary>
    /// An empty or null name deactivates the whole GameObject and leaves the other fields
    /// untouched. Otherwise the object is activated, and the icon is loaded from Resources by the
    /// data's path on every assignment.
    /// </summary>
    public SolvodexControllerItemData SolvodexControllerItemData
    {
        get { return _itemData; }
        set
        {
            _itemData = value;

            if (!string.IsNullOrEmpty(_itemData.name))
            {
                this.gameObject.SetActive(true);

                this.Name = _itemData.name;
                this.Addr = _itemData.addr;
                this.State = _itemData.state;
                this.IconImage = Resources.Load(_itemData.icon) as Texture2D;
            }else{
                this.gameObject.SetActive(false);

            }
        }
    }

    /// <summary>
    /// With no handler the unpair button stays hidden as well. The slide starts before the handler
    /// runs.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick == null)
            return;

        StartCoroutine(ShowUnpairButton());
        OnClick(_itemData);
    }

    /// <summary>
    /// Moves the button 50 units along its own left axis each frame, while the connected layer is
    /// on and its local x is above 220. Example: for an entry not shown as connected, the button is
    /// activated but does not move.
    /// </summary>
    IEnumerator ShowUnpairButton()
    {
        _unpairButton.SetActive(true);
        while (_StateConnected.Enabled && _unpairButton.transform.localPosition.x > 220)
        {
            _unpairButton.transform.Translate(Vector3.left * 50);
            yield return null;
        }
        yield break;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (++_hoverCount != 1)
            return;

        Cursor = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (--_hoverCount != 0)
            return;
        StartCoroutine(HideUnpairButton());

        Cursor = false;
    }

    /// <summary>
    /// Mirror of the show slide, running toward local x 420. The button is deactivated at the end,
    /// at once if the entry is not shown as connected.
    /// </summary>
    IEnumerator HideUnpairButton()
    {
        while (_StateConnected.Enabled && _unpairButton.transform.localPosition.x < 420)
        {
            _unpairButton.transform.Translate(Vector3.right * 50);
            yield return null;
        }
        _unpairButton.SetActive(false);
    }

    public void Compose()
    {
        RemoveAllLayers();
        AddLayer(_Backgrourd);
        AddLayer(_Icon);
        AddLayer(_Name);
        AddLayer(_Addr);
        AddLayer(_StateConnected);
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
        _hoverCount = 0;
        // Plain assignment replaces any earlier handler, so repeated enables do not stack calls.
        _unpairButton.GetComponent<SolvodexUISimpleButton>().OnClick = () => { DayDreamControllerAdaptor.ResetMacAddress(0, string.Empty, string.Empty); };
        MarkContentDirty(true);
    }
}
