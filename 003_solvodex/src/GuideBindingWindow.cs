/*
 * Fills a guide window's texts from localized strings, registers the device with a server by its
 * serial number, and shows the machine code that comes back. Start reads the serial through
 * SolvodexJNI, sends it as a query parameter through ResourceManager.LoadString, and
 * ParseMachineIdJsonData handles the reply. The button posts a GUIDE_SEQUENCE message that names
 * BINDING_WINDOW.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using solvodex;
using System.Collections.Generic;

public class GuideBindingWindow : PosterWindow
{
    SolvodexUIText textCode;
    /// <summary>
    /// Cached so the reply can be checked against this device's serial.
    /// </summary>
    string _serialno = string.Empty;
    protected override void Start()
    {
        base.Start();

        SolvodexUIText text = this.transform.Find("TitleText").GetComponent<SolvodexUIText>();
        text.TextString = LocalStrings.Instance().Get(51348);

        SolvodexUIText howto = this.transform.Find("HowToText").GetComponent<SolvodexUIText>();
        howto.TextString = LocalStrings.Instance().Get(51341);

        SolvodexUIText action1 = this.transform.Find("Action1Text").GetComponent<SolvodexUIText>();
        action1.TextString = LocalStrings.Instance().Get(51342);

        SolvodexUIText action2 = this.transform.Find("Action2Text").GetComponent<SolvodexUIText>();
        action2.TextString = LocalStrings.Instance().Get(51343);

        SolvodexUIText action3 = this.transform.Find("Action3Text").GetComponent<SolvodexUIText>();
        action3.TextString = LocalStrings.Instance().Get(51344);

        SolvodexUISimpleButton go = this.transform.Find("GoHomeButton").GetComponent<SolvodexUISimpleButton>();
        go.OnClick = new SolvodexUISimpleButton.OnClickDelegate(OnClickGo);
        go.LabelText = LocalStrings.Instance().Get(51345);

        textCode = this.transform.Find("BindCodeText").GetComponent<SolvodexUIText>();

        _serialno = GetSerialNo();
        {
            // The request completes through the callback, and the response code passed to it is
            // not examined before parsing.
            string url = "https://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vr-cloud.example/launcher/addMachine?" + "serialno=" + _serialno;
            ResourceManager.Instance.LoadString(url,
                delegate(string str, ResourceManager.HttpResponseCode ret)
                {
                    ParseMachineIdJsonData(str);
                });
        }
    }

    string GetSerialNo()
    {
        // Copied into a managed string before the native memory is released.
        IntPtr ser = SolvodexJNI.GetSerialNo();
        string serialno = Marshal.PtrToStringAnsi(ser);
        SolvodexJNI.ReleasePointerMemory(ser);

        return serialno;
    }
    void ParseMachineIdJsonData(string jsonData)
    {
        // A null or empty reply leaves the code text unchanged.
        if (string.IsNullOrEmpty(jsonData))
        {
            Debug.Log("binding window json data is null");
            return;
        }
        //response
        //{"header":{"appKey":null,"sign":null,"signMethod":null,"requestSn":null,"funCode":null,"pass":null,"timestamp":1450685645646,"retCode":null,"retMessage":null,"retStatus":"200"},"body":{"serialno":"XXXXXXXXXXXXXX","machinecode":"fdfdfgasffff234"}}
        var body = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
        // The machine code is shown only when header.retStatus is "200" and a body is present.
        if (body.ContainsKey("header"))
        {
            var header = body["header"] as Dictionary<string, object>;
            if (header.ContainsKey("retStatus") && header["retStatus"].ToString() == "200")
            {
                if (body.ContainsKey("body"))
                {
                    var response = body["body"] as Dictionary<string, object>;
                    if (response.ContainsKey("serialno"))
                    {
                        string sn = response["serialno"].ToString();
                        // A serialno that differs from this device's drops the reply, while a
                        // missing serialno does not.
                        if (_serialno != sn)
                        {
                            return;
                        }
                    }
                    if (response.ContainsKey("machinecode"))
                    {
                        textCode.TextString = response["machinecode"].ToString();
                        return;
                    }
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    void OnClickGo()
    {
        // Names this window in the message so the guide sequence can tell which step finished.
        GuideSequenceMessage msg = new GuideSequenceMessage();
        msg.messageID = MessageType.GUIDE_SEQUENCE;
        msg.win = GuideSequence.BINDING_WINDOW;
        GUIMessageCenter.GetInstance().PostGUIMessage(msg);
    }
}
