/*
 * A short-lived tip popup with a background, a status icon picked by TipsType and a title.
 * OnEnable composes the layers and loads the four icons from Resources. SetItemData then sets
 * text, icon and duration and installs the disappear callback, and can widen the background to fit
 * the title. Update calls OnTipsDisappear once the duration has elapsed, then restarts the timer.
 * FadeCallback fades the background and title out over 0.3 seconds and deactivates the popup.
 */
using solvodex;
using System;
using System.Collections;
using UnityEngine;

public class TipsData
{
    public string title;
    public int showtime;
    public TipsType type;

    public OnCallbackDelegate _OnTipsDisappear;
}

public class PopupTips : SolvodexUISlate
{           
    private Texture2D[] _tex;
    public OnCallbackDelegate OnTipsDisappear;

    public int ShowTimer
    {
        get { return _showtimer; }
        set
        {
            // Zero selects the 2000 ms default; either way the timer restarts from now.
            if (value != 0)
            {
                _showtimer = value;
                _showtime = DateTime.Now;
            }
            else
            {
                _showtimer = POPUP_DEFAULT_SHOW_TIME;
                _showtime = DateTime.Now;
            }
        }
    }
    public float bgTransparency{
        set{
            _bg.color.a=value;
        }
    }
    public float titileTransparency{
        get{return _title.FontColor.a;}
        set{
            _title.FontColor.a=value;
        }
    }

    [SerializeField]
    TextureLayer _bg = new TextureLayer(null, new Rect(0.0f, 0.0f, 1.0f, 1.0f), Color.white); 
    [SerializeField]
    TextureLayer _icon = new TextureLayer(null, new Rect(0.0f, 0.0f, 1.0f, 1.0f), Color.white);
    [SerializeField]
    TextLayer _title = new TextLayer();
    const int POPUP_DEFAULT_SHOW_TIME = 2000;               // 默认消失时间2s
    int _showtimer;  
    public void SetIcon(Texture icon)
    {
        _icon.texture = icon;
    }    
        
    TipsData _itemdata = new TipsData();
    /// <summary>
    /// MaxValue keeps the elapsed time negative until OnEnable sets a real start time.
    /// </summary>
    DateTime _showtime = DateTime.MaxValue;

    public TipsData TipsData
    {
        get { return _itemdata; }
        set { SetItemData(value); }
    }

    public void Compose()
    {
        RemoveAllLayers() ;
        AddLayer( _bg ) ;
        AddLayer( _icon );
        AddLayer( _title ) ;
        MarkContentDirty( true ) ;
    }

    protected override void OnEnable()
    {      
        base.OnEnable();
        RemoveAllLayers() ;
        Compose() ;
        ImportLocalIcon();
        _showtime = DateTime.Now;
        gameObject.SetActive(true);
        MarkContentDirty( true ) ;
    }

    protected override void Start()
    {
		base.Start ();
    }

    protected virtual void Update()
    {
        if ((DateTime.Now - _showtime).TotalMilliseconds > _showtimer)
        {
            _showtime = DateTime.Now;
            if (OnTipsDisappear != null) {
                OnTipsDisappear();
            }              
        }
    }
    void ImportLocalIcon(){
        // Index order matches the TipsType cast in SetItemData: 0 warning, 1 success, 2 failure, 3
        // favorite; any other type value is out of range.
        _tex=new Texture2D[4];
        string file = "windows/popup/icon_warning";
        _tex[0] = (Texture2D)Resources.Load(file) as Texture2D;
        
        file = "windows/popup/icon_success";
        _tex[1] =  (Texture2D)Resources.Load(file) as Texture2D;
        
        file = "windows/popup/icon_failure";
        _tex[2] =  (Texture2D)Resources.Load(file) as Texture2D;

        file = "windows/popup/icon_favorite";
        _tex[3] =  (Texture2D)Resources.Load(file) as Texture2D;
    }

    //--------------------------------------------------------------
    public void SetItemData(TipsData data , bool needFix = true)
    {
        _itemdata = data;
        gameObject.SetActive(true);
        if (_itemdata == null)
        {
            gameObject.SetActive(false);
            return;
        }
        ShowTimer =_itemdata.showtime;
		_title.Text = _itemdata.title;

        // Uses the textures loaded in OnEnable, so an enable must come first.
        SetIcon(_tex[(int)_itemdata.type]);
        if( needFix)
            FixTitleLength();

        OnTipsDisappear =  _itemdata._OnTipsDisappear;

        MarkContentDirty(true);
    }

    /// <summary>
    /// Sums the advance of each title character at the title's font size, and sets the background
    /// UV width to that width over the slate width, plus 0.3. Example: 200 px of text on a 400 px
    /// slate gives a UV width of 0.8.
    /// </summary>
    private void FixTitleLength()
    {
        Font fontText = _title.Font;
        int nFontSize  = _title.FontSize;

        // Glyphs must be in the font texture before GetCharacterInfo returns their metrics.
        fontText.RequestCharactersInTexture(_title.Text , nFontSize ,FontStyle.Normal);

        CharacterInfo cInfo;

        float width = 0;

        for (int i=0 ; i< _title.Text.Length ; i++)
        {
            fontText.GetCharacterInfo(_title.Text [i], out cInfo, nFontSize);
            width += cInfo.advance;
        }

        float ratio = width/rectTransform.sizeDelta.x;
        ratio += 0.3f;
        Rect rect = new Rect( 0 ,0.0f , ratio,1.0f );
        _bg.UVRect = rect;
    }

    public IEnumerator fadeout(float durationTime){
        Debug.Log("Enter fadeout");
        var _poptips = this;
        float time = 0;
        // Each frame alpha is 1 minus the elapsed fraction; afterwards alpha is set back to 1
        // before deactivation, so the next showing starts opaque.
        while(time <= durationTime)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp(time / durationTime, 0, 1);
            _poptips.bgTransparency=1.0f-t;
            _poptips.titileTransparency=1.0f-t;
            _poptips.MarkContentDirty(true);
            yield return null;
        }  
        _poptips.bgTransparency=1.0f;
        _poptips.titileTransparency=1.0f;
        gameObject.SetActive(false);
    }

    public void FadeCallback(){
       StartCoroutine( fadeout(0.3f));   
    }
}
