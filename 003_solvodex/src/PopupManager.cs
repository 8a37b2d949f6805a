/*
 * Keeps a stack of modal popup windows above a root page and animates the moves between them.
 * Opening a dialog instantiates a template, pushes it, and runs a coroutine that shifts the root
 * window in z, fades the new top window in and greys the ones behind it. Closing pops the top and
 * runs the reverse shift while the closed window fades, then hides and destroys it. A three-value
 * state records which animation is running, so FinishLastAction can snap it to its end before the
 * next open or close, or on disable. Stacked popups get activation, deactivation, closing and a
 * pre-close veto through broadcast messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using solvodex;

public class PopupManager : MonoBehaviourSingleton<PopupManager> {
    public delegate void AnimationCompleteCallback();
    public delegate void ClosePopupCallback();

    public Transform CenterAnchor;

    [SerializeField]
    private Transform _anchor;

    /// <summary>
    /// Invoked from the close animation's completion callback, before the revealed popup is
    /// reactivated.
    /// </summary>
    public ClosePopupCallback OnClosedPopup;

    /// <summary>
    /// When true, closing skips the animated loop and jumps straight to the final positions.
    /// </summary>
    public bool HandlingHomeClick { private get; set; }

    private Popup _rootPopup;
    private Vector3 startPos;
    private Vector3 targetPos;
    /// <summary>
    /// Tells FinishLastAction which animation, if any, a stopped coroutine left unfinished.
    /// </summary>
    private State _state;

    /// <summary>
    /// Sent with the OnPopupBeforeClose broadcast; any receiver that sets dontClose vetoes the
    /// close.
    /// </summary>
    public class OnBeforeCloseOption {
        public bool dontClose;
    }


    /// <summary>
    /// The root page sits at the bottom of the stack and is not counted, so zero means no dialog is
    /// open.
    /// </summary>
    public int PopupCount {
        get { return _currentActivePopups.Count - 1; }
    }

    /// <summary>
    /// Returns the root page's window when no dialog is open.
    /// </summary>
    public GameObject LatestPopWindow {
        get { return _currentActivePopups.Peek().Window; }
    }

    /// <summary>
    /// Tint reached by popups lying a full dPos.z or more behind the root's starting depth.
    /// </summary>
    Color _colorlayer = new Color(0.8f,0.8f,0.8f,1.0f);

    public AnimationCurve PopupAnimationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
    public float PopupAnimationDuration = 0.3f;

    /// <summary>
    /// Z offset of each later dialog from the one below it; the root page moves by the opposite
    /// amount while the dialog opens.
    /// </summary>
    [SerializeField]
    private Vector3 _DistanceFromPopwindow = new Vector3(0.0f, 0.0f, -50.0f);

    /// <summary>
    /// Larger offset used only for the first dialog opened over the root page.
    /// </summary>
    [SerializeField]
    private Vector3 _DistanceFromRootPage = new Vector3(0.0f, 0.0f, -250.0f);

    /// <summary>
    /// The root page pushed in Start stays at the bottom, since closing refuses at Count 1; index 0
    /// of ToArray is the top.
    /// </summary>
    private Stack<Popup> _currentActivePopups = new Stack<Popup>();
    /// <summary>
    /// Popped popups whose close animation has not finished yet; cleared when it finishes or is
    /// snapped.
    /// </summary>
    private List<Popup> _toClosePopups = new List<Popup>();

    private void OnEnable() {
        _state = State.state_idling;
    }

    /// <summary>
    /// Root window's local position at Start, the reference depth for tinting and fading.
    /// </summary>
    private Vector3 _rootPos = Vector3.zero;

    /// <summary>
    /// Depth over which tint and fade go from none to full.
    /// </summary>
    private Vector3 dPos = new Vector3(0,0,50);
    /// <summary>
    /// One-shot veto: the next close attempt consumes it and fails.
    /// </summary>
    private bool blockClosePop = false;

    /// <summary>
    /// Must run before any open or close, since both read the root page from the stack.
    /// </summary>
    private void Start() {
        _rootPopup = new Popup(_anchor.gameObject);
        _rootPos = _rootPopup.Position;
        _currentActivePopups.Push(_rootPopup);
    }

	// モーダルウィンドウの表示
    public GameObject OpenModal(GameObject tpl, Vector3 LocalPos, Quaternion rotation, bool skipAnm = false, AnimationCompleteCallback afterClose = null) {

		// The back-key handler reports whether a popup closed; afterClose runs only once one did.
		MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.Both, new InputHandler(() => {
			bool closed = CloseModalDialog(afterClose, false, null);
			return closed;
		}));

		// The dialog itself gets no afterClose, so the callback only reaches a close triggered by
		// the back key.
		return OpenModalDialog(tpl, LocalPos, rotation, skipAnm, null);
    }

	// モーダルウィンドウの表示
	public GameObject OpenModalDialog(GameObject tpl, Vector3 LocalPos, Quaternion rotation, bool skipAnm = false, AnimationCompleteCallback afterClose = null) {

        // Each stacked popup allocates fresh colour channels here; ResetPopupState releases them
        // after a close.
        foreach (var wnd in _currentActivePopups) {
			wnd.SavePopupState();
		}
        // Settles any running animation before the stack changes.
        FinishLastAction();
		_currentActivePopups.Peek().OnDeactive();
        InputManager.DisableAllRaycastModule(_currentActivePopups.Peek().Window);

        Transform parent = _currentActivePopups.Peek().Window.transform;
        // A dialog at a different x than the current top is parented to the root page instead of
        // nested in the top window.
        if (LocalPos.x != _currentActivePopups.Peek().Position.x) {
            parent = _rootPopup.Window.transform;
        }

        // Count is 1 when only the root page is stacked, so the first dialog gets the larger
        // offset.
        Vector3 DistanceFromNextPopup = _currentActivePopups.Count == 1 ? _DistanceFromRootPage : _DistanceFromPopwindow;

		GameObject newWnd = GameObject.Instantiate(tpl, parent, false);
        newWnd.transform.localPosition = LocalPos + DistanceFromNextPopup;
        newWnd.transform.localRotation = rotation;

        AddComponentsForNewPopWindow(newWnd);
        Popup newPopup = new Popup(newWnd);

        // Input stays off on the new window until its open animation completes.
        InputManager.DisableAllRaycastModule(newPopup.Window);
        _currentActivePopups.Push(newPopup);
        _state = State.state_openning;
        StartPopupOpenAnimation(delegate () {
				InputManager.SwitchRaycastModule(newPopup.Window, !DayDreamControllerAdaptor.isDayDreamModule);
				newPopup.OnActive();
				_state = State.state_idling;
            }, skipAnm);

		return newWnd;
	}

    void StartPopupOpenAnimation(AnimationCompleteCallback onComplete, bool skipAnm = false) {
        // Stopping coroutines drops any pending completion callback, which is why the only caller
        // runs FinishLastAction first.
        StopAllCoroutines();

        // Windows still waiting to close are destroyed at once rather than faded.
        foreach (var popupToClose in _toClosePopups) {
            Destroy(popupToClose.Window);
        }
        _toClosePopups.Clear();

        StartCoroutine(PopupOpenAnimation(onComplete, skipAnm));
    }

    IEnumerator PopupOpenAnimation(AnimationCompleteCallback onComplete = null, bool skipAnm = false) {
        // Snapshot taken after the push, so index 0 is the new dialog.
        Popup[] pops = _currentActivePopups.ToArray();

        float duration = PopupAnimationDuration;
        float time = 0.0f;
        startPos = _rootPopup.Position;
        targetPos = _rootPopup.Position;
        // Count is 2 when the new dialog is the first over the root. Example: root at z 0 and the
        // dialog placed at local z -250; the root target is 0 - (-250) = 250.
        targetPos -= _currentActivePopups.Count == 2 ? _DistanceFromRootPage : _DistanceFromPopwindow;

		if (!skipAnm) {
            while (time <= duration) {
                float t = time / duration;
				t = Mathf.Clamp01(t);
                t = PopupAnimationCurve.Evaluate(t);
                update_open_animation(t, startPos, targetPos, pops);
                time = time + Time.deltaTime;
                yield return null;
            }            
        }

        // A final step at t = 1 gives exact end positions whether or not the loop ran.
        update_open_animation(1.0f, startPos, targetPos, pops);

        _rootPopup.Position = targetPos;

		if (onComplete != null) { onComplete(); }
    }

    public void ResetPopupState() {
        foreach (var wnd in _currentActivePopups) {
            wnd.ResetPopupState();
        }
    }

    // モーダルウィンドウの終了
	public bool CloseModalDialog(AnimationCompleteCallback OnComplete, bool skipAnm = false, GameObject closeUntil = null) {

        FinishLastAction();
        // Refuses while calibrating, while this object is inactive, when only the root remains,
        // when the top popup vetoes, or when a block is pending.
        if (MonoBehaviourSingleton<VRViewCalibrator>.Instance.IsCalibrating) { return false; }

        if (!gameObject.activeSelf) {
            Debug.Log("LauncherDebug: try to close modal while gameobject is disabled: " + _currentActivePopups.Peek().Window.name);
            return false;
        }

        if (_currentActivePopups.Count == 1) { return false; }
		if (!_currentActivePopups.Peek().OnBeforeClose()) { return false; }

        if (blockClosePop) {
            blockClosePop = false;
            return false;
        }

        // The popup leaves the stack now, but its window lives on in _toClosePopups until the
        // animation ends.
        Popup popup = _currentActivePopups.Pop();
        InputManager.DisableAllRaycastModule(popup.Window);
        _toClosePopups.Add(popup);
        _state = State.state_closing;
        StartPopupCloseAnimation(delegate () {

				if (OnClosedPopup != null) {
					OnClosedPopup();
				}

				ResetPopupState();
				popup.OnDeactive();
				popup.OnClosed();
				popup.Window.SetActive(false);
				// Hidden at once, destroyed 0.2 seconds later.
				Destroy(popup.Window, 0.2f);

				// The popup now on top, possibly the root page, regains input and gets
				// OnPopupActive.
				InputManager.SwitchRaycastModule(_currentActivePopups.Peek().Window, !DayDreamControllerAdaptor.isDayDreamModule);
				_currentActivePopups.Peek().OnActive();

				if (OnComplete != null) {
					OnComplete();
				}
				_state = State.state_idling;

				// Keeps closing, without animation, until a closed window's name equals
				// closeUntil's; with no match it stops at the root page.
				if (closeUntil != null) {
					if (popup.Window.name != closeUntil.name) {
						CloseModalDialog(null, true, closeUntil);
					}
				}
			}, skipAnm);
		// True means the close started; its completion may run frames later.
		return true;
    }

    void StartPopupCloseAnimation(AnimationCompleteCallback onComplete, bool skipAnm = false) {
        StopAllCoroutines();
        StartCoroutine(PopupCloseAnimation(onComplete, skipAnm));
    }

    IEnumerator PopupCloseAnimation(AnimationCompleteCallback onComplete = null, bool skipAnm = false) {
        // Snapshot taken after the pop, so it holds only the popups that remain.
        Popup[] pops = _currentActivePopups.ToArray();

        float duration = PopupAnimationDuration;
        float time = 0.0f;
        startPos = _rootPopup.Position;
        targetPos = _rootPopup.Position;
        // Count is 1 when only the root remains, undoing the larger offset: 250 + (-250) = 0 in
        // the open example.
        targetPos += _currentActivePopups.Count == 1 ? _DistanceFromRootPage : _DistanceFromPopwindow;

        if (!skipAnm && !HandlingHomeClick) {
            while (time <= duration) {
                float t = time / duration;
				t = Mathf.Clamp01(t);
                t = PopupAnimationCurve.Evaluate(t);
                update_close_animation(t, startPos, targetPos, pops);
                time = time + Time.deltaTime;
                yield return null;
            }

        }

        update_close_animation(1.0f, startPos, targetPos, pops);
        // Cleared before onComplete, so FinishClosing finds nothing to do once this coroutine has
        // reached its end.
        _toClosePopups.Clear();

        _rootPopup.Position = targetPos;
        if (onComplete != null) { onComplete(); }
    }

    enum State {
        state_idling = 0,
        state_openning,
        state_closing,
    }

    /// <summary>
    /// Coroutines stop first so a half-run animation cannot keep moving windows after being
    /// snapped.
    /// </summary>
    void FinishLastAction() {
        StopAllCoroutines();
        switch (_state) {
            case State.state_openning:
                FinishOpenning();
                break;
            case State.state_closing:
                FinishClosing();
                break;
            case State.state_idling:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Does what the open completion callback would have done, for an open cut short.
    /// </summary>
    void FinishOpenning() {
        Popup[] pops = _currentActivePopups.ToArray();

        update_open_animation(1.0f, startPos, targetPos, pops);
        _toClosePopups.Clear();
        _rootPopup.Position = targetPos;
        InputManager.SwitchRaycastModule(_currentActivePopups.Peek().Window, !DayDreamControllerAdaptor.isDayDreamModule);
        _currentActivePopups.Peek().OnActive();
        _state = State.state_idling;
    }

    /// <summary>
    /// Completes a close cut short: the window gets OnClosed and is destroyed immediately;
    /// OnClosedPopup and the caller's OnComplete are not run on this path.
    /// </summary>
    void FinishClosing() {
        if (_toClosePopups.Count == 0) return;

        Popup popup = _toClosePopups[_toClosePopups.Count - 1];
        Popup[] pops = _currentActivePopups.ToArray();

        update_close_animation(1.0f, startPos, targetPos, pops);
        ResetPopupState();

        _toClosePopups.Clear();

        _rootPopup.Position = targetPos;
        popup.OnClosed();
        Destroy(popup.Window);

		InputManager.SwitchRaycastModule(_currentActivePopups.Peek().Window, !DayDreamControllerAdaptor.isDayDreamModule);
		_currentActivePopups.Peek().OnActive();

        _state = State.state_idling;
    }

    /// <summary>
    /// Moves the root page linearly from startPos toward targetPos by t, then colours each popup by
    /// its depth.
    /// </summary>
    void update_open_animation(float t, Vector3 startPos, Vector3 targetPos, Popup[] pops) {
        Vector3 p = startPos + (targetPos - startPos) * t;
        _rootPopup.Position = p;

        for (int i= 0; i < pops.Length; ++i){
			// d is depth past the root's starting z in units of dPos.z, so 25 beyond gives 0.5.
			float d = (solvodex.Utils.RelativePosition(gameObject.transform, pops[i].Window.transform).z - _rootPos.z)/ dPos.z;
			Color newcolor = Color.white;
			// The new top dialog fades in with alpha 1 - clamp01(-d): transparent at 50 or more in
			// front of the start depth, opaque at or behind it.
			if(i == 0){
				d = Mathf.Clamp01(-d);
				float gray = 1.0f + (-1.0f) * d;
				newcolor = Color.white;
				newcolor.a = gray;

				pops[i].ModulateColor(newcolor);
			}else {

				// Popups below are greyed toward _colorlayer: d 0.5 gives 0.9 grey, 1 or more
				// gives 0.8.
				d = Mathf.Clamp01(d);
				newcolor = Color.white + (_colorlayer - Color.white) * d;
				newcolor.a = 1.0f;
				pops[i].ModulateColor(newcolor);
			}
		}
    }
    void update_close_animation(float t, Vector3 startPos, Vector3 targetPos, Popup[] pops) {
        Vector3 p = startPos + (targetPos - startPos) * t;
        _rootPopup.Position = p;

        // Every remaining popup, the new top included, uses the grey tint; only closing windows
        // fade.
        for (int i= 0; i < pops.Length; ++i){
			float d = (solvodex.Utils.RelativePosition(gameObject.transform, pops[i].Window.transform).z - _rootPos.z)/ dPos.z;
			Color newcolor = Color.white;
			d = Mathf.Clamp01(d);
			newcolor = Color.white + (_colorlayer - Color.white) * d;
			newcolor.a = 1.0f;
			pops[i].ModulateColor(newcolor);
		}

        // Closing windows fade out the further they move in front of the reference depth.
        for (int i = 0; i < _toClosePopups.Count; ++i) {
			float d = (solvodex.Utils.RelativePosition(gameObject.transform, _toClosePopups[i].Window.transform).z - _rootPos.z)/ dPos.z;
			d = Mathf.Clamp01(-d);
			float gray = 1.0f + (-1.0f) * d;
			Color newcolor = Color.white;
			newcolor.a = gray;
			_toClosePopups[i].ModulateColor(newcolor);
		}
    }

    public void SetBlockClosePop(bool value) {
        blockClosePop = value;
    }

    public void UpdatePopupWindowRaycaster() {
        InputManager.SwitchRaycastModule(_currentActivePopups.Peek().Window, !DayDreamControllerAdaptor.isDayDreamModule);
    }

    /// <summary>
    /// Windows without a Canvas get no sorting order or raycaster setup.
    /// </summary>
    void AddComponentsForNewPopWindow(GameObject wnd) {
        Canvas canvas = wnd.GetComponentInChildren<Canvas>();
        if (canvas == null) {
            return;
        }

        // Count is taken before the push, so the first dialog gets 101 and each later one sorts
        // above the one below.
        canvas.sortingOrder = _currentActivePopups.Count + 100;
        var raycaster = canvas.transform.GetComponent<solvodex.SolvodexUIRaycaster>() as solvodex.SolvodexUIRaycaster;
        if (raycaster == null) {
            raycaster = canvas.gameObject.AddComponent<solvodex.SolvodexUIRaycaster>();
        }
        raycaster.RayEmitter = CenterAnchor.gameObject;
    }

    /// <summary>
    /// Wraps a popup window with one colour channel per UI graphic, used for tinting.
    /// </summary>
    class Popup {

        public Popup(GameObject wnd) {
            _wnd = wnd;
            SavePopupState(true);
        }

        private GameObject _wnd;
        private UnityEngine.UI.Graphic[] _graphics;
        private ColorModulator.ColorChannel[] _colorChannels;

        public GameObject Window { get { return _wnd; } }
        public Vector3 Position {
            get { return _wnd.transform.localPosition; }
            set { _wnd.transform.localPosition = value; }
        }

        public void SavePopupState(bool first = false) {

            // Includes inactive graphics as well.
            _graphics = _wnd.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
            _colorChannels = new ColorModulator.ColorChannel[_graphics.Length];
            
            for (var j = 0; j < _graphics.Length; ++j) {
                var colorModulator = _graphics[j].GetComponent<ColorModulator>() as ColorModulator;
                if (colorModulator == null) {
                    colorModulator = _graphics[j].gameObject.AddComponent<ColorModulator>();
                }
                _colorChannels[j] = colorModulator.AllocChannel();
            }
        }

        public void ResetPopupState() {
            // Graphics without a ColorModulator get a default channel, so ModulateColor still
            // finds an entry for each.
            var defaultChannel = new ColorModulator.ColorChannel();

            _graphics = _wnd.GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
            _colorChannels = new ColorModulator.ColorChannel[_graphics.Length];

            for (var j = 0; j < _graphics.Length; ++j) {
                var colorModulator = _graphics[j].GetComponent<ColorModulator>() as ColorModulator;
                if (colorModulator != null) {
                    _colorChannels[j] = colorModulator.DeAllocate();
                } else {
                    _colorChannels[j] = defaultChannel;
                }
            }
        }

        public void OnActive() {
            _wnd.BroadcastMessage("OnPopupActive", SendMessageOptions.DontRequireReceiver);
        }

        public void OnDeactive() {
            _wnd.BroadcastMessage("OnPopupDeactive", SendMessageOptions.DontRequireReceiver);
        }

        public void OnClosed() {
            _wnd.BroadcastMessage("OnPopupClosed", SendMessageOptions.DontRequireReceiver);
        }

        public void ModulateColor(Color clr) {
            for( int i = 0; i < _graphics.Length; ++i) {
                // Sets the same colour on every graphic's channel.
                _colorChannels[i].Value = clr;
            }
        }

        /// <summary>
        /// True unless an OnPopupBeforeClose receiver set dontClose.
        /// </summary>
        public bool OnBeforeClose() {
            var opt = new OnBeforeCloseOption();
            _wnd.BroadcastMessage("OnPopupBeforeClose", opt, SendMessageOptions.DontRequireReceiver);
            return !opt.dontClose;
        }


    }

    private void OnDisable() {
        FinishLastAction();
    }

	/// <summary>
	/// Names, without the (Clone) suffix, of popups that click-empty handling should skip.
	/// </summary>
	public List<string> PopupIgnoreClickEmptyClose = new List<string>();

	/// <summary>
	/// Strips the (Clone) suffix Unity adds to instantiated names, e.g. "Menu(Clone)" becomes
	/// "Menu", then checks the ignore list.
	/// </summary>
	bool ShouldHandleClickEmpty(string toBeClose){

		if(toBeClose.IndexOf("(Clone)") != -1){
			toBeClose = toBeClose.Substring(0, toBeClose.IndexOf("(Clone)"));
		}

		return !PopupIgnoreClickEmptyClose.Contains(toBeClose);

	}
}
