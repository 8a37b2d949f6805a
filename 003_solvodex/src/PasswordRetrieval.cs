/*
 * Password-reset step of the user flow. AfterInputAllInformation builds a request from the phone
 * number, auth code and encrypted password, then sends it with ParsePasswdJson as the callback.
 * The header's retStatus in the reply decides the outcome. A 200 opens the find-password confirm
 * window on the parent UserManagerController; any other status shows the server's retMessage as an
 * input tip.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

    public class PasswordRetrieval : UserManagerBase
    {
        /// <summary>
        /// Returns the string index the input manager uses for each step; any step not listed
        /// returns 0.
        /// </summary>
        protected override int GetInputManagerStringIndex(InputType step)
        {
            int stringIndex = 0;

            switch (step)
            {
                case InputType.EN_NICKNAME:
                    {
                        stringIndex = 51451;
                        break;
                    }
                case InputType.EN_AUTHCODE:
                    {
                        stringIndex = 51438;
                        break;
                    }
                case InputType.EN_PASSWORD:
                    {
                        stringIndex = 51452;
                        break;
                    }
                default:
                    break;
            }

            return stringIndex;
        }
        protected override void AfterInputAllInformation()
        {
            string strRetrieveUrl = "https://passport.vendor.example/api/user/findpassword?";

            strRetrieveUrl += "mobile=";
            strRetrieveUrl += _cellnumber;

            strRetrieveUrl += "&code=";
            strRetrieveUrl += _authcode;

            strRetrieveUrl += "&password=";

            // _password is replaced by its encrypted form. EscapeURL then keeps reserved
            // characters in that text from breaking the query string.
            _password = TripleDESCSPEncrypt.EncryptPassword(_password);
            strRetrieveUrl += WWW.EscapeURL(_password);

            SendHttpRequest(strRetrieveUrl, ParsePasswdJson);
        }
        void ParsePasswdJson(string jsonData)
        {
            // An empty reply is only logged; no tip is shown.
            if (string.IsNullOrEmpty(jsonData))
            {
                Debug.Log("json data is null");
                return;
            }

            Debug.Log("ParsePasswdJson JsonData: " + jsonData);
            Dictionary<string, object> resDict = Json.Deserialize(jsonData) as Dictionary<string, object>;

            if (resDict != null && resDict.ContainsKey("header"))
            {
                Dictionary<string, object> dictHeader = resDict["header"] as Dictionary<string, object>;
                if (dictHeader.ContainsKey("retStatus"))
                {
                    // The status is compared as text, so a numeric 200 from the JSON parser also
                    // matches after ToString.
                    if (!(dictHeader["retStatus"].ToString().Equals("200")))
                    {
                        string tips = dictHeader["retMessage"].ToString();
                        _inputManager.showTipsAccordingToInput(tips);
                        Debug.Log("ParseAuthcode failed, retStatus: " + dictHeader["retStatus"].ToString());

                    }
                    else
                    {
                        ((UserManagerController)GetComponentInParent(typeof(UserManagerController))).ShowConfirmWindow(UserManagerController.WindowType.USER_FINDPASSWD);
                    }
                }
            }
        }
    }
