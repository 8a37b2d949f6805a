/*
 * Shows one order as a cell in an enhanced scroller. The cell has a title, a summary line, a
 * downloaded picture and a paid or unpaid badge, and it can ask the server to delete the order. A
 * NORMAL refresh looks up the order for _dataIndex in OrderScrollControl.instance and hands it to
 * SetItemData. SetItemData shows or hides the cell, starts the picture download and fills the
 * labels through UpdateLabel. Layers are composed into the slate on enable and then hidden until
 * data arrives. Pointer enter and exit switch the black focus layer on and off.
 */
using UnityEngine.Networking;
using System.Collections.Generic;
using MiniJSON;
using solvodex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OrderIcon : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView,
    IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{


    [SerializeField]
    private SolvodexUISlate.TextureLayer _focus = new SolvodexUISlate.TextureLayer(null, new Rect(0, 0, 1, 1), Color.black);
    [SerializeField]
    private SolvodexUISlate.TextureLayer _icon = new SolvodexUISlate.TextureLayer(null, new Rect(0.05f, 0.2f, 0.16f, 0.6f), Color.white);//UVRect
    [SerializeField]
    private SolvodexUISlate.TextureLayer _pay = new SolvodexUISlate.TextureLayer(null, new Rect(0.1f, 0.2f, 0.06f, 0.2f), Color.white);//UVRect

    [SerializeField]
    private SolvodexUISlate.TextLayer _title = new SolvodexUISlate.TextLayer();
    [SerializeField]
    private SolvodexUISlate.TextLayer _label1 = new SolvodexUISlate.TextLayer();

    public Texture2D _defaultTexture;

    private OrderItemData _itemData;
    /// <summary>
    /// Set by whoever owns the scroller and used by RefreshCellView to fetch this cell's order.
    /// </summary>
    private int _dataIndex;

    /// <summary>
    /// Holds the pending delete request so that a newer one can cancel it.
    /// </summary>
    private ResourceManager.StringRequest _jsonDataReq;

    public void SetTitle(string name)
    {
        _title.Enabled = true;
        _title.Text = name;
    }

    public void SetLabel1(string label)
    {
        _label1.Enabled = true;
        _label1.Text = label;
    }


    public void SetIcon(Texture icon)
    {
        _icon.Enabled = true;
        _icon.texture = icon;
    }

    public OrderItemData ItemData
    {
        get { return _itemData; }
        set { SetItemData(value); }
    }

    public int DataIndex
    {
        get { return _dataIndex; }
        set { _dataIndex = value; }
    }

    public void Compose()
    {
        // Clearing first keeps repeated Compose calls from stacking duplicate layers.
        RemoveAllLayers();
        AddLayer(_focus);
        AddLayer(_icon);
        AddLayer(_pay);
		AddLayer(_title);
        AddLayer(_label1);

        MarkContentDirty(true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        RemoveAllLayers();
        Compose();

        // Content layers stay hidden until SetItemData fills them; _pay is not reset here, so it
        // keeps its state from any earlier item.
        _focus.Enabled =  false;
        _icon.Enabled =  false;
        _title.Enabled =  false;
        _label1.Enabled = false;

        MarkContentDirty(true);
    }

	public void OnDeleteClick()
	{
		string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vendor.example/order/delOrder?";
		url += "userid=";
        url += AccountManager.Instance._id;
        url += "&sessid=";
        url += AccountManager.Instance._sessionid;

		url += "&orderid=";
        url += ItemData.orderId;


		SendHttpRequest (url);

		
	}

	void SendHttpRequest (string url)
    {
        // Only the most recent delete request can deliver a response to ParseJsonData.
        if (_jsonDataReq != null)
        {
            _jsonDataReq.Cancel();
        }

        _jsonDataReq = ResourceManager.Instance.LoadString(url,
            delegate (string str, ResourceManager.HttpResponseCode ret)
            {
				// The response code ret is ignored, and the body is parsed whatever it is.
				ParseJsonData(str);
					

            }
        );
    }

    private void ParseJsonData(string jsonData)
    {
		Debug.Log("delete order jsonData: " + jsonData);
		// Expects a top-level object whose "header" object holds "retStatus"; any value other than
		// "200" returns early.
		Dictionary<string, object> dict = Json.Deserialize(jsonData) as Dictionary<string, object>;
		
		if(dict.ContainsKey("header")){
			Dictionary<string, object> header = dict["header"] as Dictionary<string, object>;
			if(header.ContainsKey("retStatus")){
				if(header["retStatus"].ToString() != "200"){
					return;
				}
			}
			
			
		}
    }
	
	public void OnPointerEnter(PointerEventData eventData)
	{

		_focus.Enabled =  true;
		MarkContentDirty(true);
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		_focus.Enabled =  false;
		MarkContentDirty(true);

	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
	}

	void UpdateLabel()
    {

        // addTime must contain a space, because Substring(0, -1) throws when IndexOf finds none;
        // for "d t" the shown time is "d".
        int index = ItemData.addTime.IndexOf(" ");
		string time;
		time = ItemData.addTime.Substring(0, index);

		SetTitle(ItemData.title);

		TruncateText();

		// A missing or empty price is shown as "0".
		string account = ItemData.price;
		if( string.IsNullOrEmpty(account))
			account = "0";
		
		string state = string.Empty;
		// An empty tradeNo picks string 13144 and any other value picks 13145; LoadPayIcon uses
		// the same test to pick its badge.
		if (string.IsNullOrEmpty (ItemData.tradeNo)) {
			state = LocalStrings.Instance().Get(13144);
		} else {
			state = LocalStrings.Instance().Get(13145);
		}

		// The result reads as the prefix string, then price, state and date joined by " / ".
		string msg = LocalStrings.Instance().Get(13141) +account + " / "+ state + " / " + time;

        SetLabel1(msg);
		

		LoadPayIcon ();
        // Puts the default picture back; SetIcomImage replaces it once the download started in
        // SetItemData completes.
        SetIcon(_defaultTexture);
		
    }


	private void TruncateText()
	{
		// Requesting the glyphs first fills the font atlas so that GetCharacterInfo returns valid
		// advances.
		Font font = _title.Font;
		int size = _title.FontSize;

		font.RequestCharactersInTexture(_title.Text, size);
		
		float sizeX = 0.0f;
		int length = 0; 

		// The available width is the cell width scaled by the title's UV width; for example, 300 ×
		// 0.5 gives 150.
		float rectWidth =  base.rectTransform.sizeDelta.x * _title.UVRect.width;
		if(string.IsNullOrEmpty(_title.Text))
		{
			return;
		}

		// Glyph advances are summed until the width is reached; with 20-pixel glyphs the sum
		// reaches 160 at i = 7, so length ends as 7.
		for(int i = 0; i < _title.Text.Length; i++)
		{
			CharacterInfo ch;
			font.GetCharacterInfo(_title.Text[i], out ch, size);
			sizeX += ch.advance;
			
			if(sizeX >= rectWidth)
			{
				break;
			}
			
			length ++;
		}

		if(_title.Text.Length > length)
		{
			// One more character is dropped to make room for the ellipsis, giving 6 characters
			// plus "..." in the example; Max keeps the index at 0 or above.
			_title.Text =  _title.Text.Substring(0, Mathf.Max(0, length-1)) + "...";
		}
	}

	/// <summary>
	/// Callback for the picture download; it forces a redraw once the texture arrives.
	/// </summary>
	void SetIcomImage(Texture tex)
	{
		SetIcon (tex);
		MarkContentDirty(true);
	}

	public void LoadPayIcon()
	{
		// Both badges are loaded on every call; an empty tradeNo shows pay_failed.
		Texture2D[] tex = new Texture2D[2];
		tex[0] = Resources.Load("windows/account/pay_success") as Texture2D;
		tex[1] = Resources.Load("windows/account/pay_failed") as Texture2D;
		_pay.Enabled = true;
		if (string.IsNullOrEmpty (ItemData.tradeNo)) {
			_pay.texture = tex[1];
		} else {
			_pay.texture = tex[0];
		}
		MarkContentDirty(true);
	}

    public void SetItemData(OrderItemData data)
    {
        _itemData = data;
		// Activating before the null check lets a reused, hidden cell reappear; null data hides it
		// again.
		this.gameObject.SetActive(true);
        if (_itemData == null)
        {
			this.gameObject.SetActive(false);
            return;
        }
		SetIcon(_defaultTexture);
		ResourceManager.Instance.LoadTexture(_itemData.imgUrl, SetIcomImage, 3);
		
		UpdateLabel();

        MarkContentDirty(true);
    }
	
	public override void RefreshCellView(RefreshTag type = RefreshTag.NORMAL)
    {
        switch (type)
        {
            case RefreshTag.NORMAL:
                {

                    // Only NORMAL refreshes are handled; other tags leave the cell as it is.
                    OrderItemData data = OrderScrollControl.instance.GetOrderData(_dataIndex);
                    SetItemData(data);
                }
                break;
        }
    }
}
