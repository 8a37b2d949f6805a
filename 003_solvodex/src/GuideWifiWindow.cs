/*
 * Shows the scanned Wi-Fi networks page by page during the guided setup and posts a guide-sequence
 * message to continue once a connection exists, or to skip. The base WifiManager supplies the
 * network list (_listItems, _wifinum) and calls RefreshListHandler when it changes, which
 * recomputes the page count and redraws page 0. PageTurn callbacks move _curpage, and UpdateContet
 * fills the fixed set of child WifiSettingItem slots from the list. A connection is noticed either
 * by polling the native status in Update or through a STATE_CONNECTED message, and _bSendMessage
 * makes sure the continue message is posted only once.
 */
using solvodex;
using UnityEngine;
using UnityEngine.UI;

public class GuideWifiWindow : WifiManager {
    public GameObject _loadingDialog;
    private SolvodexUISimpleButton _nextButton;
    private GameObject _popupLoadingWindow;
    private PageTurn _pageturn;
    private WifiSettingItem[] _wifiItems;
    private int _curpage;
    private int _pagecount;
    /// <summary>
    /// Latches after the first continue message and is never reset here, so at most one continue
    /// message is posted per instance.
    /// </summary>
    private bool _bSendMessage;

    protected override void Start() {
        base.Start();
        this._pageturn = base.GetComponentInChildren<PageTurn>();
        this._pageturn.OnPage = new PageTurn.OnPageDelegate(this.OnChangePage);
        this._nextButton = base.transform.Find("SkipButton").GetComponent<SolvodexUISimpleButton>();
        this._nextButton.OnClick = new SolvodexUISimpleButton.OnClickDelegate(this.OnClickSkip);
        this._nextButton.LabelText = LocalStrings.Instance().Get(0xc88b);
        Text component = base.transform.Find("TextTitle").GetComponent<Text>();
        component.text = LocalStrings.Instance().Get(0xc88a);
    }

    protected override void Update() {
        base.Update();
        // Polls the native connection status every frame: status 1 triggers the continue message,
        // but only while _isConnnecting is false and nothing has been sent yet.
        if ((SolvodexJNI.GetConnectStatus() == 1) && !this._isConnnecting && !this._bSendMessage) {
            this.SendContinueMsg();
        }
    }

    private void SendContinueMsg() {
        if (!this._bSendMessage) {
            // The popup must be closed before _isConnnecting is cleared, because ShowLoadingDialog
            // does nothing unless _isConnnecting is true; in the other order the popup would stay
            // open.
            this.ShowLoadingDialog(false);
            this._isConnnecting = false;
            Debug.Log("send message GUIDEWIFI_WINDOW_CONTINUE");
            GuideSequenceMessage message = new GuideSequenceMessage {
                messageID = MessageType.GUIDE_SEQUENCE,
                win = GuideSequence.GUIDEWIFI_WINDOW_CONTINUE
            };
            GUIMessageCenter.GetInstance().PostGUIMessage(message);
            this._bSendMessage = true;
        }
    }

    private void OnChangePage(int index) {
        // index is +1 for the next page and -1 for the previous one, and the page stays inside
        // 0.._pagecount-1. With 3 pages and _curpage 2, a +1 leaves it at 2 and page 2 is simply
        // redrawn.
        if ((index == 1) && (this._curpage < (this._pagecount - 1))) {
            this._curpage++;
        } else if (((index == -1) && (this._curpage > 0)) && (this._curpage > 0)) {
            this._curpage--;
        }
        // With an empty list _pagecount is 0, so this fails and nothing is drawn.
        if ((this._curpage < this._pagecount) && (this._curpage >= 0)) {
            this.UpdateContet(this._curpage);
        }
    }

    private void OnClickSkip() {
        GuideSequenceMessage message = new GuideSequenceMessage {
            messageID = MessageType.GUIDE_SEQUENCE,
            win = GuideSequence.GUIDEWIFI_WINDOW_SKIP
        };
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
    }

    private void ShowLoadingDialog(bool bShow) {
        // Acts only while a connection attempt is in progress, and opens no popup while a password
        // window is showing or a popup already exists.
        if (this._isConnnecting) {
            if (bShow) {
                if ((this._popupLoadingWindow == null) && (this._inputPSWWindow == null)) {
                    this._popupLoadingWindow = base.transform.GetComponentInParent<LauncherApp>().OpenModalPopup(this._loadingDialog, false, null);
                }
            } else if (this._popupLoadingWindow != null) {
                base.transform.GetComponentInParent<LauncherApp>().ClosePopup(this._popupLoadingWindow, null, false);
                this._popupLoadingWindow = null;
            }
        }
    }

    private void UpdateContet(int page) {
        // When the page is out of range or the list is empty, the slots are left as they were.
        if (((0 <= page) && (page < this._pagecount)) && (this._listItems.Count > 0)) {
            for (int i = 0; i < this.wifiItems.Length; i++) {
                // Slot i on page p shows list entry i + slots * p. With 4 slots, page 2 covers
                // entries 8 to 11, and any entry at or beyond _wifinum gets ComposeDefault
                // instead.
                int index = i + (this.wifiItems.Length * page);
                if (index < this._wifinum) {
                    WifiItemData wifiItemData = new WifiItemData();
                    WIFI_ITEM wifi_item = this._listItems[index];
                    wifiItemData.name = wifi_item.ssid;
                    wifiItemData.capabilities = wifi_item.capabilities;
                    // A state other than 0, 1 or 2 leaves the state text at its WifiItemData
                    // default.
                    if (wifi_item.state == 1) {
                        wifiItemData.state = LocalStrings.Instance().Get(0xc7a3);
                    } else if (wifi_item.state == 0) {
                        wifiItemData.state = LocalStrings.Instance().Get(0xc8d1);
                    } else if (wifi_item.state == 2) {
                        wifiItemData.state = LocalStrings.Instance().Get(0xc8d0);
                    }
                    wifiItemData.icon = "windows/wifi/" + base.GetWifiStateIcon(wifi_item.capabilities, wifi_item.RSSI);
                    this.wifiItems[i].WifiItemData = wifiItemData;
                    this.wifiItems[i].OnClick = new WifiSettingItem.OnClickDelegate(this.OnItemClick);
                    this.wifiItems[i].Compose();
                } else {
                    this.wifiItems[i].ComposeDefault();
                }
            }
        }
    }

    protected override void WifiStateChangedHandler(MessageWifiStatus msg) {
        WifiActions state = (WifiActions) msg.state;
        if (state == WifiActions.STATE_CONNECTED) {
            this.SendContinueMsg();
        }
        // Shows the loading popup only for a connect request that was ignored because a connection
        // was already in progress; an authentication failure below closes it again.
        if ((state == WifiActions.STATE_CONNECT_IGNORED_ISCONNECTING) && this._isConnnecting) {
            this.ShowLoadingDialog(true);
        }
        if ((state == WifiActions.STATE_AUTH_FAILED) && this._isConnnecting) {
            this.ShowLoadingDialog(false);
        }
    }

    protected override void ClearList() {
        for (int i = 0; i < this.wifiItems.Length; i++) {
            this.wifiItems[i].WifiItemData = new WifiItemData();
        }
    }

    protected override void RefreshListHandler() {
        // On every list refresh the page count is recomputed and the view goes back to the first
        // page.
        this._pagecount = this.CalcPageCount(this._wifinum, this.wifiItems.Length);
        this._curpage = 0;
        this.UpdateContet(0);
    }

    private int CalcPageCount(int itemCount, int pageSize) {
        // Ceiling division: 10 items in 4 slots gives 2 remainder 2, so 3 pages; 8 items give
        // exactly 2. pageSize must be nonzero.
        int num = itemCount / pageSize;
        return (((itemCount % pageSize) != 0) ? (num + 1) : num);
    }

    public override void Close(Window.OnClosedDelegate onClosed) {
        base.Close(onClosed);
        // Closes the loading popup after the base close; like every call to ShowLoadingDialog,
        // this only happens while _isConnnecting is true.
        this.ShowLoadingDialog(false);
    }

    private WifiSettingItem[] wifiItems {
        get {
            if (this._wifiItems == null) {
                // Found once and cached. Inactive children are included (true), so hidden slots
                // still count toward the page size.
                this._wifiItems = base.GetComponentsInChildren<WifiSettingItem>(true);
            }
            return this._wifiItems;
        }
    }
}
