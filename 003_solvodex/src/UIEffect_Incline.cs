/*
 * Tilts the TargetObj objects about their local Y axis toward the point where the pointer ray hits
 * this element, and shifts the last target sideways and along z. On pointer enter, StartEnter
 * waits ResponseDelay and eases into the tilt for the current hit point. It then sets _focus,
 * after which Update recomputes the pose each frame through Moving. On exit, _focus is cleared and
 * StartExit eases the rotation back to zero and the last target back to the position this element
 * had at Start. Pointer data comes from one of two input modules, chosen by
 * DayDreamControllerAdaptor.isDayDreamModule.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

[DisallowMultipleComponent]
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class UIEffect_Incline : UIEffectBase, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Must hold at least one element: Moving, StartEnter and StartExit index its last entry, and
    /// only that entry also receives the position offset.
    /// </summary>
    public GameObject[] TargetObj;
    /// <summary>
    /// Flips the sign of the tilt. With Invert false, a hit to the right of the origin gives a
    /// negative Y angle.
    /// </summary>
    public bool Invert;

    [SerializeField]
    float _deg = 10;

    /// <summary>
    /// Set only when StartEnter finishes. While it is false Update returns at once, so per-frame
    /// tracking never runs alongside the enter or exit easing.
    /// </summary>
    bool _focus;
    Vector3 _initPosition;
    /// <summary>
    /// Euler angles last written by Moving; StartExit eases from these toward zero.
    /// </summary>
    Vector3 _rotaData;
    RectTransform _rectTrans;
    /// <summary>
    /// When false, the property getters ignore the config manager's PopParameters and use the
    /// serialized values.
    /// </summary>
    public bool UseConfigManager = true;

    [SerializeField] private AnimationCurve _anmExitCurve = AnimationCurve.Linear(0, 0, 1, 1);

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

    [SerializeField] private AnimationCurve _anmEnterCurve = AnimationCurve.Linear(0, 0, 1, 1);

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

    protected override void Start()
    {
        base.Start();

        // Exit target for the last TargetObj, captured from this element rather than from the
        // target.
        _initPosition = transform.localPosition;
        _rectTrans = transform.GetComponent<RectTransform>();
        _focus = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Cleared so that Update does not track again after re-enabling until a new enter
        // completes.
        _focus = false;
    }

    void Update()
    {
        if (_focus == false)
        {
            return;
        }

        if (EventSystem.current == null)
        {
            return;
        }

        PointerEventData cevn;

        //Daydream使っているかどうかの分岐
        if (solvodex.DayDreamControllerAdaptor.isDayDreamModule)
        {//Daydream GoogleVR
            var im = EventSystem.current.currentInputModule as garvovel.GarvovelPointerInputModule;
            if (im == null)
            {
                return;
            }
            cevn = im.Impl.CurrentEventData;
        }
        else
        {//NONE Daydrem PointerCusotom
            var im = EventSystem.current.currentInputModule as solvodex.SolvodexPointerInputModule;
            if (im == null)
            {
                return;
            }
            cevn = im.LastPointerEventData(-1);
        }



        // worldToLocalMatrix converts the ray's world hit point into this element's local space,
        // so x is measured from its origin.
        var focusPos = transform.worldToLocalMatrix.MultiplyPoint(cevn.pointerCurrentRaycast.worldPosition);

        Moving(focusPos);

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Cancels a running exit, so re-entering partway through the exit starts the enter from
        // the pose the exit left behind.
        StopAllCoroutines();
        StartCoroutine(StartEnter());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Cleared before the coroutines stop, so Update stops tracking in the same frame. An enter
        // still waiting out ResponseDelay is cancelled here as well.
        _focus = false;
        StopAllCoroutines();
        StartCoroutine(StartExit());
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    void Moving(Vector2 focusPos)
    {

        // Example: a width of 200 and focusPos.x = 50 give pX = 0.5; with _deg 10 and Invert
        // false, ey = -5 degrees.
        float pX = focusPos.x / (_rectTrans.rect.width / 2);
        Quaternion rot = new Quaternion();
        float ey = pX * (Invert ? _deg : -_deg);
        _rotaData = new Vector3(0, ey, 0);
        rot = Quaternion.Euler(_rotaData);

        // Abs applies only to pX, so the shift keeps the sign of focusPos.x. With focusPos.x = 50
        // and pX = 0.5, px = local x + 0.1 × 0.5 × 50 = local x + 2.5.
        var px = _rectTrans.localPosition.x + 0.1f * Mathf.Abs(pX) * focusPos.x;
        // -500 / 10 is integer division, so z is this element's local z minus 50.
        Vector3 localPos = new Vector3(px, _rectTrans.localPosition.y, _rectTrans.localPosition.z + -500 / 10);

        for (int i = 0; i < TargetObj.Length; i++)
        {
            TargetObj[i].transform.localRotation = rot;
        }
        // The position is built from this element's RectTransform but written to the last target.
        TargetObj[TargetObj.Length - 1].transform.localPosition = localPos;

    }

    IEnumerator StartEnter()
    {
        // The realtime wait ignores Time.timeScale. A pointer exit during the wait cancels the
        // coroutine before any tilt is applied.
        yield return new WaitForSecondsRealtime(ResponseDelay);


        if (EventSystem.current == null)
        {
            yield break;
        }

        PointerEventData cevn;

        //Daydream使っているかどうかの分岐
        if (solvodex.DayDreamControllerAdaptor.isDayDreamModule)
        {//Daydream GoogleVR
            var im = EventSystem.current.currentInputModule as garvovel.GarvovelPointerInputModule;
            if (im == null)
            {
                yield break;
            }
            cevn = im.Impl.CurrentEventData;
        }
        else
        {//NONE Daydrem PointerCusotom
            var im = EventSystem.current.currentInputModule as solvodex.SolvodexPointerInputModule;
            if (im == null)
            {
                yield break;
            }
            cevn = im.LastPointerEventData(-1);
        }

        // Computes the same pose as Moving, but from the hit point read once after the delay; the
        // pose is not updated while easing.
        var focusPos = transform.worldToLocalMatrix.MultiplyPoint(cevn.pointerCurrentRaycast.worldPosition);

        var pX = focusPos.x / (_rectTrans.rect.width / 2);

        var ey = pX * (Invert ? _deg : -_deg);
        var px = _rectTrans.localPosition.x + 0.1f * Mathf.Abs(pX) * focusPos.x;
        Quaternion rot = new Quaternion();

        Vector3 start = transform.localPosition, end = new Vector3(px, _rectTrans.localPosition.y, _rectTrans.localPosition.z + -500 / 10);
        float time = 0f;
        // A fixed 0.1 second window, independent of AnmDuration. time is advanced before t is
        // computed, so a deltaTime of 0.02 gives t = 0.2 on the first frame. Clamping makes the
        // last frame use curve(1).
        while (time <= 0.1f)
        {
            float dt = Time.deltaTime;
            time += dt;

            float t = time / 0.1f;
            t = Mathf.Clamp(t, 0, 1);
            t = AnmEnterCurve.Evaluate(t);

            // The angle eases from 0 to ey, regardless of the rotation the targets had before.
            rot = Quaternion.Euler(0, t * ey, 0);

            for (int i = 0; i < TargetObj.Length; i++)
            {
                TargetObj[i].transform.localRotation = rot;
            }
            Vector3 loc = start + t * (end - start);
            TargetObj[TargetObj.Length - 1].transform.localPosition = loc;

            yield return null;
        }
        // From here on, Update drives the pose through Moving each frame.
        _focus = true;
    }

    IEnumerator StartExit()
    {
        float time = 0f;
        Quaternion end = new Quaternion();

        // Starts from the last target's current position, so an exit that interrupts the enter
        // eases back from the partial pose.
        Vector3 startPos = TargetObj[TargetObj.Length - 1].transform.localPosition;

        while (time <= AnmDuration)
        {
            float dt = Time.deltaTime;
            time += dt;

            float t = time / AnmDuration;
            t = Mathf.Clamp(t, 0, 1);
            t = AnmExitCurve.Evaluate(t);

            // Linear blend of the Euler angles from _rotaData to zero, weighted by the curve. With
            // _rotaData.y = -5 and t = 0.5, the angle is -2.5.
            var rot = _rotaData + t * (Vector3.zero - _rotaData);
            end = Quaternion.Euler(rot);

            for (int i = 0; i < TargetObj.Length; i++)
            {
                TargetObj[i].transform.localRotation = end;
            }

            var loc = startPos + t * (_initPosition - startPos);
            TargetObj[TargetObj.Length - 1].transform.localPosition = loc;
            yield return null;
        }
    }
}
