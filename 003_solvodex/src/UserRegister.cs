/*
 * Completes registration after the base form has collected a phone number, a server-checked code
 * and a valid password. It encrypts the password and sends all three to the register endpoint. On
 * an accepted reply it stores the account on the device and opens the confirmation panel. It also
 * supplies the prompt string index for each step.
 */
using UnityEngine;

public class UserRegister : UserManagerBase
{
    protected override void AfterInputAllInformation()
    {
        string url = "https://passport.example/api/user/register?";
        url += "mobile=";
        url += _cellnumber;

        url += "&code=";
        url += _authcode;

        url += "&password=";
        // Overwrites _password with its encrypted form, so SaveUserAccout later stores that form
        // and not the typed text; the result is escaped because it goes into the query string.
        _password = TripleDESCSPEncrypt.EncryptPassword(_password);
        url += WWW.EscapeURL(_password);

        SendHttpRequest(url, new OnStringResoucedLoaded(ParseRegReturnJson));
    }

    /// <summary>
    /// A status other than "200" shows the server's retMessage and stays on the password step. On
    /// "200" the session and user ids are read from the body when present, the account is saved,
    /// and the confirmation panel opens for USER_REG.
    /// </summary>
    void ParseRegReturnJson(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            Debug.Log("json data is null");
            return;
        }

        Debug.Log("ParseRegReturnJson JsonData received, length: " + jsonData.Length);

        var jsonNode = MiniJSON.Json.Deserialize(jsonData) as System.Collections.Generic.Dictionary<string, object>;

        if (jsonNode != null && jsonNode.ContainsKey("header"))
        {
            var headerNode = jsonNode["header"] as System.Collections.Generic.Dictionary<string, object>;
            if (headerNode.ContainsKey("retStatus"))
            {
                if (headerNode["retStatus"].ToString() != "200")
                {
                    string tips = headerNode["retMessage"].ToString();

                    _inputManager.showTipsAccordingToInput(tips);

                    Debug.Log("ParseAuthcode failed, retStatus: " + headerNode["retStatus"].ToString() + " error info: " + tips);
                    return;
                }
                else
                {
                    if (jsonNode.ContainsKey("body"))
                    {
                        var bodyNode = jsonNode["body"] as System.Collections.Generic.Dictionary<string, object>;
                        if (bodyNode.ContainsKey("sessid"))
                        {
                            _sessionid = bodyNode["sessid"].ToString();
                        }

                        if (bodyNode.ContainsKey("userid"))
                        {
                            _userid = bodyNode["userid"].ToString();
                        }
                    }

                    SaveUserAccout();

                    transform.GetComponentInParent<UserManagerController>().ShowConfirmWindow(UserManagerController.WindowType.USER_REG);
                }
            }
        }
    }

    /// <summary>
    /// Maps each step to its prompt string; an unknown step returns 0.
    /// </summary>
    protected override int GetInputManagerStringIndex(InputType step)
    {
        int index = 0;

        if (step == InputType.EN_MOBILE)
        {
            index = 51437;
        }
        else if (step == InputType.EN_AUTHCODE)
        {
            index = 51438;
        }
        else if (step == InputType.EN_PASSWORD)
        {
            index = 51450;
        }

        return index;
    }

    /// <summary>
    /// Saves the phone number as both the nickname and the account, with the login flag set to
    /// false; _userid is whatever the reply provided, or null if the body lacked it.
    /// </summary>
    void SaveUserAccout()
    {
        SolvodexJNI.SaveIsLogin(false);
        SolvodexJNI.SaveNickName(_cellnumber);
        SolvodexJNI.SaveUserAccount(_cellnumber);
        SolvodexJNI.SavePassword(_password);
        SolvodexJNI.SaveUserId(_userid);
    }

}
