/*
 * Shows two localized text lines and, on the first touch, switches Wi-Fi on if it is off and posts
 * the HELLOWORLD_WINDOW guide-sequence message. bSendMessage then latches, so touches in later
 * frames post nothing more.
 */
using solvodex;
using UnityEngine;
using UnityEngine.UI;

public class HelloWorldWindow : PosterWindow {
    protected override void Start() {
        base.Start();
        Text component = base.transform.Find("Text1").GetComponent<Text>();
        component.text = LocalStrings.Instance().Get(0xc895);
        Text text2 = base.transform.Find("Text2").GetComponent<Text>();
        text2.text = LocalStrings.Instance().Get(0xc896);
    }

    protected override void Update() {
        base.Update();
        if ((Input.touchCount > 0) && !this.bSendMessage) {
            Debug.Log("touch Get");
            // WifiOnOff is called only when Wi-Fi is reported disabled, so a radio that is already
            // on is never touched.
            if (!SolvodexJNI.IsWifiEnable()) {
                SolvodexJNI.WifiOnOff();
            }
            GuideSequenceMessage message = new GuideSequenceMessage {
                messageID = MessageType.GUIDE_SEQUENCE,
                win = GuideSequence.HELLOWORLD_WINDOW
            };
            GUIMessageCenter.GetInstance().PostGUIMessage(message);
            this.bSendMessage = true;
        }
    }

    private bool bSendMessage;
}
