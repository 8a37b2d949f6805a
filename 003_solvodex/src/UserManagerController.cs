/*
 * Switches among the account windows: register, login, password retrieval, the button menu and a
 * confirmation panel. Exactly one of them is shown at a time, and the shared keyboard is added for
 * the input forms. Window and keyboard references live in static fields, so buttons and forms can
 * call the static ActiveWindow. Start fills those fields, and the first Update after each enable
 * opens the menu. Two nested helpers wire the menu buttons and the confirmation panel.
 */
using UnityEngine;
using solvodex;

class UserManagerController : MonoBehaviour
{
    /// <summary>
    /// The values double as indices into _windows, so this order must match the Find calls in
    /// Start.
    /// </summary>
    public enum WindowType
    {
        USER_REG = 0,
        USER_LOGIN = 1,
        USER_FINDPASSWD = 2,
        USER_WIN_MANAGER = 3,
        USER_WIN_CONFIRM = 4
    }

    /// <summary>
    /// Static so that ActiveWindow works without an instance; Start fills them, so ActiveWindow
    /// needs Start to have run first.
    /// </summary>
    static GameObject[] _windows;
    static Transform _keyboard;
    static WindowType _curtype = WindowType.USER_WIN_MANAGER;
    static bool _bFirstRun = true;

    UsrWinManager _funcManager = new UsrWinManager();
    UsrConfirmManager _usrconfirm = new UsrConfirmManager();

    /// <summary>
    /// Finds the Keyboard child on first use when Start has not cached it yet, because form
    /// OnEnable handlers read this property and can run before this component's Start.
    /// </summary>
    public KeyboardManager KeyBoard
    {
        get
        {
            if (null == _keyboard)
            {
                _keyboard = transform.Find("Keyboard");
            }

            return _keyboard.GetComponent<KeyboardManager>();
        }
    }

    /// <summary>
    /// Each enable returns to the button menu; the switch itself waits for Update, which runs after
    /// Start has filled the static references.
    /// </summary>
    void OnEnable()
    {
        _bFirstRun = true;
        _curtype = WindowType.USER_WIN_MANAGER;
    }

    void Start()
    {
        _windows = new GameObject[5];
        _windows[0] = transform.Find("UserRegisterWindow").gameObject;
        _windows[1] = transform.Find("UserLoginWindow").gameObject;
        _windows[2] = transform.Find("PasswdRetrievalWindow").gameObject;
        _windows[3] = transform.Find("FuncButton").gameObject;
        _windows[4] = transform.Find("OkSets").gameObject;
        _keyboard = transform.Find("Keyboard");

        _funcManager.Init(transform);
        _usrconfirm.Init(transform);
    }

    protected virtual void Update()
    {
        if (_bFirstRun)
        {
            ActiveWindow(_curtype);
            _bFirstRun = false;
        }
    }

    /// <summary>
    /// Hides the keyboard and every window, then shows the requested one, so exactly one window is
    /// visible.
    /// </summary>
    public static void ActiveWindow(WindowType winType)
    {
        Debug.Log("UserManager ActiveWindow Type: " + winType);

        _curtype = winType;

        _keyboard.gameObject.SetActive(false);
        foreach (GameObject go in _windows)
        {
            go.SetActive(false);
        }

        // The keyboard is shown and woken only for the three input forms.
        if (winType != WindowType.USER_WIN_CONFIRM && winType != WindowType.USER_WIN_MANAGER)
        {
            _keyboard.gameObject.SetActive(true);
            _keyboard.GetComponent<KeyboardManager>().AwakeKeyboard(null);
        }

        _windows[(int)winType].SetActive(true);
    }

    /// <summary>
    /// Shows the confirmation panel and tells it which flow finished; that choice sets both the
    /// panel's text and where the OK button leads.
    /// </summary>
    public void ShowConfirmWindow(WindowType winType)
    {
        ActiveWindow(WindowType.USER_WIN_CONFIRM);
        _usrconfirm.OnConfirmString(winType);
    }

    /// <summary>
    /// Binds the menu's four buttons: three open their forms, and the quit button asks the launcher
    /// to return to the previous page.
    /// </summary>
    class UsrWinManager
    {
        SolvodexUISimpleButton _btnLogin;
        SolvodexUISimpleButton _btnRegister;
        SolvodexUISimpleButton _btnForget;
        SolvodexUISimpleButton _btnQuit;

        public void Init(Transform tranform)
        {
            _btnLogin = tranform.Find("FuncButton/LoginButton").GetComponent<SolvodexUISimpleButton>();
            _btnForget = tranform.Find("FuncButton/ForgetButton").GetComponent<SolvodexUISimpleButton>();
            _btnRegister = tranform.Find("FuncButton/RegisterButton").GetComponent<SolvodexUISimpleButton>();
            _btnQuit = tranform.Find("FuncButton/QuitButton").GetComponent<SolvodexUISimpleButton>();

            _btnRegister.OnClick = delegate { ActiveWindow(WindowType.USER_REG); };
            _btnLogin.OnClick = delegate { ActiveWindow(WindowType.USER_LOGIN); };
            _btnForget.OnClick = delegate { ActiveWindow(WindowType.USER_FINDPASSWD); };
            _btnQuit.OnClick = delegate { LauncherApp.Instance.TryReturnToLastPage(); };
        }
    }

    class UsrConfirmManager
    {
        SolvodexUISimpleButton _btnLogin;
        SolvodexUIText _displayText;
        WindowType _curwinType;
        public string DisplayText
        {
            set
            {
                _displayText.TextString = value;
            }
        }

        public void Init(Transform transform)
        {
            _btnLogin = transform.Find("OkSets/OkButton").GetComponent<SolvodexUISimpleButton>();
            _btnLogin.OnClick = OnClickConfirm;

            _displayText = transform.Find("OkSets/TextSuccess").GetComponent<SolvodexUIText>();
        }

        /// <summary>
        /// Only register, login and password retrieval set a text; any other type keeps the
        /// previous text but is still stored for OnClickConfirm.
        /// </summary>
        public void OnConfirmString(WindowType winType)
        {
            _curwinType = winType;

            if (winType == WindowType.USER_REG)
            {
                DisplayText = LocalStrings.Instance().Get(51446);
            }
            else if (winType == WindowType.USER_LOGIN)
            {
                DisplayText = LocalStrings.Instance().Get(51447);
            }
            else if (winType == WindowType.USER_FINDPASSWD)
            {
                DisplayText = LocalStrings.Instance().Get(51448);
            }
        }

        /// <summary>
        /// Register and password retrieval continue to the login window, a finished login leaves
        /// through the launcher, and any other value does nothing.
        /// </summary>
        void OnClickConfirm()
        {
            switch (_curwinType)
            {
                case WindowType.USER_REG:
                    ActiveWindow(WindowType.USER_LOGIN);
                    break;
                case WindowType.USER_LOGIN:
                    LauncherApp.Instance.TryReturnToLastPage();
                    break;
                case WindowType.USER_FINDPASSWD:
                    ActiveWindow(WindowType.USER_LOGIN);
                    break;
            }
        }
    }
}
