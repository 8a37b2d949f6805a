/*
 * Lists the .srt files found next to the current video and shows the chosen one in time with
 * playback. On enable, SubtitleBrowser searches on a worker thread, which posts REMOTE_SRT_FOUND;
 * the handler fills srtNames, sizes the list and reloads the EnhancedScroller, which pulls rows
 * through GetCellView. Clicking a SubtitleShorthandItem hands its path to SubtitleParser, whose
 * coroutine waits for the video and the SRTParser. It then shows the block for the current play
 * time. SRTParser consumes blocks from the front of its list as time passes and restores them from
 * a backup after a seek.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;

using solvodex;
using System.Threading;
using System.IO;
using System.Net;

//--------------------------字幕显示--------------------------//
public class SubtitleBrowser : MonoBehaviourSingleton<SubtitleBrowser>, IEnhancedScrollerDelegate
{
    public EnhancedScroller myScroller;
    public EnhancedScrollerCellView SubtitleItemObj;
    /// <summary>
    /// A single shared label that shows the highlighted row's full name on top of that row.
    /// </summary>
    public SolvodexUISpriteButton SubtitleDetailItem;
    SubtitleShorthandItem _currentHighlightItem;
    /// <summary>
    /// Set from the scroller's scrolling event; read here and by each row's OnPointerEnter to keep
    /// the detail label hidden while the list moves.
    /// </summary>
    [HideInInspector]
    public bool isScrolling = false;

    /// <summary>
    /// Setting the item repositions and refills the detail label at once; only this class can read
    /// it back.
    /// </summary>
    public SubtitleShorthandItem CurrentHighlightItem
    {
        private get
        {
            return _currentHighlightItem;
        }
        set
        {
            _currentHighlightItem = value;
            ShowDetailItem();
        }
    }

    /// <summary>
    /// Holds file names only, the text after the last "/". It stays null until a search returns
    /// files, so GetNumberOfCells reports 0 until then.
    /// </summary>
    string[] srtNames;
    void OnEnable()
    {
        // Registered before the search thread starts, so the result message already has a handler.
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.REMOTE_SRT_FOUND, OnSrtPathsFound);
        TryGetSubtilePath();

        StartCoroutine(RefreshMaterialZTest());
    }
    IEnumerator RefreshMaterialZTest()
    {
        // Waits for the end of the frame, then sets ZTest Always on every element under the
        // scroller.
        yield return new WaitForEndOfFrame();
        SolvodexUIUtils.SetEachZTestMode(myScroller.gameObject, GUIZTestMode.Always);
    }

    void Start()
    {
        // From here on the scroller asks this class for row counts, sizes and views.
        myScroller.Delegate = this;
        myScroller.scrollerScrollingChanged += ScrollingChanged;
    }

    void ScrollingChanged(EnhancedScroller scroller, bool _isScrolling)
    {
        isScrolling = _isScrolling;
        // The label hides while the list scrolls and returns through ShowDetailItem once scrolling
        // stops.
        if (_isScrolling)
            SubtitleDetailItem.gameObject.SetActive(false);
        else
        {
            ShowDetailItem();
        }
    }

    void ShowDetailItem()
    {
        // Nothing shows until a row has been hovered at least once.
        if (CurrentHighlightItem == null) { return; }

        if (!isScrolling)
            SubtitleDetailItem.gameObject.SetActive(true);
        SubtitleDetailItem.LabelText = CurrentHighlightItem.SubtitleFullName;
        // The label sits on the row, is as wide as the full name and as tall as the row.
        SubtitleDetailItem.transform.position = CurrentHighlightItem.transform.position;
        SubtitleDetailItem.rectTransform.sizeDelta = new Vector2(CurrentHighlightItem.SubtitleFullLength, CurrentHighlightItem.originHeight);
    }



    public void TryGetSubtilePath()
    {
        // The video source is read from prefs and decoded; only local or LAN-shared sources lead
        // to a search.
        string sdSrc = StringFormat.DeCodeURL(PlayerPrefs.GetString("SDSource"));

        if (!string.IsNullOrEmpty(sdSrc))
        {
            if (FileUtils.IsLocalFile(sdSrc) || FileUtils.IsLANSharingFile(sdSrc))
            {
                // A non-null thread means a search is still running; OnSrtPathsFound clears it, so
                // re-enabling during a search starts no second one.
                if (findSrtThread == null)
                {
                    findSrtThread = new Thread(() => FindSRTFiles(sdSrc));
                    findSrtThread.Start();
                }
            }

        }

    }




    Thread findSrtThread;
    string subtitleFoldPath;
    /// <summary>
    /// Runs on a worker thread. A LAN video yields at most one file, with the same base name and a
    /// .srt extension. A local video yields every .srt file in its folder. Any other source leaves
    /// the result null, and a message is posted in every case.
    /// </summary>
    void FindSRTFiles(string videoPath)
    {
        string[] foundSrtFiles=  null;
        if (FileUtils.IsLANSharingFile(videoPath))
        {
            // The folder keeps its trailing slash, e.g. "/movies/a.mp4" gives "/movies/".
            subtitleFoldPath = videoPath.Substring(0, videoPath.LastIndexOf("/") + 1);

            // Swaps the extension, e.g. "/movies/a.mp4" is checked as "/movies/a.srt".
            if (FileUtils.FileExists(videoPath.Substring(0, videoPath.LastIndexOf(".")) + ".srt"))
            {
                foundSrtFiles = new string[] { videoPath.Substring(0, videoPath.LastIndexOf(".")) + ".srt" };
            }
        }
        else if (FileUtils.IsLocalFile(videoPath))
        {
            subtitleFoldPath = videoPath.Replace("file://", string.Empty);
            subtitleFoldPath = subtitleFoldPath.Substring(0, subtitleFoldPath.LastIndexOf("/") + 1);

            foundSrtFiles = System.IO.Directory.GetFiles(subtitleFoldPath, "*.srt");
        }


        SrtFoundMessage srtMessage = new SrtFoundMessage(foundSrtFiles, MessageType.REMOTE_SRT_FOUND);
        GUIMessageCenter.GetInstance().PostGUIMessage(srtMessage);
    }


    void OnSrtPathsFound(MessageBase foundMessage)
    {
        // Cleared so a later TryGetSubtilePath can start a new search.
        findSrtThread = null;
        string[] srtPaths = ((SrtFoundMessage)foundMessage).SrtPaths;

        if (srtPaths != null && srtPaths.Length > 0)
        {
            srtNames = new string[srtPaths.Length];
            for (int i = 0; i != srtPaths.Length; i++)
            {
                // Keeps only the part after the last "/", e.g. "/movies/a.srt" becomes "a.srt".
                int NamePosition = srtPaths[i].LastIndexOf("/") + 1;
                string n = srtPaths[i].Substring(NamePosition, srtPaths[i].Length - NamePosition);
                srtNames[i] = n;
            }

            // The scroller's own label is hidden when files exist and shown when none were found.
            myScroller.GetComponent<SolvodexUISpriteButton>().Label.Enabled = false;

            // Gives 14 plus 78 per file, capped at 404, e.g. 3 files give 248; from 5 files on the
            // cap applies.
            int height = 14 + 78 * srtNames.Length;
            int maxHeight = 404;
            height = height >= maxHeight ? maxHeight : height;
            myScroller.GetComponent<RectTransform>().sizeDelta = new Vector2(238, height);

            myScroller.ReloadData();
        }
        else
        {
            myScroller.GetComponent<SolvodexUISpriteButton>().Label.Enabled = true;
        }

    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Rows come from the scroller's pool; the index check keeps a stale dataIndex from reading
        // past srtNames.
        SubtitleShorthandItem cellView = scroller.GetCellView(SubtitleItemObj) as SubtitleShorthandItem;
        if (cellView != null && srtNames.Length > dataIndex)
        {
            cellView.SubtitleName = srtNames[dataIndex];


            // The full text width is measured after the name is set and never drops below the row
            // width; ShowDetailItem uses it to size the label.
            float length = StringFormat.GetTextLength(cellView.SubtitleTextLayer);
            length = length >= cellView.originWidth ? length : cellView.originWidth;
            cellView.SubtitleFullLength = length;

            cellView.SubtitleFullName = srtNames[dataIndex];
            // The path is rebuilt from the searched folder and the bare name, so the click handler
            // gets a full path for both local and LAN files.
            cellView.SubtitleFullPath = subtitleFoldPath + srtNames[dataIndex];
            // The visible row text is the name cut down to fit the row's rect.
            cellView.SubtitleShorthandName = StringFormat.truncateText(cellView.SubtitleTextLayer, cellView.rectTransform);

        }
        return cellView;
    }


    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has a fixed size of 80.
        return 80;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {

        if (srtNames != null)
        {
            return srtNames.Length;
        }
        else
        {
            return 0;
        }
    }

    void OnDisable()
    {
        // Hides the detail label so it does not remain visible after the list is disabled.
        SubtitleDetailItem.gameObject.SetActive(false);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.REMOTE_SRT_FOUND, OnSrtPathsFound);
    }

    void OnDestroy()
    {
        // Removes the scrolling handler that Start added.
        myScroller.scrollerScrollingChanged -= ScrollingChanged;
    }



}




/// <summary>
/// Writes the current subtitle into the Text component on this object, once per frame, while a
/// subtitle is on.
/// </summary>
public class SubtitleParser : MonoBehaviourSingleton<SubtitleParser>
{

    private SRTParser _srtParser;

    private Text SubtitlePanel;

    string currentLoadedSrtPath = string.Empty;

    public void TurnOnSubtitle(string srtPath)
    {
        // A repeat request for the loaded path is ignored; TurnOffSubtitle clears the path so it
        // can be turned on again.
        if (currentLoadedSrtPath == srtPath) return;

        SubtitlePanel = transform.GetComponent<Text>();
        SubtitlePanel.enabled = true;

        // After a seek the current parser reloads its list from the backup, because
        // GetSubtitleByTime has already removed the blocks that were passed.
        MonoBehaviourSingleton<VideoPlayer>.Instance._OnSeekComplete += () =>
        {
            if (_srtParser != null)
                _srtParser.ResumeSubtitle();
        };

        StartCoroutine(Begin(srtPath));
    }

    public void TurnOffSubtitle()
    {
        SubtitlePanel = transform.GetComponent<Text>();
        SubtitlePanel.enabled = false;
        // Stopping coroutines ends the Begin loop; the path is cleared so the same file can be
        // turned on again.
        StopAllCoroutines();
        currentLoadedSrtPath = string.Empty;
    }



    public IEnumerator Begin(string srtPath)
    {
        // The path is recorded first, so a TurnOnSubtitle call for it during loading is ignored.
        currentLoadedSrtPath = srtPath;
        SubtitlePanel.text = string.Empty;
        // A LAN file finishes loading later on another thread, so the loop below waits on InitDone
        // rather than assuming the data is there.
        _srtParser = new SRTParser(srtPath);

        SubtitleBlock lastSubtitle = null;

        while (true)
        {
            // Waits a frame at a time until the video is ready and the file is parsed.
            if ((!MonoBehaviourSingleton<VideoPlayer>.Instance.IsReady) || (!_srtParser.InitDone))
            {
                yield return null;
                continue;
            }

            SubtitleBlock currentSubtitle = _srtParser.GetSubtitleByTime(MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s);
            if (currentSubtitle != null)
            {
                //subtitle show logic
                if (!currentSubtitle.Equals(lastSubtitle))
                {
                    lastSubtitle = currentSubtitle;
                    SubtitlePanel.text = currentSubtitle.Content;
                }

                yield return null;
            }
            else
            {
                // A null result means every block has ended, so the panel is cleared and the loop
                // keeps waiting in case a seek restores the list.
                SubtitlePanel.text = string.Empty;
                lastSubtitle = null;
                yield return null;
            }
        }
    }
}

/// <summary>
/// Parses SRT text into SubtitleBlocks and serves them by play time from a list that shrinks from
/// the front, with a backup copy for restoring.
/// </summary>
public class SRTParser
{
    /// <summary>
    /// Set only at the end of LoadSrt, so it stays false if the content came back null.
    /// </summary>
    public bool InitDone = false;

    public SRTParser(string srtFilePath)
    {
        string[] _srtContent = null;

        // LAN files are read on a worker thread, with the result arriving by message; local files
        // are read and parsed synchronously in the constructor.
        if (FileUtils.IsLANSharingFile(srtFilePath))
        {
            GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.REMOTE_SRT_READED, OnRemoteSrtLoaded);
            Thread readSrtThread = new Thread(() => SetContentLine(srtFilePath));
            readSrtThread.Start();
        }
        else
        {
            _srtContent = File.ReadAllLines(srtFilePath);
            LoadSrt( _srtContent);
        }
    }

    /// <summary>
    /// 恢复备份，由于移动到一半的时候无法取回从前播过的字幕，所以备份以后直接读备份。备份是干净的。
    /// 为了不让备份变脏，每次复制临时字幕都直接复制备份。
    /// </summary>
    public void ResumeSubtitle()
    {
        _subtitles = null;
        _subtitles = new List<SubtitleBlock>(_subtitlesBackup);
    }

    void SetContentLine(string srtFilePath)
    {
        string[] _srtContent = null;
        // Reads the whole response line by line on the worker thread, then posts all the lines in
        // one message.
        WebRequest req = WebRequest.Create(srtFilePath);
        Stream stream = req.GetResponse().GetResponseStream();
        StreamReader sr = new StreamReader(stream);
        List<string> contentList = new List<string>();
        string line = string.Empty;
        while ((line = sr.ReadLine())!=null)
        {
            contentList.Add(line);
        }
        _srtContent = contentList.ToArray();
        RemoteSrtReadMessage srtMessage = new RemoteSrtReadMessage(_srtContent, MessageType.REMOTE_SRT_READED);
        GUIMessageCenter.GetInstance().PostGUIMessage(srtMessage);

    }

    void OnRemoteSrtLoaded(MessageBase message)
    {
        RemoteSrtReadMessage srtMessage = (RemoteSrtReadMessage)message;
        LoadSrt(srtMessage.SrtContent);
        // The handler unregisters after its first message, so it parses one file only.
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.REMOTE_SRT_READED, OnRemoteSrtLoaded);
        
    }

    /// <summary>
    /// Runs a three-step state machine per block: it looks for a number line, then a time line,
    /// then collects text lines until a blank line.
    /// </summary>
    private void LoadSrt(string[] _srtContent)
    {
        if (_srtContent == null) return;

        ReadType curReadType = ReadType.Index;
        _subtitles = new List<SubtitleBlock>();
        _subtitlesBackup = new List<SubtitleBlock>();
        int subIndex = 0;
        double subStartTime = 0;
        double subEndTime = 0;
        string subContent = string.Empty;

        for (int i = 0; i != _srtContent.Length; i++)
        {
            string line = _srtContent[i];

            switch (curReadType)
            {
                case ReadType.Index:
                    int index;
                    // Lines that are not whole numbers are skipped while looking for an index,
                    // e.g. extra blank lines between blocks.
                    if (int.TryParse(line, out index))
                    {
                        subIndex = index;
                        curReadType = ReadType.Time;
                    }
                    break;

                case ReadType.Time:
                    // Replaces the SRT comma with a dot before parsing, e.g. "00:01:02,500 -->
                    // 00:01:05,000" becomes 62.5 s to 65 s. A line that fails to parse is skipped
                    // and the next line is tried as the time.
                    line = line.Replace(",", ".");
                    string[] tStrs = line.Split(new string[] { "-->" }, System.StringSplitOptions.RemoveEmptyEntries);
                    System.TimeSpan startTime, endTime;
                    if (tStrs.Length == 2 && System.TimeSpan.TryParse(tStrs[0], out startTime) && System.TimeSpan.TryParse(tStrs[1], out endTime))
                    {
                        subStartTime = startTime.TotalSeconds;
                        subEndTime = endTime.TotalSeconds;
                        curReadType = ReadType.Content;
                    }
                    break;

                case ReadType.Content:
                    subContent += line;
                    // A block closes on a blank line or at the last line, so a final block without
                    // a trailing blank line is still added.
                    if (string.IsNullOrEmpty(line) || i == _srtContent.Length - 1)
                    {
                        _subtitles.Add(new SubtitleBlock(subIndex, subStartTime, subEndTime, deletePrefix(subContent)));
                        subContent = string.Empty;
                        curReadType = ReadType.Index;
                    }
                    break;
            }
        }

        // The backup is a separate list holding the same blocks, so removals from _subtitles leave
        // it intact.
        _subtitlesBackup = new List<SubtitleBlock>(_subtitles);
        InitDone = true;

    }


    /// <summary>
    /// Callers must wait for InitDone, since _subtitles is null before then. With blocks at 1–3 s
    /// and 5–7 s: time 4 removes the first block and returns Blank, time 6 returns the second
    /// block, and time 8 removes it and returns null. Once blocks are removed, an earlier time
    /// cannot bring them back without ResumeSubtitle.
    /// </summary>
    public SubtitleBlock GetSubtitleByTime(float time)
    {
        if (_subtitles.Count > 0)
        {
            SubtitleBlock crtSubTitle = _subtitles[0];

            while (time >= crtSubTitle.EndTime)
            {
                _subtitles.RemoveAt(0);
                if (_subtitles.Count == 0)
                {
                    return null;
                }
                crtSubTitle = _subtitles[0];
            }

            // A time exactly at a block's start still gets Blank.
            if (time <= crtSubTitle.StartTime)
            {
                return SubtitleBlock.Blank;
            }

            return crtSubTitle;
        }

        return null;
    }

    private string deletePrefix(string Content)
    {
        // Returns the text unchanged when it is empty or lacks either "{\" or "}".
        if (string.IsNullOrEmpty(Content) || Content.IndexOf(@"{\") == -1 || Content.IndexOf("}") == -1)
        {
            return Content;
        }

        int startPosition = Content.IndexOf(@"{\");
        int endPosition = Content.IndexOf("}", startPosition);
        // Stops if no closing brace follows "{\".
        if (endPosition == -1) return Content;

        // Removes one tag and recurses until none remain, e.g. "{\an8}Hi" becomes "Hi".
        return deletePrefix(Content.Remove(startPosition, endPosition - startPosition + 1));
    }

    #region Class Member
    private List<SubtitleBlock> _subtitles;
    private List<SubtitleBlock> _subtitlesBackup;
    #endregion

    private enum ReadType
    {
        Index,
        Time,
        Content
    }
}


public class SubtitleBlock
{
    private static SubtitleBlock _blank;

    public int Index
    {
        get;
        private set;
    }
    public double StartTime
    {
        get;
        private set;
    }
    public double EndTime
    {
        get;
        private set;
    }
    public string Content
    {
        get;
        private set;
    }

    /// <summary>
    /// One shared instance with zero times and null content, created on first use; between blocks
    /// Begin writes its null content to the panel.
    /// </summary>
    public static SubtitleBlock Blank
    {
        get
        {
            if (_blank == null)
            {
                _blank = new SubtitleBlock(0, 0, 0, null);
            }
            return _blank;
        }
    }

    public SubtitleBlock(int index, double startTime, double endTime, string content)
    {
        this.Index = index;
        this.StartTime = startTime;
        this.EndTime = endTime;
        this.Content = content;
    }

}

//////////////////Control Panel
public class SubtitleShorthandItem : EnhancedScrollerCellView, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler, UnityEngine.EventSystems.IPointerUpHandler, UnityEngine.EventSystems.IPointerDownHandler
{
    /// <summary>
    /// The row is drawn from this background texture layer and the text layer below, both added in
    /// Start.
    /// </summary>
    [SerializeField]
    SolvodexUISlate.TextureLayer _ItemBG = new SolvodexUISlate.TextureLayer(null, new Rect(0, 0, 1, 1), Color.white);
    [SerializeField]
    SolvodexUISlate.TextLayer _SubtitleName = new SolvodexUISlate.TextLayer();

    public Texture BG
    {
        get { return _ItemBG.texture; }
        set
        {
            _ItemBG.texture = value;
            // Marking content dirty after each change makes the row redraw with the new texture or
            // text.
            MarkContentDirty();
        }
    }
    public string SubtitleName
    {
        get { return _SubtitleName.Text; }
        set
        {
            _SubtitleName.Text = value;
            MarkContentDirty();
        }
    }
    public SolvodexUISlate.TextLayer SubtitleTextLayer
    {
        get { return _SubtitleName; }
    }

    public string SubtitleFullName
    {
        get;
        set;
    }

    public string SubtitleFullPath
    {
        get;
        set;
    }

    public string SubtitleShorthandName
    {
        get;
        set;
    }
    public float SubtitleFullLength
    {
        get;
        set;
    }

    public float originWidth
    {
        // Both sizes read the current sizeDelta on each access; they are not saved once at
        // startup.
        get { return rectTransform.sizeDelta.x; }
    }

    public float originHeight
    {
        get { return rectTransform.sizeDelta.y; }
    }

    GameObject _detailSubtitleItem;
    /// <summary>
    /// Fetched once from the SubtitleBrowser singleton on first use, then cached.
    /// </summary>
    GameObject detailSubtitleItem
    {
        get
        {
            if (_detailSubtitleItem == null)
            {
                _detailSubtitleItem = MonoBehaviourSingleton<SubtitleBrowser>.Instance.SubtitleDetailItem.gameObject;
            }
            return _detailSubtitleItem;
        }
    }

    protected override void Start()
    {
        base.Start();
        AddLayer(_ItemBG);
        AddLayer(_SubtitleName);
        MarkContentDirty();
    }

    #region IPointerHandlers

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Shows the label unless the list is scrolling; setting CurrentHighlightItem then moves
        // and sizes it onto this row.
        if (!MonoBehaviourSingleton<SubtitleBrowser>.Instance.isScrolling)
            detailSubtitleItem.gameObject.SetActive(true);

        MonoBehaviourSingleton<SubtitleBrowser>.Instance.CurrentHighlightItem = this;


    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        detailSubtitleItem.gameObject.SetActive(false);
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Turns on this row's subtitle by its full path, then asks VideoUIManager to close the
        // expansion bar and settings UI.
        MonoBehaviourSingleton<SubtitleParser>.Instance.TurnOnSubtitle(SubtitleFullPath);
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryTurnOffExpansionBarAndSettingUI(true);
    }

    /// <summary>
    /// ENABLE and DISABLE switch whether the row takes pointer hits; NORMAL changes nothing.
    /// </summary>
    public override void RefreshCellView(RefreshTag tag = RefreshTag.NORMAL)
    {
        switch (tag)
        {
            case RefreshTag.ENABLE:
                raycastTarget = true;
                break;

            case RefreshTag.DISABLE:
                raycastTarget = false;
                break;
        }
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }

    #endregion
}
