/*
 * Bridges native playback controls delivered through SolvodexJNI into the Unity player. Each
 * native callback copies its arguments into a message and posts it to GUIMessageCenter, and the
 * handler that RegisterPlayControls pairs with that message type acts on it. When the Cinema scene
 * is loaded, the seek, freeze and token-info handlers act at once; otherwise they store a pending
 * value that PlayPreparedCallbackMessage applies when the player reports it is prepared. PlayMovie
 * writes the chosen source, title and mode into PlayerPrefs, checks that the path exists, and then
 * either offers to resume from the recorded time through a yes/no popup or calls _Play directly.
 * _Play then either loads the movie scene or reinitialises the player already in the cinema.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Net;
using solvodex;


public class VideoPlayHandler : MonoBehaviourSingleton<VideoPlayHandler> {
    //恢复播放提示弹窗
    public GameObject ResumeChoice;   
    /// <summary>
    /// Resolved lazily by the lambda in Start; the lambda yields null when the launcher object is
    /// absent.
    /// </summary>
    private ComRef<LauncherApp> _LauncherApp;
    private GameObject _ResumeTimeWindow;
    private GameObject _ResumeTimeWindowInCinema;
    private GameObject TipsWindow;
    private string _prevPlayPath = string.Empty;
    private string _tokenInfo = string.Empty;

    //define CALLBACK
    private SolvodexJNI.CPlayVideoCallback       _CPlayVideoCallback;
	/// <summary>
	/// These fields keep the delegate objects handed to SolvodexJNI referenced for as long as this
	/// component exists.
	/// </summary>
	private SolvodexJNI.CPlayStopCallback        _CPlayStopCallback;
	private SolvodexJNI.CPlayPauseCallback       _CPlayPauseCallback;
	private SolvodexJNI.CPlaySeekCallback        _CPlaySeekCallback;
	private SolvodexJNI.CPlayerFreezeCallback    _CPlayerFreezeCallback;
	private SolvodexJNI.CUserControlCallback     _CUserControlCallback;
	private SolvodexJNI.CTokenInfoCallback        _CTokenInfoCallback;
	private SolvodexJNI.CPrevActivityCallback    _CPrevActivityCallback;



    /// <summary>
    /// Recorded resume position in seconds, or -1 when ScanVideoXml found no record.
    /// </summary>
    private float _lastTime;
    /// <summary>
    /// Set from the play request's type; while true, PlayMovie skips the resume prompt, and it
    /// keeps its last value across calls.
    /// </summary>
    private bool _isplayControl;
    private float _seekTime;
    /// <summary>
    /// This flag and the next two pairs hold a seek, freeze or token text received outside the
    /// cinema, until the prepared message applies them.
    /// </summary>
    private bool _isToSeek;
    private bool _isToFreeze;
    private bool _freezeValue;
    private bool _isShowInfo;

	private void Start () {
        _LauncherApp = new ComRef<LauncherApp>(() => {
            var result = GameObject.Find("UI/ViewCalibrator/LauncherApp");
            if (result == null) {
                return null;
            }
            return result.GetComponent<LauncherApp>();
        });

        // The device's play controls: the callbacks post messages, and the handlers below act on them.
        _CPlayVideoCallback = PlayVideoCallback;
        _CPlayStopCallback = PlayStopCallback;
        _CPlayPauseCallback = PlayPauseCallback;
        _CPlaySeekCallback = PlaySeekCallback;
        _CPlayerFreezeCallback = PlayerFreezeCallback;
        _CUserControlCallback = UserControlCallback;
        _CTokenInfoCallback = TokenInfoCallback;
        _CPrevActivityCallback = PrevActivityCallback;
        SolvodexJNI.SetPlayVideoCallback(_CPlayVideoCallback);
        SolvodexJNI.SetPlayStopCallback(_CPlayStopCallback);
        SolvodexJNI.SetPlayPauseCallback(_CPlayPauseCallback);
        SolvodexJNI.SetPlaySeekCallback(_CPlaySeekCallback);
        SolvodexJNI.SetPlayerFreezeCallback(_CPlayerFreezeCallback);
        SolvodexJNI.SetUserControlCallback(_CUserControlCallback);
        SolvodexJNI.SetTokenInfoCallback(_CTokenInfoCallback);
        SolvodexJNI.SetPrevActivityCallback(_CPrevActivityCallback);
        RegisterPlayControls(true);
	}

    void RegisterPlayControls(bool register)
    {
        GUIMessageCenter center = GUIMessageCenter.GetInstance();
        // The types and handlers arrays are parallel: index i pairs a message type with its
        // handler, so both lists must keep the same order and length.
        MessageType[] types = { MessageType.MEDIA_PLAY_VIDEO, MessageType.MEDIA_STOP_PLAY, MessageType.MEDIA_PAUSE_PLAY, MessageType.MEDIA_PLAY_SEEK,
            MessageType.MEDIA_PLAY_PREPARED, MessageType.PLAYER_FREEZE, MessageType.USER_CONTROL, MessageType.TOKEN_INFO, MessageType.PREV_ACTIVITY };
        MessageHandler[] handlers = { PlayVideoCallbackMessage, PlayStopCallbackMessage, PlayPauseCallbackMessage, PlaySeekCallbackMessage,
            PlayPreparedCallbackMessage, PlayerFreezeCallbackMessage, UserControlCallbackMessage, TokenInfoCallbackMessage, PrevActivityCallbackMessage };
        for (int i = 0; i < types.Length; i++)
        {
            if (register)
                center.RegisterGUIMessageHandler(types[i], handlers[i]);
            else
                center.UnRegisterGUIMessageHandler(types[i], handlers[i]);
        }
    }
  
    //callback implement
	void PlayVideoCallback(System.IntPtr playfile, int playmode, int mtype)
	{	
		// Copies the native ANSI string into a managed string before the message is posted.
		string file = Marshal.PtrToStringAnsi(playfile);
        PlayVideoMessage message = new PlayVideoMessage(file, playmode, mtype);
        message.messageID = MessageType.MEDIA_PLAY_VIDEO;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}

	void PlayStopCallback()
	{
        PlayStopMessage message = new PlayStopMessage();
        message.messageID = MessageType.MEDIA_STOP_PLAY;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}

	void PlayPauseCallback()
	{
        PlayPauseMessage message = new PlayPauseMessage();
        message.messageID = MessageType.MEDIA_PAUSE_PLAY;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}

	void PlaySeekCallback(float seektime)
	{
        PlaySeekMessage message = new PlaySeekMessage(seektime);
        message.messageID = MessageType.MEDIA_PLAY_SEEK;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}

	void PlayerFreezeCallback(int freezeFlag)
	{
        PlayerFreezeMessage message = new PlayerFreezeMessage(freezeFlag);
        message.messageID = MessageType.PLAYER_FREEZE;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}

	void UserControlCallback(int controlFlag)
	{
        UserControlMessage message = new UserControlMessage(controlFlag);
        message.messageID = MessageType.USER_CONTROL;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}

	void TokenInfoCallback(System.IntPtr info)
	{
		string str = Marshal.PtrToStringAnsi(info);
        TokenInfoMessage message = new TokenInfoMessage(str);
        message.messageID = MessageType.TOKEN_INFO;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}

	void PrevActivityCallback()
	{
        PrevActivityMessage message = new PrevActivityMessage();
        message.messageID = MessageType.PREV_ACTIVITY;
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
	}


    //receive message        
    void PlayStopCallbackMessage(MessageBase _message)
    {
		if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
		{
			MonoBehaviourSingleton<PlayerController>.Instance.VideoPlayStop();
		}
		else
		{
			Debug.Log("videoPlayStop failed,Cinema unload");
		}
    }

    void PlayPauseCallbackMessage(MessageBase _message)
    {
		if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
		{
			MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(true);
		}
		else
		{
			Debug.Log("videoPlayPause failed,Cinema unload");
		}
    }

    void PlaySeekCallbackMessage(MessageBase _message)
    {
        PlaySeekMessage message = (PlaySeekMessage)_message;
        float time = message.seekTime;
		if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
		{
			MonoBehaviourSingleton<PlayerController>.Instance.VideoPlaySeek(time);
		}
		else
		{
			// Only the latest seek is kept; an earlier pending seek is overwritten.
			this._seekTime = time;
			this._isToSeek = true;
		}

    }
 
    void PlayPreparedCallbackMessage(MessageBase _message)
    {
        // Each pending action runs once and then clears its flag, so a later prepared message does
        // not repeat it.
        if (_isToSeek)
        {
            MonoBehaviourSingleton<PlayerController>.Instance.VideoPlaySeek(_seekTime);
            _isToSeek = false;
        }
		if (_isToFreeze)
		{
			MonoBehaviourSingleton<PlayerController>.Instance.PlayerFreeze(_freezeValue);
			_isToFreeze = false;
		}
		if (_isShowInfo)
		{
			MonoBehaviourSingleton<CinemaTipsManager>.Instance.ShowTips(_tokenInfo,3000,false);
			_isShowInfo = false;
		}

    }

    void PlayerFreezeCallbackMessage(MessageBase _message)
    {
        PlayerFreezeMessage message   = (PlayerFreezeMessage)_message;
        // Only a flag of exactly 1 freezes; 0, 2 or any other value unfreezes.
        bool flag = message.playerFreeze == 1 ? true : false;

		if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
		{
			MonoBehaviourSingleton<PlayerController>.Instance.PlayerFreeze(flag);
		}
		else
		{
			this._freezeValue = flag;
			this._isToFreeze = true;
		}


    }

    void UserControlCallbackMessage(MessageBase _message)
    {
        UserControlMessage message = (UserControlMessage)_message;
        int flag = message.userControl;
        // A flag of 1 intercepts input and disables the input modules, 0 restores them, and any
        // other value is ignored.
        if (flag == 1)
        {
            InputManager.isIntercept = true;
            InputManager.DisableInputModules();
        }
        else if (flag == 0)
        {
            InputManager.isIntercept = false;
            InputManager.RestoreInputModules();
        }
    }

    void TokenInfoCallbackMessage(MessageBase _message)
    {
        
        TokenInfoMessage message = (TokenInfoMessage)_message;
        string str = message.tokenInfo;
		if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
		{
			MonoBehaviourSingleton<CinemaTipsManager>.Instance.ShowTips(str, 3000, false);
		}
		else
		{
			this._tokenInfo = str;
			this._isShowInfo = true;
		}
    }

    void PrevActivityCallbackMessage(MessageBase _message)
    {
        PlayerController.isPrevActivity = true;
    }

    void PlayVideoCallbackMessage(MessageBase _message)
    {
        PlayVideoMessage message = (PlayVideoMessage)_message;
        string file = message.playFile;
        int playmode = message.playMode;
        int mtype = message.type;
        // In the main scene the last path is forgotten, so picking the same file again starts a
        // fresh play instead of only resuming.
        if (SceneLoader.Instance.State == SceneLoader.SceneState.Main)
        {
            _prevPlayPath = string.Empty; //clear _prevPlayPath
        }

        // Same file as last time and not playing: resume instead of starting a new play.
        if (file == _prevPlayPath && !MonoBehaviourSingleton<VideoPlayer>.Instance.IsPlaying)
        {//repeat click and not playing
			MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume (false);
        }
        else{
            _isplayControl = mtype == 1 ? true : false;
            string tmpFile = StringFormat.DeCodeURL(file);
            //get vedio title from URL
            int first = tmpFile.LastIndexOf("/");
            int last = tmpFile.LastIndexOf(".");
            last = (last > first) ? last : tmpFile.Length;
            string title = tmpFile.Substring(first + 1, last - first - 1);
            // The undecoded file is passed on as the source; only the title comes from the decoded
            // form.
            PlayMovie(file, string.Empty, title, this.gameObject, playmode);
            // A new video in the cinema that is not yet playing is explicitly resumed after
            // PlayMovie.
            if (SceneLoader.Instance.State == SceneLoader.SceneState.Cinema && !MonoBehaviourSingleton<VideoPlayer>.Instance.IsPlaying)
            {
                MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume(false);
            }
            this._prevPlayPath = file;
        }
    }

    public bool PlayMovie(string sdSrc, string hdSrc, string title, GameObject callObj, int mode = -1,SceneLoader.OnReturnDelegate onReturn = null)
    {
        // In the cinema, the current video's play time is saved before the new video's record is
        // looked up.
        if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema){
            //记录退出时间
            PlayerController playerController = MonoBehaviourSingleton<PlayerController>.Instance;
			if(playerController)
			{
				playerController.SavePlayTime ();
				UmengAndBaidu (false);
			}
        }
        //添加模式初始化

        int lastMode = 0;
        bool playTimePro = ScanVideoXml(title, ref lastMode);
        // A mode of -1 means use the recorded mode; with no record, lastMode stays 0.
        mode = mode != -1 ? mode : lastMode;

        // These keys carry the request to the player side; videoPathLegal reads the two source
        // keys back straight away.
        PlayerPrefs.SetInt("InitLock", 0);
        PlayerPrefs.SetInt("PlayMode", mode);
        PlayerPrefs.SetString("Function", "Movie");

		PlayerPrefs.SetString("SDSource", FileUtils.UnitSlash (sdSrc));
		PlayerPrefs.SetString("HDSource", FileUtils.UnitSlash (hdSrc));
        PlayerPrefs.SetString("Title", title);

        // An invalid path shows a notification, unloads the movie scene when in the cinema, and
        // returns false with the new prefs already written.
        if (!videoPathLegal() ){
            Debug.Log("return for no legal path");
            GUIMessageCenter.GetInstance().PostGUIMessage(
                new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, LocalStrings.Instance().Get(51435), 2));
			if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
			{
				SceneLoader.Instance.RequestUnload(SceneLoader.Instance.MOVIE_PLAYER_SCENE);
			}
			return false;
        }
        UmengAndBaidu (true);
        
        if (SceneLoader.Instance.State == SceneLoader.SceneState.Main)
        {
            // The return callback is stored only when starting from the main scene; the resume
            // popup calls it on Cancel.
            SceneLoader.Instance._onReturToMainScene = onReturn;
        }

        if (_isplayControl)
        {
            playTimePro = false;
        }

        if (playTimePro)
        {
            // With a recorded time, playback waits for the user's choice in the popup; if no popup
            // can be shown, the return callback is cleared and the call fails.
            bool k = ShowRemindPlayTime(_lastTime, callObj);
            if (!k)
            {
                SceneLoader.Instance._onReturToMainScene = null;
                return false;
            }
        }
        else
        {
            _Play(false);
        }

        return true;
    }

    bool ShowRemindPlayTime(float time, GameObject callObj)
    {
        YesNoData k = new YesNoData();
        k.yes = LocalStrings.Instance().Get(51379);
        k.no = LocalStrings.Instance().Get(51380);
        // The title wraps the resume time, formatted from seconds, between two localized strings.
        k.title = LocalStrings.Instance().Get(51375) + SolvodexMathfUtils.Solvodex_GetTimeStringFromSeconds(time) + LocalStrings.Instance().Get(51376);
        k.showtime = 30000;
        k.icontype = Icon_Type.No_Icon;
        k.onclick = OnClickContinueOrNot;
        k.OnClosed = (PopupYesNo.Result result) =>
        {
            if (SceneLoader.Instance._onReturToMainScene != null && result == PopupYesNo.Result.Cancel)
            {
                SceneLoader.Instance._onReturToMainScene();
            }
        };
        k.autoClose = false;
        k.titleFontSize = 45;

		if(SceneLoader.Instance.State == SceneLoader.SceneState.Main)
		{
			// A popup is opened only if the launcher exists and no resume window is open;
			// otherwise nothing opens but the method still returns true.
			if ((_LauncherApp.Ref != null)&&(_ResumeTimeWindow == null))
			{
				Vector3 _offset = new Vector3();
				Quaternion _rot = new Quaternion();

				// Called from FileManager, the popup is offset sideways and rotated 45 degrees
				// about the vertical axis.
				if (callObj.name == "FileManager")
				{
					_offset = new Vector3(1900,0, 0);
					_rot = Quaternion.Euler(0, 45, 0);
				}
				_ResumeTimeWindow = _LauncherApp.Ref.OpenPopupYesNo(ResumeChoice, _offset,_rot, k,false,delegate(){

					// Clearing the reference on close lets the next request open a new popup.
					_ResumeTimeWindow = null;

				});
			}
		}
		else
		{

			// In the cinema an existing popup under the video info window is reused instead of
			// creating one.
			_ResumeTimeWindowInCinema = GameObject.Find("CinemaViewCalibrator/LauncherApp/MenuLayer/Recommend/VideoInfoWindow/PopupYesNo");
			if(_ResumeTimeWindowInCinema != null)
			{
				_ResumeTimeWindowInCinema.SetActive(true);
				PopupYesNo popup = _ResumeTimeWindowInCinema.GetComponent<PopupYesNo>();
				VideoRecommendWindow_Cinema.PopYesNoInfoOn = true;
				// The back key hides the popup and returns true only if it was showing; otherwise
				// it returns false.
				MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.Both, () => {
					VideoRecommendWindow_Cinema.PopYesNoInfoOn = false;
					if (_ResumeTimeWindowInCinema != null
						&& _ResumeTimeWindowInCinema.activeSelf)
					{
						MonoBehaviourSingleton<CursorManager>.Instance.RestoreCursor();
						_ResumeTimeWindowInCinema.SetActive(false);
						return true;
					}
					else {
						return false;
					}
				});
				popup.YesNoData = k;
			}
			else
			{
				Debug.Log("Can't find popWindow");
				return false;
			}

		}

        return true;
    }

    void OnClickContinueOrNot(bool _Continue){
        VideoRecommendWindow_Cinema.PopYesNoInfoOn = false;
        _Play(_Continue);
    }

    void _Play(bool NeedContinue){
        // -1 is the same no-resume marker ScanVideoXml uses, so declining the prompt starts from
        // the beginning.
        float startTime = NeedContinue ? _lastTime : -1.0f;

		PlayerPrefs.SetFloat("LastTime", startTime);
		if(SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
		{
            // Only when nothing is playing does the new video get a one-shot pause as soon as it
            // is prepared.
            if (!MonoBehaviourSingleton<VideoPlayer>.Instance.IsPlaying)
			{
				MonoBehaviourSingleton<VideoPlayer>.Instance._OnPrepared += pauseVideoAtBeginning;
			}
			MonoBehaviourSingleton<VideoUIManager>.Instance.TryCloseVideoInfo ();

			// In the cinema the player reloads from the PlayerPrefs written by PlayMovie; outside
			// it, loading the movie scene starts playback.
			MonoBehaviourSingleton<TypeController>.Instance.AnalyzePlayerPrefs();
		}
		else
		{
			SceneLoader.Instance.Load(SceneLoader.Instance.MOVIE_PLAYER_SCENE);
		}


    }


    void pauseVideoAtBeginning()
    {
		MonoBehaviourSingleton<PlayerController>.Instance.SetPauseResume (true);
		// The handler unsubscribes itself, so it pauses only the first prepare after it was added.
		MonoBehaviourSingleton<VideoPlayer>.Instance._OnPrepared -= pauseVideoAtBeginning;
    }



    bool videoPathLegal()
    {

        // The HD source wins over SD; only an empty HD value falls back to SD.
        string playPath = PlayerPrefs.GetString("HDSource");
        if (string.IsNullOrEmpty(playPath))
            playPath = PlayerPrefs.GetString("SDSource");
        if (string.IsNullOrEmpty(playPath))
            return false;

        if (playPath.StartsWith("file://") || playPath.StartsWith("/"))//local
        {
            return localVideoFileIsExist(playPath);
        }
        else
        {
            return RemoteVideoFileIsExist(playPath);
        }
    }

    public bool ScanVideoXml(string localtitle, ref int mode)
    {
        // Reset first, so a title with no matching record reports -1 and leaves mode unchanged.
        _lastTime = -1.0f;
        List<VideoPlayItem> k = new List<VideoPlayItem>();
		string xmlPath = System.IO.Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "VideoPlayRecord.xml");
        if (System.IO.File.Exists(xmlPath))
        {
            k = (XmlSerializer.LoadFromXml(xmlPath, typeof(List<VideoPlayItem>))) as List<VideoPlayItem>;
        }

        // The loop does not stop at a match, so when several records share the title, the last one
        // wins.
        foreach (VideoPlayItem item in k)
        {
            if (item.Title == localtitle)
            {
                _lastTime = item.LastTime;
                mode = item.PlayMode;
            }
        }

        // A matching record whose LastTime is itself -1 also counts as no record.
        if (_lastTime != -1.0f)
            return true;

        return false;
    }

    private bool localVideoFileIsExist(string playPath)
    {
        string path = playPath.Replace("file://", string.Empty);
        return System.IO.File.Exists(path);
    }

    private bool RemoteVideoFileIsExist(string playPath)
    {
        WebResponse response = null;
        try
        {
            WebRequest request = System.Net.WebRequest.Create(playPath);
            // GetResponse blocks until the server answers; any exception, including the
            // WebException raised for an HTTP error status, counts as not existing.
            response = request.GetResponse();
            return !(response == null);
        }
        catch(Exception e)
        {
            Debug.Log("play Video fail " + e);
            return false;
        }
        finally
        {
            if (response != null)
            {
                // The response is closed in every case once it was obtained, including after the
                // return above.
                response.Close();
            }
        }
    }

    protected void OnDestroy()
    {
        // Removes the same type/handler pairs that Start registered.
        RegisterPlayControls(false);
    }
    public void UmengAndBaidu(bool start)
    {
    }

}
