/*
 * Plays a 16-frame flipbook on the "Curtain/Loading" child while video is not yet prepared or
 * frames have stopped arriving. StartLoadingAnimation picks a stop condition and callback by
 * cause, shows the panel and starts the coroutine. The coroutine redraws each frame until the
 * condition holds, then runs the callback and hides the panel. A frame-available subscription made
 * in Start feeds the stall check in Update.
 */
using System.Collections;
using UnityEngine;
using solvodex;

public class LoadingAnimationManager : MonoBehaviourSingleton<LoadingAnimationManager>
{
    [Tooltip("The FPS of the LoadingAnimation")]
    public float AnimationFPS = 25f;

    private Texture[] LoadingTextures;
    private ComRef<SolvodexUISimpleButton> _LoadingCurtain;
    private ComRef<GameObject> _LoadingPanel;

    public delegate void PreparedCallback();
    public delegate void StuckResumeCallback();

    private bool isStucking = false;
    /// <summary>
    /// Time of the last decoded frame; Update compares it with Time.time to detect a stall.
    /// </summary>
    private float lastFrameAvailTime;

    /// <summary>
    /// True while no animation runs. The coroutine clears it on its first step and sets it again on
    /// exit.
    /// </summary>
    private bool _CoroutineDone = true;

    public PreparedCallback _PrepardCallback;
    public PreparedCallback _StuckResumeCallback;
    private StopAnitmationReason _StopReason;
    private StopAnimationCallback _StopCallback;

    delegate bool StopAnitmationReason();
    delegate void StopAnimationCallback();

    void Start()
    {
        // Each new frame records the time and ends any stall, which is the stop condition for
        // _Stuck.
        MonoBehaviourSingleton<VideoPlayer>.Instance._onFrameAvailable += () =>
        {
            lastFrameAvailTime = Time.time;
            if (isStucking) isStucking = false;
        };
    }

    void Update()
    {
        // Runs every frame while playback stalls for at least 2 s. The stall is marked before the
        // start, whose first step already checks it; later start calls are ignored because the
        // coroutine is already running.
        if ((Time.time - lastFrameAvailTime) >= 2f && MonoBehaviourSingleton<VideoPlayer>.Instance.IsPlaying)
        {
            isStucking = true;
            StartLoadingAnimation(LoadingCause._Stuck);
        }
    }

    void InitLoadingTexture()
    {
        // Loads only once, from paths ending in 1 to 16; a missing resource leaves a null slot.
        if (LoadingTextures != null && LoadingTextures.Length > 0) return;

        LoadingTextures = new Texture[16];

        for (int i = 0; i != LoadingTextures.Length; ++i)
        {
            LoadingTextures[i] = (Texture)Resources.Load("windows/cinema/Loading/" + (i + 1));
        }
    }

    void InitLoadingObj()
    {
        // Both references wrap a lookup of the same child and are created only once.
        if (_LoadingCurtain != null && _LoadingPanel != null) return;

        _LoadingPanel = new ComRef<GameObject>(() =>
        {
            return transform.Find("Curtain/Loading").gameObject;
        });

        _LoadingCurtain = new ComRef<SolvodexUISimpleButton>(() =>
        {
            return transform.Find("Curtain/Loading").GetComponent<SolvodexUISimpleButton>();
        });

    }

    public void StartLoadingAnimation(LoadingCause _cause)
    {
        // StartCoroutine runs the coroutine up to its first yield before returning. So
        // _CoroutineDone is already false when this call returns, and later calls are skipped.
        if (!_CoroutineDone) return;  // skip if the coroutine is running
        // Textures, objects and the stop condition must be ready first, because the coroutine
        // reads them on its first step.
        InitLoadingTexture();
        InitLoadingObj();
        InitStopReasonAndCallback(_cause);
        _LoadingPanel.Ref.SetActive(true);

        StartCoroutine(_LoadingAnimation());

    }

    void InitStopReasonAndCallback(LoadingCause _cause)
    {
        switch (_cause)
        {
            case LoadingCause._Stuck:
                _StopReason = () =>
                {
                    return !isStucking; // stop if not stucking
                };
                // _StopCallback is assigned only when the public callback is set. The wrapper
                // reads that field when it runs, so a later reassignment is honored.
                if (_StuckResumeCallback != null)
                    _StopCallback = () =>
                    {
                        _StuckResumeCallback();
                    };
                break;

            case LoadingCause._Not_Prepared:
                _StopReason = () =>
                {
                    return MonoBehaviourSingleton<VideoPlayer>.Instance.IsReady && MonoBehaviourSingleton<VideoPlayer>.Instance.StartSeekComplete;  // stop if prepared 
                };
                if (_PrepardCallback != null)
                    _StopCallback = () =>
                    {
                        _PrepardCallback();
                    };
                break;

            default:
                break;
        }

    }

   public IEnumerator _LoadingAnimation()
    {
        _CoroutineDone = false;

        float time = 0f;
        int _picCount = LoadingTextures.Length;

        int lastIndex = -1;

        while (true)
        {
            time += Time.deltaTime;

            // Frame index from elapsed time. Example at 25 FPS: 0.5 s gives 12, and 1 s gives 25 %
            // 16 = 9.
            int currentIndex = (int)(AnimationFPS * time) % _picCount;

            // The image is reassigned only when the index changes.
            if (currentIndex != lastIndex)
                _LoadingCurtain.Ref.NormalImage = LoadingTextures[currentIndex];

            lastIndex = currentIndex;

            // Checked after drawing, so at least one frame is shown even if the condition already
            // holds.
            if (_StopReason())
            {
                if (_StopCallback != null)
                    _StopCallback();
                _LoadingPanel.Ref.SetActive(false);
                break;
            }

            yield return null;

        }

        _CoroutineDone = true;

    }
}
