/*
 * Runs the controller tutorial as a sequence of page prefabs. Start hides the latest popup and the
 * Home menu, marks the tutorial as running and shows the first page. Pages call
 * SwitchNextTutorialWindow to replace the current page with the next, Replay to restart at the
 * first, and Close to restore what was hidden. Close also clears the running flag and destroys the
 * tutorial. The raycast module follows the adaptor's mode at start and on each raycaster-change
 * message.
 */
using UnityEngine;
using solvodex;

public class SolvodexControllerTutorial : MonoBehaviour {
    public GameObject[] controllerTutorials;
    private int _windowIndex;
    private GameObject _popupWindow;
    private GameObject _home;
    private GameObject _topWindow;
    private bool _changeHomeActive;
    private SolvodexUIRaycaster _solvodexUIRayCaster;

    void Start () {
        _windowIndex = 0;
        _popupWindow = null;
		_topWindow = MonoBehaviourSingleton<PopupManager>.Instance.LatestPopWindow;
		_home = GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Home").gameObject;
		DayDreamControllerAdaptor.onGoingTutorial = true;
		// The popup is left active when it is Home's parent; Home itself is hidden separately
		// below.
		if (_topWindow != null&& _topWindow !=_home.transform.parent.gameObject) {
			_topWindow.SetActive (false);
		}
		if (_home.activeSelf) {
			_home.SetActive (false);
			// Remembered so that Close re-enables Home only if it was visible before.
			_changeHomeActive = true;
		} else {
			_changeHomeActive = false;
		}
		SwitchNextTutorialWindow ();

        _solvodexUIRayCaster = GetComponentInChildren<SolvodexUIRaycaster>();
        _solvodexUIRayCaster.RayEmitter = GameObject.Find("SolvodexCameraRig/TrackingSpace/CenterEyeAnchor");
        InputManager.SwitchRaycastModule(gameObject, !DayDreamControllerAdaptor.isDayDreamModule);
	}



    void Update () {
    }

    private void OnEnable()
    {
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.UPDATE_CURRENT_RAYCASTER, onSolvodexPointerModuleChange);
    }

    private void OnDisable()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.UPDATE_CURRENT_RAYCASTER, onSolvodexPointerModuleChange);
    }

    public void SwitchNextTutorialWindow(){
        if (_windowIndex < controllerTutorials.Length) {
            if(_popupWindow != null){
                Destroy(_popupWindow);	
            }
            // Each page is parented here, which is why pages read the manager from
            // transform.parent. After the last page, the call does nothing.
            _popupWindow = Instantiate (controllerTutorials [_windowIndex++], transform, false);
        }
    }

	public void Close(){
		if (_changeHomeActive) {
			_home.SetActive (true);
		}
		if (_topWindow != null) {
			_topWindow.SetActive (true);
		}
		DayDreamControllerAdaptor.onGoingTutorial = false;
		Destroy (gameObject);
	}

	public void Replay(){
		_windowIndex = 0;
		SwitchNextTutorialWindow ();
	}

    private void onSolvodexPointerModuleChange(MessageBase message)
    {
        InputManager.SwitchRaycastModule(gameObject, !DayDreamControllerAdaptor.isDayDreamModule);
    }
}
