/*
 * A Unity page for redeeming a typed code: the user types a code on an on-screen keyboard, and the
 * code is sent with the account id and session id to a coupon endpoint. On a "200" status, one
 * data-sharing request is made for each returned appid, and the keyboard is swapped for a
 * confirmation panel. Start wires the keyboard and OK-button callbacks. The first Update after
 * each enable prepares the input panel, and OnDisable restores the initial layout. Server failures
 * are shown as tips in the input panel. The back key, the keyboard's return and OK all go to the
 * launcher's previous page.
 */
using UnityEngine;

public class ActivationCode : MonoBehaviour {

    /// <summary>
    /// Static, so it is shared by every instance; OnDisable sets it back to true so the input panel
    /// is prepared again on the next enable.
    /// </summary>
    private static bool _bFirstRun=true;

	private GameObject _confirm;
	private KeyboardManager _keyboardManager;
	private KeyboardInputManager _inputManager;
	private Texture[] _icons;
	private solvodex.SolvodexUISimpleButton _btnOk;
	private solvodex.SolvodexUISimpleButton _btnBack;
    /// <summary>
    /// The pending coupon request, kept so that a newer submission can cancel it.
    /// </summary>
    private ResourceManager.StringRequest _wwwReq;

	// Use this for initialization
	void Start () {
		_keyboardManager = transform.Find("Keyboard").GetComponent<KeyboardManager>();
		_keyboardManager.OnCompleteEntry = OnInputCallback;
		// Keyboard return and the OK button share one handler, so both leave the page.
		_keyboardManager.OnRetun = OnUserClick;
		
		_confirm = transform.Find("OkSets").gameObject;
		_btnOk = transform.Find("OkSets/OkButton").GetComponent<solvodex.SolvodexUISimpleButton>();
		_btnOk.OnClick = OnUserClick;
	}

    void OnEnable()
    {
        // Registered on every enable; the handler's result is whatever TryReturnToLastPage
        // reports.
        MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler( InputHandlerType.BackKey, delegate() {                                                                                    // 返回 SDK 启动器前一窗口
            return transform.GetComponentInParent<LauncherApp>().TryReturnToLastPage();
        });
    }

	void Update ()
    {
		if(_bFirstRun)
		{
			// Runs in Update rather than Start, once per enable; both the default and the shown
			// text are set to the same localized entry.
			_inputManager = _keyboardManager.keyboardInputManager;
			_inputManager.ClearInputPanel();
            _inputManager.DefaultText = LocalStrings.Instance().Get(244);

            _inputManager.OutputText = LocalStrings.Instance().Get(244);

			_bFirstRun=false;
		}
	}

    void OnDisable() {
        // Restores the entry layout: confirmation hidden, keyboard visible.
        _bFirstRun=true;
		_confirm.SetActive(false);
		_keyboardManager.gameObject.SetActive(true);
    }

    void OnInputCallback(string value)
    {
		// Empty input shows a localized tip and sends no request.
		if(string.IsNullOrEmpty(value))
		{
			// 没有输入数字的 		
			_inputManager.showTipsAccordingToInput(LocalStrings.Instance().Get(245));
			return;
		}

        // Only the typed code is URL-escaped, so a code "A B" is sent as "A%20B"; the id and
        // session id are appended as they are.
        string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.store.example/order/coupon?";
        url += "userid=";
        url += AccountManager.Instance._id;
        url += "&coupon=";
        url += System.Uri.EscapeDataString(value);
        url += "&sessid=";
        url += AccountManager.Instance._sessionid;

        SendHttpRequest(url);
    }

    void OnUserClick()
    {
		transform.GetComponentInParent<LauncherApp>().TryReturnToLastPage();
    }
	
	void AddToShareCloud(string appid)
	{
		string url = "http://"+ SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.store.example/datasharing/addDatasharing?";
		url += "userid=";
		url += AccountManager.Instance._id;
		url += "&sessid=";
		url += AccountManager.Instance._sessionid;
        url += "&appid=";
        url += System.Uri.EscapeDataString(appid ?? string.Empty);

        // Not kept in _wwwReq, so several of these can run at once, one per appid; the response
        // code is ignored and only the body is parsed.
        ResourceManager.Instance.LoadString(url, delegate(string str, ResourceManager.HttpResponseCode ret) {
            ParseAddShareJson(str);
        });
    }

    void SendHttpRequest(string url)
    {
        // Cancelling first keeps at most one coupon request pending; the callback ignores the
        // response code and parses only the body.
        if(_wwwReq!=null)
        {
            _wwwReq.Cancel();           
        } 

        _wwwReq = ResourceManager.Instance.LoadString(url, delegate(string str, ResourceManager.HttpResponseCode ret) {
            ParseReturnJson(str);
        });
    }

	private void ParseReturnJson(string jsonData){
		
		if(string.IsNullOrEmpty(jsonData)){
			Debug.Log("json data is null");		
			return ;
		}

        Debug.Log("ParseReturnJson JsonData: " + jsonData);

        // Expects a top-level JSON object. Success is header.retStatus equal to the string "200";
        // any other status shows header.retMessage as a tip.
        var dic = MiniJSON.Json.Deserialize(jsonData) as System.Collections.Generic.Dictionary<string, object>;
		
		if(dic.ContainsKey("header"))
		{
			var ret = dic["header"] as System.Collections.Generic.Dictionary<string, object>;
			if(ret.ContainsKey("retStatus"))
			{
				if(ret["retStatus"].ToString() != "200")
				{
                    string tips = ret["retMessage"].ToString();
                    _inputManager.showTipsAccordingToInput(tips);
				}
				else
				{
					// On success without an "appid" list nothing changes on screen; with one, each
					// string entry gets a data-sharing request before the keyboard is hidden.
					if(ret.ContainsKey("appid"))
					{
					   var itemList = ret["appid"] as System.Collections.Generic.List<object>;

					   for(int i=0; i<itemList.Count; i++)
					   {
			                var item = itemList[i] as string;
                            AddToShareCloud(item);
					   }

					   _confirm.SetActive(true);
                       _keyboardManager.gameObject.SetActive(false);
				   }
			   }
		  }
		}
		

	}


    /// <summary>
    /// Applies the same header check as ParseReturnJson, but a success status does nothing here.
    /// </summary>
    private void ParseAddShareJson(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
			Debug.Log("json data is null");		
			return ;
		}

        Debug.Log("ParseAddShareJson JsonData: " + jsonData);

        var dic = MiniJSON.Json.Deserialize(jsonData) as System.Collections.Generic.Dictionary<string, object>;
        
        if (dic.ContainsKey("header"))
        {
            var ret = dic["header"] as System.Collections.Generic.Dictionary<string, object>;
            if (ret.ContainsKey("retStatus"))
            {
                if (ret["retStatus"].ToString() != "200")
                {
                    string tips = ret["retMessage"].ToString();
                    _inputManager.showTipsAccordingToInput(tips);
                }
            }
        }
    }



}
