/*
 * A waiting popup with a title and a spinner image turning every frame. SetItemData sets the title
 * and timeout, and makes the caller's timeout callback the only OnDestroyCallback subscriber.
 * Update raises OnDestroyCallback after showtime ms (30 seconds when zero), then restarts the
 * timer.
 */
using solvodex;
using System;
using UnityEngine;

public class WaitingData
{
    public string title;
    public int showtime;

    public OnCallbackDelegate timeoutCallback;
}

public class PopupWaiting : SolvodexUISlate
{
    public event OnCallbackDelegate OnDestroyCallback;

    public int ShowTimer
    {
        get { return _showtimer; }
        set
        {
            // Zero selects the 30000 ms default; setting the value always restarts the timer.
            _showtimer = (value != 0) ? value : POPUP_DEFAULT_SHOW_TIME;
            _showtime = DateTime.Now;
        }
    }

    [SerializeField]
    TextureLayer _bg = new TextureLayer(null, new Rect(0.0f, 0.0f, 1.0f, 1.0f), Color.white); 
    [SerializeField]
    TextLayer _title = new TextLayer();

    const int POPUP_DEFAULT_SHOW_TIME = 30000;
    int _showtimer;    
    SolvodexUIRawImage _waiting;
    WaitingData _itemdata = new WaitingData();
    /// <summary>
    /// MaxValue keeps the elapsed time negative, so no timeout fires before OnEnable.
    /// </summary>
    DateTime _showtime = DateTime.MaxValue;

    public WaitingData WaitingData
    {
        get { return _itemdata; }
        set { SetItemData(value); }
    }

    public void Compose()
    {
        RemoveAllLayers() ;
        AddLayer( _bg ) ;
        AddLayer( _title ) ;
        MarkContentDirty( true ) ;
    }

    protected override void OnEnable()
    {      
        base.OnEnable();
        RemoveAllLayers() ;
        Compose() ;

        _showtime = DateTime.Now;
    
        gameObject.SetActive(true);

        MarkContentDirty( true );
    }

    protected override void Start()
    {
        base.Start();
        // The spinner is the first SolvodexUIRawImage found here or below; Update rotates it.
        _waiting = transform.GetComponentInChildren<SolvodexUIRawImage>();
    }

    protected virtual void Update()
    {
        if ((DateTime.Now - _showtime).TotalMilliseconds > _showtimer)
        {
            _showtime = DateTime.Now;
            if(OnDestroyCallback!=null)
			{
				OnDestroyCallback();
			}
        }

        // Scaled by frame time, so the spin is 200 degrees per second about the z axis whatever
        // the frame rate.
        _waiting.transform.Rotate(Vector3.forward * Time.deltaTime * -200.0f);
    }

    //--------------------------------------------------------------

    public void SetItemData(WaitingData data)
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
		// Assignment inside the class replaces every earlier subscriber.
		OnDestroyCallback = _itemdata.timeoutCallback; 

        MarkContentDirty(true);
    }
}
