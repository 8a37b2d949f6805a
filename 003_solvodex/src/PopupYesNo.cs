/*
 * A yes/no confirmation popup with a title, buttons and an icon taken from a texture, a URL, a
 * Resources path or none. OnEnable composes the layers and finds the buttons; SetItemData needs
 * them. In SetItemData, OnClick is rebuilt each time to pop the input message first and then call
 * the caller's handler. Buttons report true or false, and record the choice as a Result. When
 * showtime ms (30 seconds when zero) pass, Update sends false only if autoClose is set.
 */
using solvodex;
using System;
using UnityEngine;

public class YesNoData
{
    public string yes;
    public string no;
    public string title;
    public string image;
    public Texture icon;
    public int showtime;

    public Icon_Type icontype;
    public OnClickDelegate onclick;
    public Action<PopupYesNo.Result> OnClosed;
    /// <summary>
    /// By default the popup answers false on timeout, and the title uses font size 48.
    /// </summary>
    public bool autoClose = true;
    public int titleFontSize = 48;
}

public class PopupYesNo : SolvodexUISlate
{           
    public Texture2D _defaultTexture;

    public event OnClickDelegate OnClick;

    public event Action<Result> OnClosed;

    public int ShowTimer
    {
        get { return _showtimer; }
        set
        {
            _showtimer = value != 0 ? value : POPUP_DEFAULT_SHOW_TIME;
            _showtime = DateTime.Now;
        }
    }

    [SerializeField]
    TextureLayer _bg = new TextureLayer(null, new Rect(0.0f, 0.0f , 1f , 1f), Color.white); 
    [SerializeField]
    TextureLayer _icon = new TextureLayer(null, new Rect(0.0f, 0.0f , 0.25f , 1f ), Color.white);
    [SerializeField]
    TextLayer _title = new TextLayer();

    public void SetIcon(Texture icon)
    {
        _icon.texture = icon;
    }    

    private const int POPUP_DEFAULT_SHOW_TIME = 30000;          // 30秒

	int _showtimer;  

    private SolvodexUISimpleButton[] _button = new SolvodexUISimpleButton[2];
    private YesNoData _itemdata = new YesNoData();
    private bool _needAutoClose = true;
    private DateTime _showtime = DateTime.MaxValue;
    /// <summary>
    /// Stays Cancel until a button is pressed; a timeout leaves it unchanged. It is reset on
    /// enable, on start and after OnClosed is raised.
    /// </summary>
    private Result _result = Result.Cancel;

    public YesNoData YesNoData
    {
        get { return _itemdata; }
        set { SetItemData( value ); }
    }

    public void Compose()
    {
        RemoveAllLayers() ;
        AddLayer( _bg ) ;
        AddLayer( _icon ) ;
        AddLayer( _title ) ;
        MarkContentDirty( true ) ;
    }

    protected override void OnEnable()
    {      
        base.OnEnable();

        RemoveAllLayers() ;
        Compose() ;
        _button[0] = transform.Find("yes").GetComponent<SolvodexUISimpleButton>();
        _button[0].OnClick = OnYesClick;
        _button[1] = transform.Find("no").GetComponent<SolvodexUISimpleButton>();
        _button[1].OnClick = OnNoClick;
    
        _showtime = DateTime.Now;
        gameObject.SetActive(true);
			
		MarkContentDirty( true );
        _result = Result.Cancel;
    }

    protected override void Start()
    {
		base.Start ();
        _result = Result.Cancel;
    }

	protected virtual void Update(){
        // The timer always restarts; with autoClose off, a timeout does nothing else.
        if ((DateTime.Now - _showtime).TotalMilliseconds > _showtimer)
        {
            _showtime = DateTime.Now;
            if(OnClick!=null && _needAutoClose)
            {
                OnClick(false);
            }
        }
    }

    public void OnYesClick()
    {
        _result = Result.Yes;
		if(OnClick!=null)
		{
			OnClick(true);
		}
    }

    public void OnNoClick()
    {
        _result = Result.No;
		if(OnClick!=null)
		{
    		OnClick(false);
		}
    }

    private void SetIconImage( Texture tex)
    {
        SetIcon( tex );
        MarkContentDirty( true );
    }

    //import local file
    void ImportLocalIcon(string file)
    {
        // Loads the texture from a Resources path and uses the result as the icon.
        Texture2D icon =new Texture2D(100,100);
        icon =  (Texture2D)Resources.Load(file) as Texture2D;
        
        SetIcon( icon );
        MarkContentDirty( true );
    }

    protected void OnNoIcon()
    {
        // Layout for no icon: height 448, buttons at x -160 and 160 with y -100, a wider title
        // area, and the icon layer turned off.
        Vector2 sizeDelta=rectTransform.sizeDelta;
        sizeDelta.y=448;
        rectTransform.sizeDelta=sizeDelta;

        Vector3 pos_yes=new Vector3(-160,-100,0);
        _button[0].transform.localPosition = pos_yes;
        Vector3 pos_no=new Vector3(160,-100,0);
        _button[1].transform.localPosition = pos_no;

        Rect uvrect=new Rect(0.05f,0.3f,0.9f,0.8f);
        _title.UVRect=uvrect;
        _icon.Enabled=false;

    }

    //--------------------------------------------------------------
    public void SetItemData(YesNoData data)
    {
        _itemdata = data;
        gameObject.SetActive(true);
        if (_itemdata == null)
        {
            gameObject.SetActive(false);
            return;
        }

        ShowTimer = _itemdata.showtime;
		_title.Text = _itemdata.title;
        // Buttons are found in OnEnable; if that has not happened yet, the popup logs and hides
        // instead of showing unlabelled buttons.
        if(_button[0]!=null && _button[1]!=null)
        {
            _button[0].LabelText = _itemdata.yes;     
            _button[1].LabelText = _itemdata.no;
        }
        else{
            Debug.Log("BUTTON DIT NOT INIT");
            gameObject.SetActive(false);
            return;
        }
     // Url_Icon loads the image later through SetIconImage; Local_Icon treats image as a Resources
     // path; None_Icon changes the layout rather than setting a texture.
     if(_itemdata.icontype==Icon_Type.Texture_Icon)
        {
           
            SetIcon(_itemdata.icon);
        }else if(_itemdata.icontype==Icon_Type.Url_Icon){
            ResourceManager.Instance.LoadTexture(_itemdata.image , SetIconImage , 3);
        }
        else if(_itemdata.icontype==Icon_Type.Local_Icon){
            ImportLocalIcon(_itemdata.image);
        }
        else if(_itemdata.icontype==Icon_Type.None_Icon){
            OnNoIcon();
        }

        _needAutoClose = _itemdata.autoClose;
        
        // Using = drops every handler from earlier data, so the message-pop handler always runs
        // first and then the caller's.
        OnClick = (bool yes) => {
            MonoBehaviourSingleton<InputMessageCenter>.Instance.HandlePopMessage();
        };
        OnClick += _itemdata.onclick;

        // Replaces rather than adds, so only the latest caller is told the result.
        OnClosed = _itemdata.OnClosed;

        _title.FontSize = _itemdata.titleFontSize;

        MarkContentDirty(true);
    }

    /// <summary>
    /// Reports the recorded choice, then resets it so the next showing starts as Cancel.
    /// </summary>
    private void OnPopupClosed(){
        if (OnClosed !=null)
        {
            OnClosed(_result);
        }
        _result = Result.Cancel;
    }

    public enum Result
    {
        Yes = 0,
        No = 1,
        Cancel = 2
    }
}
