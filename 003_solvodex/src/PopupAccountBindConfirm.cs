/*
 * A popup asking the user to confirm an account bind, showing a nickname title, an icon loaded
 * from a URL, and yes/no buttons. OnEnable composes the layers and finds the buttons by child
 * name. SetItemData then fills labels, title and icon and installs the caller's OnClick; because
 * it uses the buttons, it needs OnEnable to have run. Yes reports true; No reports false, and so
 * does 30 seconds without an answer, after which the timer restarts.
 */
using solvodex;
using System;
using UnityEngine;

/// <summary>
/// Button labels, title text, icon image URL and the callback that receives the answer.
/// </summary>
public class AccountData
{
    public string yes;
    public string no;
    public string nickname;
    public string image;
    public OnClickDelegate onclick;
}

public class PopupAccountBindConfirm : SolvodexUISlate
{           
    public Texture2D _defaultTexture;
    [SerializeField]
    TextureLayer _bg = new TextureLayer(null, new Rect(0.0f, 0.0f , 1f , 1f), Color.white); 
    [SerializeField]
    MultiplyTextureLayer _icon = new MultiplyTextureLayer(null , null , new Rect( 0.365f , 0.658f , 0.255f , 0.235f ), Color.white);
    [SerializeField]
    TextureLayer _bg_portrait = new TextureLayer(null, new Rect(0.3f, 0.60f , 0.383f, 0.353f ), Color.white);
    [SerializeField]
    TextLayer _confirm = new TextLayer();
    [SerializeField]
    TextLayer _title = new TextLayer();

    public void SetIcon(Texture icon)
    {
        _icon.matexture = icon;
    } 

    private const int POPUP_DEFAULT_SHOW_TIME = 30000;          // 30秒

    private SolvodexUISimpleButton[] _button = new SolvodexUISimpleButton[2];
    private AccountData _itemdata = new AccountData();
    /// <summary>
    /// MaxValue makes the elapsed time negative, so no timeout fires before OnEnable sets a real
    /// start time.
    /// </summary>
    private DateTime _showtime = DateTime.MaxValue;
    public OnClickDelegate OnClick;

    public AccountData AccountData
    {
        get { return _itemdata; }
        set { SetItemData( value); }
    }

    public void Compose()
    {
        // Layers are added in the order background, portrait frame, icon, confirm text, title.
        RemoveAllLayers() ;
        AddLayer( _bg ) ;
        AddLayer(_bg_portrait);
        AddLayer( _icon );
        AddLayer(_confirm);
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
    }

    protected override void Start()
    {
		base.Start ();
    }

    protected virtual void Update()
    {
        // A timeout is reported like No and the timer restarts, so it repeats every 30 seconds
        // while the popup stays shown.
        if ((DateTime.Now - _showtime).TotalMilliseconds > POPUP_DEFAULT_SHOW_TIME)
        {
              _showtime = DateTime.Now;
              if(OnClick!=null)
              {
                  OnClick(false);
              }
        }
    }

    public void OnYesClick()
    {
		 if(OnClick!=null)
		 {
			  OnClick(true);
		 }
    }

    public void OnNoClick()
    {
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

    //--------------------------------------------------------------
    public void SetItemData(AccountData data)
    {
        _itemdata = data;
        gameObject.SetActive(true);
        // Null hides the popup and leaves the other settings as they were.
        if (_itemdata == null)
        {
            gameObject.SetActive(false);
            return;
        }

        _title.Text = _itemdata.nickname;  
        _button[0].LabelText = _itemdata.yes;
        _button[1].LabelText = _itemdata.no;
		// The icon arrives later through SetIconImage, which redraws the slate.
		ResourceManager.Instance.LoadTexture(_itemdata.image , SetIconImage , 3);
        // Replaces any previous handler.
        OnClick = _itemdata.onclick;
        MarkContentDirty(true);
    }
}
