/*
 * Switches between the main scene and the cinema or picture-browser scenes. Load and Unload both
 * hand SceneTransition a scene name plus start, loaded and complete callbacks; these hide or
 * re-show ObjectsToHide, rebind the ray emitter and raycast modules, and move _state. Load only
 * starts from Main and sets LOADING, and its completion sets Cinema or PicBrowser. Unload sets
 * LOADING, and the end of its animation returns _state to Main. Pointer-module messages re-switch
 * the raycast module of whichever sub-scene is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SceneLoader : MonoBehaviour {

    public enum SceneState {
        LOADING,
        Cinema,
        Main,
        PicBrowser,
    }

    public delegate void OnReturnDelegate();
    /// <summary>
    /// Invoked once when the unload transition reports the scene unloaded, then cleared, so each
    /// registration fires at most one time.
    /// </summary>
    public OnReturnDelegate _onReturToMainScene;
    /// <summary>
    /// Built in Start from a lambda that fetches the SceneTransition on this object; Load and
    /// Unload go through Ref, so they rely on Start having run.
    /// </summary>
    private ComRef<SceneTransition> _transition;
    public Transform RayEmitter;
    public string MOVIE_PLAYER_SCENE = "Cinema";
    public string PIC_BROWSER_SCENE = "PicBrowser";

    public Transform MainUITransform;


    public GameObject[] ObjectsToHide;

    /// <summary>
    /// Searches the loaded scene with FindObjectOfType on every access, so callers get null when no
    /// SceneLoader exists.
    /// </summary>
    public static SceneLoader Instance
    {
        get
        {
            return FindObjectOfType<SceneLoader>();
        }
    }

    /// <summary>
    /// Starts as Main so the first Load call is accepted.
    /// </summary>
    private SceneState _state = SceneState.Main;
    public SceneState State {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
        }
    }

    void Start()
    {
        _transition = new ComRef<SceneTransition>(() => GetComponent<SceneTransition>());
    }

    void OnEnable()
    {
        // Paired with the unregister in OnDisable, so the handler only runs while this component
        // is enabled.
        solvodex.GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(solvodex.MessageType.UPDATE_CURRENT_RAYCASTER, onSolvodexPointerModuleChange);
    }

    void OnDisable()
    {
        solvodex.GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(solvodex.MessageType.UPDATE_CURRENT_RAYCASTER, onSolvodexPointerModuleChange);
    }

    /// <summary>
    /// Kept from Load so the later transition callbacks know which scene was requested; the unload
    /// path never changes it.
    /// </summary>
    private string toLoadSceneName = string.Empty;

    public bool Load(string SceneName)
    {
        if (_state != SceneState.Main)
        {
            Debug.LogWarning("Changing Scene not from main scene");
            return false;
        }

        // Set before the transition starts, so a second Load issued mid-transition fails the Main
        // check and returns false.
        _state = SceneState.LOADING;

        toLoadSceneName = SceneName;
        // SceneTransition calls these back in order: hide objects at the start, scene-specific
        // setup once loaded, then input rebinding and the final state.
        _transition.Ref.StartTransition(
            SceneName,
            StartLoadAnimation,
            LoadedScene,
            CompleteLoadAnimation
            );


        return true;
    }

    /// <summary>
    /// Does not check _state; the coroutine may delay the unload but never refuses it.
    /// </summary>
    public void RequestUnload(string SceneName)
    {
        StartCoroutine(UnloadSceneCo(SceneName));
    }

    IEnumerator UnloadSceneCo(string SceneName)
    {
        // With no SwitchLight instance the unload runs at once; otherwise it waits for any light
        // fade to finish.
        if (MonoBehaviourSingleton<SwitchLight>.Instance == null)
        {
            Unload(SceneName);
        }
        else
        {
            //if the light is turning off, then wait for a while to return
            while (MonoBehaviourSingleton<SwitchLight>.Instance.IsTurningOff || MonoBehaviourSingleton<SwitchLight>.Instance.IsTurningOn)
            {
                // Polls once per frame until neither fade flag is set.
                yield return null;
            }

            Unload(SceneName);
        }
    }

    private void Unload(string SceneName)
    {
        _state = SceneState.LOADING;
        MonoBehaviourSingleton<VideoPlayHandler>.Instance.UmengAndBaidu(false);

        // Uses the same transition as Load, with the unload callbacks and an extra false argument.
        _transition.Ref.StartTransition(
            SceneName,
            StartUnLoadAnimation,
            UnLoadedScene,
            CompleteUnLoadAnimation,
            false
            );
    }

    void StartLoadAnimation()
    {
        // A null array does nothing, and null entries are skipped.
        if (ObjectsToHide != null)
        {
            for (int i = 0; i < ObjectsToHide.Length; i++)
            {
                if (ObjectsToHide[i] == null)
                {
                    continue;
                }
                ObjectsToHide[i].SetActive(false);
            }
        }
    }

    void LoadedScene()
    {
        // Only the cinema scene makes TypeController read player prefs at this point.
        if (toLoadSceneName == this.MOVIE_PLAYER_SCENE)
        {
            MonoBehaviourSingleton<TypeController>.Instance.AnalyzePlayerPrefs();
        }

    }

    void CompleteLoadAnimation()
    {
        Debug.Log("enter the complete LoadAnimation");
        // Points the LauncherApp object's ray emitter at this loader's RayEmitter. The raycast
        // module choice is the inverse of the DayDream flag.
        InputManager.SetRayEmitter(GameObject.Find("LauncherApp"), this.RayEmitter.gameObject);
        InputManager.SwitchRaycastModule(GameObject.Find("LauncherApp"), !solvodex.DayDreamControllerAdaptor.isDayDreamModule);

        // Only the two known scene names set a final state; for any other name _state stays
        // LOADING, and later Load calls return false.
        if (toLoadSceneName == this.MOVIE_PLAYER_SCENE)
        {
            MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartDecreaseBrightness();
            MonoBehaviourSingleton<TypeController>.Instance.SetViewCaliRayEmitter(this.RayEmitter);
            MonoBehaviourSingleton<PlayerController>.Instance.SetExitCinemaSceneHandler();

            _state = SceneState.Cinema;
        }
        else if (toLoadSceneName == this.PIC_BROWSER_SCENE)
        {
            PicBrowser.Instance.SetExitPicBrowserHandler();
            _state = SceneState.PicBrowser;
        }
    }

    /// <summary>
    /// Does the cinema setup from LoadedScene and CompleteLoadAnimation without a transition,
    /// without switching the raycast module and without changing _state.
    /// </summary>
    public void LoadedCinemaStandalone()
    {
        MonoBehaviourSingleton<PlayerController>.Instance.SetExitCinemaSceneHandler();
        InputManager.SetRayEmitter(GameObject.Find("LauncherApp"), this.RayEmitter.gameObject);
        MonoBehaviourSingleton<TypeController>.Instance.AnalyzePlayerPrefs();
        MonoBehaviourSingleton<TypeController>.Instance.SetViewCaliRayEmitter(this.RayEmitter);

        MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartDecreaseBrightness();

    }

    /// <summary>
    /// For the picture scene, only the ray emitter is rebound.
    /// </summary>
    public void LoadedPictureScene()
    {
        InputManager.SetRayEmitter(GameObject.Find("LauncherApp"), this.RayEmitter.gameObject);
    }

    void StartUnLoadAnimation()
    {
        // Returning here on a null array also skips Resources.UnloadUnusedAssets.
        if (ObjectsToHide == null)
        {
            return;
        }

        // Lets Unity free assets that the unloaded scene no longer references.
        Resources.UnloadUnusedAssets();

        for (int i = 0; i < ObjectsToHide.Length; i++)
        {
            if (ObjectsToHide[i] == null)
            {
                continue;
            }
            ObjectsToHide[i].SetActive(true);
        }
    }

    void UnLoadedScene()
    {
        if (_onReturToMainScene != null)
        {
            _onReturToMainScene();
            _onReturToMainScene = null;
        }
    }

    void CompleteUnLoadAnimation()
    {
        // Input goes back to the most recent popup window before the state returns to Main, which
        // makes Load usable again.
        InputManager.SwitchRaycastModule(MonoBehaviourSingleton<PopupManager>.Instance.LatestPopWindow, ! solvodex.DayDreamControllerAdaptor.isDayDreamModule);
        _state = SceneState.Main;
    }

    /// <summary>
    /// Goes straight to VideoPlayHandler and does not check _state here.
    /// </summary>
    public bool LoadMovieCinema(
        string sdSrc,
        string hdSrc,
        string title,
        GameObject callObj,
        int mode = -1,
        OnReturnDelegate onReturn = null
        )
    {
        return MonoBehaviourSingleton<VideoPlayHandler>.Instance.PlayMovie(sdSrc, hdSrc, title, callObj, mode, onReturn);
    }

    public bool LoadPicBrowser(string path)
    {
        if (State != SceneState.Main)
        {
            Debug.LogWarning("Attempt to load Cinema while already loaded or is loading.");
            return false;
        }
        else
        {
            // The chosen path is stored in prefs under "VideoFile" before the scene loads.
            PlayerPrefs.SetString("VideoFile", path);
            // The picture opens as it was last shown: flat, or as a panorama.
            VideoStartArgs args = new VideoStartArgs();
            args.VideoPath = path;
            // AnalyzeDataBase fills args.Panoed from the stored record for this path.
            MonoBehaviourSingleton<ReadDataBase>.Instance.AnalyzeDataBase(args);
            PlayerPrefs.SetInt("Panoed", args.Panoed);
            // The Main check above has already passed, so Load starts the transition and returns
            // true.
            return Load(PIC_BROWSER_SCENE);
        }
    }


    /// <summary>
    /// Only the Cinema and PicBrowser states respond; in Main or LOADING the message is ignored.
    /// </summary>
    private void onSolvodexPointerModuleChange(solvodex.MessageBase message)
    {
        if (_state == SceneState.Cinema)
        {
            InputManager.SwitchRaycastModule(GameObject.Find("CinemaViewCalibrator/LauncherApp"),  !solvodex.DayDreamControllerAdaptor.isDayDreamModule);
        }

        if (_state == SceneState.PicBrowser)
        {
            InputManager.SwitchRaycastModule(GameObject.Find("PicBrowser/LauncherApp"), ! solvodex.DayDreamControllerAdaptor.isDayDreamModule);
        }
    }
}
