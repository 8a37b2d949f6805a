/*
 * Holds a user's name, avatar URL and login flag in PersonalData, and shows them in
 * PersonalAccount, a slate with an avatar and a user name. Assigning Data refreshes the view. A
 * logged-in user gets their name and a downloaded avatar; otherwise a local placeholder name and
 * image are shown. Start loads the placeholder textures and then shows them. Both buttons call
 * OnClickLoginout. When logged in, it asks for logout confirmation in a popup; otherwise it opens
 * the user-manager window group. Confirming the logout calls OnClick, restores the placeholder and
 * clears the data.
 */
using UnityEngine;
using solvodex;

public class PersonalData
{
	public string name;
	public string avatar;
	public bool login;

	/// <summary>
	/// avatar is left as it is.
	/// </summary>
	public void Clear(){
		name = string.Empty;
		login = false;
	}
}

class PersonalAccount : SolvodexUISlate
{
	public delegate void OnClickQuit();
	public OnClickQuit OnClick;
	public GameObject _quitPopup;

	/// <summary>
	/// While a popup is open it is non-null, which stops a second popup from opening; the close
	/// callback resets it.
	/// </summary>
	GameObject _popWindow = null;

	SolvodexUISimpleButton _quit;
	public SolvodexUISimpleButton Quit
	{
		get
		{
			if (_quit != null)
			{
				return _quit;
			}
			
			var t = transform.Find("logout");
			if (t == null)
			{
				return null;
			}
			_quit = t.GetComponent<SolvodexUISimpleButton>();
			return _quit;
		}
	}
	
	SolvodexUISimpleButton _login;
	public SolvodexUISimpleButton Login
	{
		get
		{
			if (_login != null)
			{
				return _login;
			}
			
			var t = transform.Find("login");
			if (t == null)
			{
				return null;
			}
			_login = t.GetComponent<SolvodexUISimpleButton>();
			return _login;
		}
	}

	private ResourceManager.TextureRequest _iconReq;

	[SerializeField]
	private SolvodexUISlate.MultiplyTextureLayer _icon = new SolvodexUISlate.MultiplyTextureLayer(null, null, new Rect(0, 0, 0.2f, 0.2f), Color.white);

	[SerializeField]
	private SolvodexUISlate.TextLayer _username = new SolvodexUISlate.TextLayer();

	/// <summary>
	/// Index 0 is the placeholder avatar and index 1 is its shade mask; both are filled in Start.
	/// </summary>
	Texture2D[]	_tex = new	Texture2D[2];

	private PersonalData  _data;
	public PersonalData Data
	{
		get{ return _data;}
		set{
			_data = value;
			// LoadData runs on every assignment, and a null value only logs.
			LoadData();
		}
	}



	protected override void Start()
	{
		base.Start ();
		LoadLocalImage ();
		LoadLocalData();
	}


	protected override  void OnEnable()
	{
		base.OnEnable();

		RemoveAllLayers();
		Compose();

		Quit.OnClick = OnClickLoginout;
		Login.OnClick = OnClickLoginout;
		MarkContentDirty(true);
	}

	public void Compose()
	{
		RemoveAllLayers();
		AddLayer(_icon);
		AddLayer(_username);

		MarkContentDirty(true);
	}

	private void LoadData()
	{
		if (_data == null)
		{
			Debug.Log(" Personal Account data == null ");
			return;
		}

		Debug.Log(" Personal Account LoadData:  name: " + _data.name + " islogin: " + _data.login);
		if (_data.login) {
			Quit.enabled = true;
			Login.enabled = false;
			_username.Text = _data.name;
			SetIconImage(_data.avatar);
		}
		else{
			Quit.enabled = false;
			Login.enabled = true;
			// The placeholder textures are loaded in Start, so if Data is set before Start, the
			// icon gets null textures.
			LoadLocalData();
		}

		MarkContentDirty(true);
	}

	void OnClickLoginout()
	{
		Debug.Log ("OnQuit.");


		// Data must be assigned before the buttons are clicked, because Data.login is read here.
		if (OnClick != null && this.Data.login)
		{
			YesOrNo();
		}
		else
		{
			WindowData	data = new WindowData();
			data.WinGroup = WindowGroup.WINDOW_GROUP_USERMANAGER;

			// The back-key handler is registered before the window group is activated, and it
			// returns the result of TryReturnToLastPage.
			InputMessageCenter.Instance.PostBackKeyHandler(global::InputHandlerType.BackKey,
				delegate()
				{
				return this.transform.GetComponentInParent<LauncherApp>().TryReturnToLastPage();
				});

			this.transform.GetComponentInParent<LauncherApp>().ActiveWindowGroup(data);
		}

	}

	private void LoadLocalData()
	{
		_username.Text = LocalStrings.Instance().Get(20072);
		SetLocalIconImage ();
	}

	private void SetIconImage(string url)
	{
		if (_iconReq != null)
		{
			_iconReq.Cancel();
		}
		
		_iconReq = ResourceManager.Instance.LoadTexture(url, delegate(Texture2D tex)
		                                                {
			// Destroys the previously downloaded avatar when it is replaced, but keeps the shared
			// placeholder that was loaded from Resources.
			if (_icon.matexture != null && _icon.matexture != _tex[0])
			{
				GameObject.Destroy(_icon.matexture);
			}
			
			_icon.matexture = tex;
			
			MarkContentDirty(true);
		}, 3);
	}

	public void SetLocalIconImage()
	{
		_icon.matexture = _tex [0];
		_icon.mitexture = _tex [1];

		MarkContentDirty(true);
	}

	private void LoadLocalImage()
	{
		_tex [0] = Resources.Load ("windows/account/avatar") as Texture2D;
		_tex[1] = Resources.Load ("windows/account/avater_shade") as Texture2D;
	}

	private void YesOrNo()
	{
		YesNoData yesNo = new YesNoData();
		yesNo.yes = LocalStrings.Instance().Get(13012);
		yesNo.no = LocalStrings.Instance().Get(222);        
		yesNo.title = LocalStrings.Instance().Get(51371);

		// The popup uses the local placeholder when AccountManager has no avatar URL, and the URL
		// otherwise.
		if(string.IsNullOrEmpty(AccountManager.Instance._avatar))
		{
			yesNo.icon = _tex[0];
			yesNo.icontype = Icon_Type.Texture_Icon;
		}
		else
		{
			yesNo.image = AccountManager.Instance._avatar;
			yesNo.icontype = Icon_Type.Url_Icon;
		}
		
		yesNo.showtime = 30000;
		yesNo.onclick = OnYesNoClick;
		
		Vector3 pos = new Vector3(1800, 0f, 0f);
		Quaternion rot = new Quaternion();

		rot = Quaternion.Euler(0, 45, 0);
		// Opens a popup only if none is already showing.
		if(_popWindow == null)
		{
			_popWindow =  this.transform.GetComponentInParent<LauncherApp>().OpenPopupYesNo(_quitPopup, pos, rot, yesNo, false, delegate()
			{
				_popWindow = null;

			});
		}

	}

	protected void OnYesNoClick(bool yesClicked)
	{
		if (yesClicked)
		{

			// OnClick is not null-checked here; it was non-null when the popup was opened.
			OnClick ();
			LoadLocalData();   
			_data.Clear();
			Quit.enabled = false;
			Login.enabled = true;

		} 
	}
}
