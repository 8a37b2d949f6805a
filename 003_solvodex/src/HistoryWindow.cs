/*
 * Loads the list of recently watched videos from MyRecentFile.xml in the user data folder, shows
 * it page by page in the child HistoryItem slots, and writes it back on Close. In normal mode,
 * clicking an item opens a video info popup and logs an event. In edit mode, which either button
 * toggles, clicking an item deletes that entry from the in-memory list. _videonum and _pagecount
 * have to be recomputed whenever the list changes, because UpdateContet pages by them. An empty
 * list shows a placeholder text in the middle slot.
 */
using System.Collections.Generic;
using System.IO;
using solvodex;
using UnityEngine;

public class HistoryWindow : PosterWindow {
    public GameObject objVideoInfo;
    /// <summary>
    /// Set in Start; Close saves the list back to this same path.
    /// </summary>
    private string _filePathFavo = string.Empty;
    private List<SourceItem> _itemFavoArr;
    private PageTurn _pageturn;
    private HistoryItem[] _apps;
    private int _curpage;
    private int _pagecount;
    private int _videonum;
    private bool m_bEditMode;
    private SolvodexUISimpleButton _delButton;
    private SolvodexUISimpleButton _normalButton;
    private SolvodexUIText _textPageCount;
    private SolvodexUIRawImage _imageRight;
    protected override void Start() {
        base.Start();
        this._filePathFavo = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "MyRecentFile.xml");
        if (File.Exists(this._filePathFavo)) {
            // If the load result is not a List<SourceItem>, the 'as' cast gives null and the check
            // below puts an empty list in its place.
            this._itemFavoArr = XmlSerializer.LoadFromXml(this._filePathFavo, typeof(List<SourceItem>)) as List<SourceItem>;
        }
        if (this._itemFavoArr == null) {
            this._itemFavoArr = new List<SourceItem>();
        }
        // Only active child slots are found, and their count is the page size.
        this._apps = base.GetComponentsInChildren<HistoryItem>();
        this._pageturn = base.GetComponentInChildren<PageTurn>();
        this._pageturn.OnPage = new PageTurn.OnPageDelegate(this.OnChangePage);
        this._videonum = this._itemFavoArr.Count;
        // For example, 12 entries and 5 slots give 3 pages.
        this._pagecount = this.CalcPageCount(this._videonum, this._apps.Length);
        this._curpage = 0;
        this.m_bEditMode = false;
        this._delButton = base.transform.Find("EditButton").GetComponent<SolvodexUISimpleButton>();
        this._delButton.OnClick = new SolvodexUISimpleButton.OnClickDelegate(this.OnClickEditMode);
        this._delButton.LabelText = LocalStrings.Instance().Get(0xc8e0);
        this._imageRight = base.transform.Find("RightImage").GetComponent<SolvodexUIRawImage>();
        this._normalButton = base.transform.Find("NoEditButton").GetComponent<SolvodexUISimpleButton>();
        this._normalButton.OnClick = new SolvodexUISimpleButton.OnClickDelegate(this.OnClickEditMode);
        // The window starts in normal mode, so only NoEditButton is visible.
        this._delButton.gameObject.SetActive(false);
        this._imageRight.gameObject.SetActive(false);
        this._normalButton.gameObject.SetActive(true);
        this._textPageCount = base.transform.Find("TextPage").GetComponent<SolvodexUIText>();
        this._textPageCount.TextString = "0/0";
        this.UpdateContet(0);
    }

    protected override void Update() {
        base.Update();
    }

    private void OnClickEditMode() {
        // Both buttons are wired to this handler, so either one flips the mode. The current page
        // is then redrawn so the slots switch between Compose and ComposeEditMode.
        this.m_bEditMode = !this.m_bEditMode;
        if (this.m_bEditMode) {
            this._delButton.gameObject.SetActive(true);
            this._imageRight.gameObject.SetActive(true);
            this._normalButton.gameObject.SetActive(false);
        } else {
            this._delButton.gameObject.SetActive(false);
            this._imageRight.gameObject.SetActive(false);
            this._normalButton.gameObject.SetActive(true);
        }
        this.UpdateContet(this._curpage);
    }

    private void OnClick(SourceItem data) {
        if (data != null) {
            if (!this.m_bEditMode) {
                // The request URL is built from the configured prefix plus the item's Id.
                string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.videocatalog.example/rom/getMovieInfo?id=" + data.Id;
                base.transform.GetComponentInParent<LauncherApp>().OpenPopupVideoInfo(this.objVideoInfo, url, null);
                SolvodexJNI.OnEvent("history", data.Name);
            } else {
                // Only the first entry whose Id matches is removed.
                for (int i = 0; i < this._itemFavoArr.Count; i++) {
                    SourceItem item = this._itemFavoArr[i];
                    if (data.Id == item.Id) {
                        this._itemFavoArr.RemoveAt(i);
                        this._videonum = this._itemFavoArr.Count;
                        this._pagecount = this.CalcPageCount(this._videonum, this._apps.Length);
                        // Steps back a page when the deletion emptied the last one. With 5 slots
                        // and 6 entries on page 1, deleting one leaves 5 entries and 1 page, so
                        // _curpage 1 becomes 0.
                        if ((this._curpage == this._pagecount) && (this._curpage > 0)) {
                            this._curpage--;
                        }
                        break;
                    }
                }
                // The page is redrawn even when no entry matched.
                this.UpdateContet(this._curpage);
            }
        }
    }

    private void OnChangePage(int index) {
        if ((index == 1) && (this._curpage < (this._pagecount - 1))) {
            this._curpage++;
        } else if (((index == -1) && (this._curpage > 0)) && (this._curpage > 0)) {
            this._curpage--;
        }
        if ((this._curpage < this._pagecount) && (this._curpage >= 0)) {
            this.UpdateContet(this._curpage);
        }
    }

    private int CalcPageCount(int itemCount, int pageSize) {
        int num = itemCount / pageSize;
        return (((itemCount % pageSize) != 0) ? (num + 1) : num);
    }

    private void UpdateContet(int page) {
        // An empty list skips this block; the block below draws that case.
        if (((0 <= page) && (page < this._pagecount)) && (this._itemFavoArr.Count > 0)) {
            // Shows the page one-based, e.g. "2/3".
            this._textPageCount.TextString = (page + 1) + "/" + this._pagecount;
            for (int i = 0; i < this._apps.Length; i++) {
                int index = i + (this._apps.Length * page);
                if (index < this._videonum) {
                    SourceItem item = this._itemFavoArr[index];
                    // This rewrites the path prefix on the stored item itself, so the changed path
                    // is also written out on Close.
                    item.thumbnail = item.thumbnail.Replace("/storage/emulated/0", "/sdcard");
                    this._apps[i].itemData = item;
                    this._apps[i].OnClick = new HistoryItem.OnClickDelegate(this.OnClick);
                    if (this.m_bEditMode) {
                        this._apps[i].ComposeEditMode();
                    } else {
                        this._apps[i].Compose();
                    }
                } else {
                    this._apps[i].itemData = null;
                    this._apps[i].ComposeEmpty();
                }
            }
        }
        // Empty list: _pagecount is 0, so the text reads "0/0". The middle slot (Length >> 1, e.g.
        // slot 2 of 5) gets the placeholder text and all the other slots are cleared.
        if ((page == 0) && (this._itemFavoArr.Count == 0)) {
            this._textPageCount.TextString = page + "/" + this._pagecount;
            int num2 = this._apps.Length >> 1;
            for (int j = 0; j < this._apps.Length; j++) {
                if (num2 != j) {
                    this._apps[j].itemData = null;
                    this._apps[j].ComposeEmpty();
                } else {
                    this._apps[j].itemData = null;
                    this._apps[j].NonText = LocalStrings.Instance().Get(0xc8d8);
                    this._apps[j].ComposeDefault();
                }
            }
        }
    }

    public override void Close(Window.OnClosedDelegate onClosed) {
        base.Close(onClosed);
        // Saves after the base close, including any deletions and thumbnail path rewrites made
        // during this session.
        XmlSerializer.SaveToXml(this._filePathFavo, this._itemFavoArr, typeof(List<SourceItem>), string.Empty);
    }
}
