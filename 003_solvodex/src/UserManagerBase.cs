/*
 * Drives a step-by-step account form on a shared on-screen keyboard. The user enters a mobile
 * number, then a verification code that the server checks (skipped when logging in), then a
 * password. The current step is held in _currRegStep. Each keyboard completion goes to
 * OnInputCallback, which validates the entry and advances through SetCurrentType, while the back
 * key walks the steps backward. Server calls go through SendHttpRequest, which holds one request
 * at a time. Subclasses supply each step's prompt and the final action once the password passes.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public abstract class UserManagerBase : MonoBehaviour
{
    /// <summary>
    /// The numeric value selects the step's block of four icons in _icons, so EN_PASSWORD is 1 and
    /// EN_AUTHCODE is 2 even though the user reaches the code step before the password step.
    /// </summary>
    protected enum InputType
    {
        EN_MOBILE = 0,
        EN_PASSWORD = 1,
        EN_AUTHCODE = 2,
        // UserLogin and PasswordRetrieval name the first step (account / mobile number) this way.
        EN_NICKNAME = EN_MOBILE,
    }

    /// <summary>
    /// Decides which step the next keyboard entry belongs to; OnDisable resets it to the mobile
    /// step.
    /// </summary>
    private InputType _currRegStep = InputType.EN_MOBILE;
    private KeyboardManager _keyboardManager = null;
    private Texture[] _icons = null;

    /// <summary>
    /// Stays true until the first Update after enabling prepares the mobile step; OnDisable sets it
    /// again, so the form restarts each time it is shown.
    /// </summary>
    protected bool _bFirstRun = true;
    protected KeyboardInputManager _inputManager = null;
    /// <summary>
    /// Holds the request in flight, so that starting a new one can cancel it.
    /// </summary>
    protected ResourceManager.StringRequest _wwwReq = null;

    protected string _cellnumber = null;
    protected string _authcode = null;
    protected string _password = null;
    protected string _sessionid = null;
    protected string _userid = null;

    public delegate void OnStringResoucedLoaded(string result);

    /// <summary>
    /// Returns the LocalStrings index used as both the default text and the output text for a step.
    /// </summary>
    protected abstract int GetInputManagerStringIndex(InputType step);

    //call end
    protected abstract void AfterInputAllInformation();

    protected virtual void Start()
    {
        InitTexture();
    }

    protected virtual void OnEnable()
    {
        // Gets the keyboard through the parent UserManagerController and rebinds its completion
        // and back callbacks to this form, so the form enabled last receives the keyboard's input.
        _keyboardManager = transform.GetComponentInParent<UserManagerController>().KeyBoard;
        _keyboardManager.OnCompleteEntry = this.OnInputCallback;
        _keyboardManager.OnRetun = new KeyboardManager.ReturnCallback(OnClickBack);
    }

    protected virtual void Update()
    {
        // _inputManager is first assigned here, so the input and back handlers depend on one
        // Update having run after enabling; this block sets the completion-key icons, clears the
        // panel and shows the mobile prompt.
        if (_bFirstRun)
        {
            SwitchInputIcons(InputType.EN_MOBILE);
            int index = GetInputManagerStringIndex(InputType.EN_MOBILE);

            _inputManager = _keyboardManager.keyboardInputManager;
            _inputManager.ClearInputPanel();
            _inputManager.DefaultText = LocalStrings.Instance().Get(index);
            _inputManager.OutputText = LocalStrings.Instance().Get(index);
            _bFirstRun = false;
        }
    }

    /// <summary>
    /// Mirrors the forward order. From the mobile step it leaves to the button menu; from the code
    /// step it returns to mobile. From the password step it returns to mobile when logging in and
    /// to the code step otherwise.
    /// </summary>
    void OnClickBack()
    {
        if (_currRegStep == InputType.EN_MOBILE)
        {
            UserManagerController.ActiveWindow(UserManagerController.WindowType.USER_WIN_MANAGER);
        }
        else if (_currRegStep == InputType.EN_AUTHCODE)
        {
            SetCurrentType(InputType.EN_MOBILE);
        }
        else if (_currRegStep == InputType.EN_PASSWORD)
        {            
            //login password
            if (this is UserLogin)
            {
                SetCurrentType(InputType.EN_MOBILE);
            }
            else
            {
                //register password
                SetCurrentType(InputType.EN_AUTHCODE);
            }
        }
    }

    /// <summary>
    /// Stores the entered text for the current step and validates it. A failure shows the error tip
    /// and stays on the step. Success moves on from the mobile step, asks the server at the code
    /// step, or hands off to AfterInputAllInformation at the password step.
    /// </summary>
    void OnInputCallback(string value)
    {
        if (_currRegStep == InputType.EN_MOBILE)
        {
            _cellnumber = value;
            string errtext = string.Empty;
            if (!CheckMobileNum(ref errtext))
            {
                _inputManager.showTipsAccordingToInput(errtext);
            }
            else
            {
                AfterInputMobilePhone();
            }
        }
        else if (_currRegStep == InputType.EN_AUTHCODE)
        {
            _authcode = value;
            CheckAuthCode();
        }
        else if (_currRegStep == InputType.EN_PASSWORD)
        {
            _password = value;
            string errtext = string.Empty;
            if (!CheckPassword(ref errtext))
            {
                _inputManager.showTipsAccordingToInput(errtext);
            }
            else
            {
                AfterInputAllInformation();
            }
        }
    }

    /// <summary>
    /// Login goes straight to the password step. Other forms first ask the server to send a code,
    /// and the step changes only when that request reports success.
    /// </summary>
    void AfterInputMobilePhone()
    {
        //login password
        if (this is UserLogin)
        {
            SetCurrentType(InputType.EN_PASSWORD);
        }
        else
        {
            //register authcode
            QueryAuthCode(_cellnumber);
        }
    }

    /// <summary>
    /// Empty input fails on every form; the pattern check applies only to forms other than
    /// UserLogin, so a login account can be any non-empty text.
    /// </summary>
    bool CheckMobileNum(ref string errtext)
    {
        bool bResult = true;

        if (string.IsNullOrEmpty(_cellnumber))
        {
            bResult = false;
            errtext = LocalStrings.Instance().Get(51437);
        }
        else if (!(this is UserLogin))
        {
            // Requires eleven digits that start with 1 followed by 3 to 8: 13812345678 passes,
            // while 12812345678 and any ten-digit number fail.
            string regularText = "^[1][3-8]\\d{9}$";
            Regex ss = new Regex(regularText);
            if (ss.IsMatch(_cellnumber))
            {
                bResult = true;
            }
            else
            {
                bResult = false;
                errtext = LocalStrings.Instance().Get(51440);
            }
        }

        return bResult;
    }

    bool CheckPassword(ref string errtext)
    {
        bool bPasswordValid = true;

        if (_password.Length == 0)
        {
            bPasswordValid = false;
            errtext = LocalStrings.Instance().Get(51439);
        }
        else 
        {
            // Requires 8 to 20 ASCII letters or digits: "abc12345" passes, while "abc1234" (seven
            // characters) and "abc_12345" fail.
            Regex ps = new Regex("^[A-Za-z0-9]{8,20}$");
            if (ps.IsMatch(_password))
            {
                bPasswordValid = true;
            }
            else
            {
                bPasswordValid = false;
                errtext = LocalStrings.Instance().Get(51441);
            }
        }

        return bPasswordValid;
    }

    /// <summary>
    /// Rejects an empty code locally; otherwise it sends the phone number and code to the server
    /// and leaves the decision to advance to CheckAuthCodeValid.
    /// </summary>
    void CheckAuthCode()
    {
        if (string.IsNullOrEmpty(_authcode))
        {
            _inputManager.showTipsAccordingToInput(LocalStrings.Instance().Get(51438));
            return;
        }

        string url = "https://passport.example/api/user/checkSendCode?";
        url += "phone=";
        url += _cellnumber;
        url += "&vcode=";
        url += _authcode;

        SendHttpRequest(url, new OnStringResoucedLoaded(CheckAuthCodeValid));
    }
    /// <summary>
    /// The form advances to the password step only when tips is still empty at the end. Status
    /// "202" shows the server's own retMessage, and any other status except "200" shows a localized
    /// tip.
    /// </summary>
    void CheckAuthCodeValid(string jsonData)
    {
        string tips = string.Empty;

        if (string.IsNullOrEmpty(jsonData))
        {
            tips = LocalStrings.Instance().Get(51453);
        }

        var jsonNode = MiniJSON.Json.Deserialize(jsonData) as System.Collections.Generic.Dictionary<string, object>;

        if (jsonNode != null && jsonNode.ContainsKey("header"))
        {
            var headerNode = jsonNode["header"] as System.Collections.Generic.Dictionary<string, object>;
            if (headerNode.ContainsKey("retStatus"))
            {
                if (headerNode["retStatus"].ToString() == "202")
                {
                    tips = headerNode["retMessage"].ToString();                    
                }
                else if (headerNode["retStatus"].ToString() != "200")
                {
                    tips = LocalStrings.Instance().Get(51453);
                }                
            }
        }

        if (string.IsNullOrEmpty(tips))
        {
            SetCurrentType(InputType.EN_PASSWORD);
        }
        else
        {            
            _inputManager.showTipsAccordingToInput(tips);
        }
    }

    /// <summary>
    /// Asks the server to send a code, with type 1 for UserRegister and 2 for every other form; the
    /// reply goes to CheckAuthCodeQueryResult.
    /// </summary>
    void QueryAuthCode(string phone)
    {
        _cellnumber = phone;

        string url = "https://passport.example/api/user/getVerifyCode?";

        url += "mobile=";
        url += _cellnumber;

        url += "&type=";
        url += (this is UserRegister) ? "1" : "2";

        SendHttpRequest(url, new OnStringResoucedLoaded(CheckAuthCodeQueryResult));
    }

    /// <summary>
    /// An empty reply is only logged. Status "200" moves to the code step and shows a localized
    /// tip; any other status shows the server's retMessage and stays on the mobile step.
    /// </summary>
    void CheckAuthCodeQueryResult(string jsonData)
    {
        Debug.Log("CheckAuthCodeQueryResult");
        if (string.IsNullOrEmpty(jsonData))
        {
            Debug.Log("json data is null");
            return;
        }

        var jsonNode = MiniJSON.Json.Deserialize(jsonData) as System.Collections.Generic.Dictionary<string, object>;

        if (jsonNode != null && jsonNode.ContainsKey("header"))
        {
            var headerNode = jsonNode["header"] as System.Collections.Generic.Dictionary<string, object>;
            if (headerNode.ContainsKey("retStatus"))
            {
                if (headerNode["retStatus"].ToString() != "200")
                {
                    string tips = headerNode["retMessage"].ToString();
                    Debug.Log("Query AuthCode error is " + tips);
                    _inputManager.showTipsAccordingToInput(tips);
                    return;
                }
                else
                {
                    SetCurrentType(InputType.EN_AUTHCODE);
                    _inputManager.showTipsAccordingToInput(LocalStrings.Instance().Get(51444));
                }              
            }
        }
    }

    /// <summary>
    /// Sets the icons for the new step, then records the step, clears the panel and shows the
    /// subclass's prompt; the complete key is switched off on every step change.
    /// </summary>
    void SetCurrentType(InputType type)
    {
        SwitchInputIcons(type);
        
        _currRegStep = type;
        _inputManager.ClearInputPanel();
        int index = GetInputManagerStringIndex(type);
        _keyboardManager.SetCompleteBtnActive(false);
        _inputManager.DefaultText = LocalStrings.Instance().Get(index);
        _inputManager.OutputText = LocalStrings.Instance().Get(index);
    }

    /// <summary>
    /// Resets the form so that the next enable starts at the mobile step, with the first-frame
    /// setup in Update run again.
    /// </summary>
    protected virtual void OnDisable()
    {
        _bFirstRun = true;
        _currRegStep = InputType.EN_MOBILE;
    }

    /// <summary>
    /// Cancels the pending request, if there is one, before starting the next; the loader's second
    /// callback argument is dropped, and only the result text is passed on.
    /// </summary>
    protected void SendHttpRequest(string requestUrl, OnStringResoucedLoaded callback)
    {
        if (_wwwReq != null)
        {
            _wwwReq.Cancel();
        }
        
        _wwwReq = ResourceManager.Instance.LoadString(requestUrl, (result, ret) =>
        {
            
            callback(result);
        });
    }

    /// <summary>
    /// Loads twelve textures, four per step, in the layout SwitchInputIcons reads; the second and
    /// third slots of each step load the same texture.
    /// </summary>
    void InitTexture()
    {
        //3 steps with 4 icons for each step
        _icons = new Texture[12];

        //mobile
        _icons[0] = Resources.Load("windows/usermanager/btn_verification_n") as Texture2D;
        _icons[1] = Resources.Load("windows/usermanager/btn_verification_h") as Texture2D;
        _icons[2] = Resources.Load("windows/usermanager/btn_verification_h") as Texture2D;
        _icons[3] = Resources.Load("windows/usermanager/btn_verification_d") as Texture2D;
        //password need finish icon            
        _icons[4] = Resources.Load("windows/usermanager/btn_finish_n") as Texture2D;
        _icons[5] = Resources.Load("windows/usermanager/btn_finish_h") as Texture2D;
        _icons[6] = Resources.Load("windows/usermanager/btn_finish_h") as Texture2D;
        _icons[7] = Resources.Load("windows/usermanager/btn_finish_d") as Texture2D;
        //authcode confirm
        _icons[8] = Resources.Load("windows/usermanager/btn_confirm_n") as Texture2D;
        _icons[9] = Resources.Load("windows/usermanager/btn_confirm_h") as Texture2D;
        _icons[10] = Resources.Load("windows/usermanager/btn_confirm_h") as Texture2D;
        _icons[11] = Resources.Load("windows/usermanager/btn_confirm_d") as Texture2D;
    }

    void SwitchInputIcons(InputType type)
    {
        Texture[] iconArray = _keyboardManager.GetCompleteKeyTexture();
        // Step value times four gives the block start: EN_AUTHCODE (2) copies _icons[8] to
        // _icons[11], the confirm textures, into the array from GetCompleteKeyTexture.
        int n = (int)type * 4 + 0;
        int h = (int)type * 4 + 1;
        int p = (int)type * 4 + 2;
        int d = (int)type * 4 + 3;

        iconArray[0] = _icons[n];
        iconArray[1] = _icons[h];
        iconArray[2] = _icons[p];
        iconArray[3] = _icons[d];
    }
}
