/*
 * Moves this element along its local z axis to -AnmDistance while it is hovered and back to z = 0
 * afterwards, each time with a curve-eased coroutine over AnmDuration. Pointer events are counted,
 * so only the first enter and the exit that balances it start an animation. Manual suppresses
 * both, leaving Popup and Popback to be called instead. Every start stops the running coroutine
 * first, and the enter waits ResponseDelay before moving. Timing, distance and curves come from
 * the config manager's PopParameters when it is active and UseConfigManager is true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

[DisallowMultipleComponent]
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class UIEffect_Pop : UIEffectBase, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// When true, pointer events still update _hoverCount but start no animation.
    /// </summary>
    public bool Manual = false;

    /// <summary>
    /// Enters not yet matched by an exit; reset to 0 on disable.
    /// </summary>
    int _hoverCount;

    public bool UseConfigManager = true;

    [SerializeField] private AnimationCurve _anmExitCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    public AnimationCurve AnmExitCurve
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active == true && UseConfigManager == true)
            {
                return ConfigManager.Ref.PopParameters.AnmExitCurve;

            }
            else
            {
                return _anmExitCurve;
            }
        }
    }

    [SerializeField] private AnimationCurve _anmEnterCurve = AnimationCurve.EaseInOut(0, 0,1,1);

    public AnimationCurve AnmEnterCurve
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active == true && UseConfigManager == true)
            {
                return ConfigManager.Ref.PopParameters.AnmEnterCurve;

            }
            else
            {
                return _anmEnterCurve;
            }
        }
    }

    [SerializeField] private float _responseDelay = 0.3f;

    public float ResponseDelay
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active == true && UseConfigManager == true)
            {
                return ConfigManager.Ref.PopParameters.ResponseDelay;

            }
            else
            {
                return _responseDelay;
            }
        }
    } 

    [SerializeField] private float _anmDuration = 0.1f;

    public float AnmDuration
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active == true && UseConfigManager == true)
            {
                return ConfigManager.Ref.PopParameters.AnmDuration;

            }
            else
            {
                return _anmDuration;
            }
        }
    }


    [SerializeField] private float _anmDistance = 20f;

    public float AnmDistance
    {
        get
        {
            if (ConfigManager.IsValid() && ConfigManager.Ref.Active == true && UseConfigManager == true)
            {
                return ConfigManager.Ref.PopParameters.AnmDistance;

            }
            else
            {
                return _anmDistance;
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    void Update()
    {
    }

    void OnEnable()
    {
        base.OnEnable();

        Vector3 pos = transform.localPosition;
        // Puts the element at the rest depth whenever it is enabled, the same z that StartExit
        // eases back to.
        pos.z = 0;
        transform.localPosition = pos;

    }

    IEnumerator StartEnter()
    {
        // Waits in real time, unaffected by timeScale. An exit during the wait cancels the pop
        // before the element moves.
        yield return new WaitForSecondsRealtime(ResponseDelay);

        float time = 0f;

        Vector3 start = transform.localPosition, end = transform.localPosition;

        end.x = start.x;
        end.y = start.y;

        // The target is absolute: with AnmDistance 20 the element goes to z = -20 from wherever it
        // started, with x and y unchanged.
        end.z = -AnmDistance;

        // time is advanced before t is computed, and the clamp makes the final frame use curve(1);
        // with the default EaseInOut curve this lands exactly on the end.
        while (time <= AnmDuration)
        {
            float dt = Time.deltaTime;
            time += dt;

            float t = time / AnmDuration;
            t = Mathf.Clamp(t, 0, 1);
            t = AnmEnterCurve.Evaluate(t);

            Vector3 loc = start + t * (end - start);
            transform.localPosition = loc;

            yield return null;
        }

    }

    IEnumerator StartExit()
    {
        float time = 0f;
        Vector3 start = transform.localPosition, end = transform.localPosition;

        end.x = start.x;
        end.y = start.y;
        // The exit always returns to z = 0, whatever depth the enter reached.
        end.z = 0;

        while (time <= AnmDuration)
        {
            float dt = Time.deltaTime;
            time += dt;

            float t = time / AnmDuration;
            t = Mathf.Clamp(t, 0, 1);
            t = AnmExitCurve.Evaluate(t);

            Vector3 loc = start + t * (end - start);
            transform.localPosition = loc;

            yield return null;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _hoverCount++;

        // Example: two enters in a row give counts of 1 and then 2, and only reaching 1 starts the
        // pop. Only the exit that brings the count back to 0 starts the return.
        if (_hoverCount != 1)
        {
            return;
        }

        if (Manual == false)
        {
            StopAllCoroutines();
            StartCoroutine(StartEnter());
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _hoverCount--;

        if (_hoverCount != 0)
        {
            return;
        }

        if (Manual == false)
        {
            StopAllCoroutines();
            StartCoroutine(StartExit());
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _hoverCount = 0;
    }

    /// <summary>
    /// Meant for use with Manual; it still passes through ResponseDelay, like the pointer path.
    /// </summary>
    public void Popup()
    {
        StopAllCoroutines();
        StartCoroutine(StartEnter());
    }

    public void Popback()
    {
        StopAllCoroutines();
        StartCoroutine(StartExit());
    }
}
