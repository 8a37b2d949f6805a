/*
 * Drives the hover focus effect for one item under a FocusManager. Pointer entry asks the manager
 * to focus the item, and the manager then calls StartFadeOut on the new item and StartFadeIn on
 * the previous one. Start records the rest position and may turn the item to face away from the
 * manager's target. It also gives every child Graphic a ColorModulator channel and dims all but
 * the first. Both start methods stop running coroutines and run Fade, which eases child colors
 * between DimColor and white while sliding the item along its local forward axis by up to
 * FadeDelta.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;


/// <summary>
/// 焦点控制
/// </summary>
public class FocusController : MonoBehaviour, IPointerEnterHandler
{
    public enum ComPos
    {
        LEFT,MIDDLE,RIGHT
    }

    /// <summary>
    /// Built in Start from a delegate that finds the FocusManager on this object or a parent. Every
    /// later method reads DimColor, Duration, FadeDelta and the curve through it.
    /// </summary>
    private ComRef<FocusManager> _manager;
    private Graphic[] _graphics;
    private ColorModulator.ColorChannel[] _colorChannels;
    private Vector3 _position;
    public ComPos compos;
    /// <summary>
    /// StartFadeOut and StartFadeIn share this flag. Whichever runs first skips its rebuild step,
    /// because Start has just set up the channels.
    /// </summary>
    private bool _firstRun = true;

    void Start()
    {
        _manager = new ComRef<FocusManager>(delegate () { return this.GetComponentInParent<FocusManager>(); });

        InitFocusState();
        SaveState();
    }

    void OnEnable()
    {
        InputManager.RestoreInputModules();
    }

    private void InitFocusState() {

        if (_manager == null || !_manager.IsValid())
        {
            return;
        }

        // This is the rest position that Fade offsets from and RestoreState returns to.
        _position = this.transform.localPosition;

         if (_manager.Ref.AlwaysFaceTarget) {
            Vector3 up = this.transform.localToWorldMatrix.MultiplyVector(Vector3.up);
            Vector3 origin = this.transform.localToWorldMatrix.MultiplyPoint(Vector3.zero);
            // Moves the target along up to the item's own height, then mirrors it through the
            // item, so LookAt points the item's forward away from the target. Example: origin
            // (0,1,5), target (0,0,0) and up (0,1,0) give distance 1 and target (0,1,0), which
            // mirrors to (0,1,10).
            float distance = Vector3.Dot(origin, up) - Vector3.Dot(_manager.Ref.TargetPosition, up);
            Vector3 target = _manager.Ref.TargetPosition + up * distance;
            target = origin * 2 - (target);
            this.transform.LookAt( target, up);

        }
    }

    public void SaveState()
    {
        if (!_manager.IsValid())
        {
            return;
        }
        // Includes inactive children. Index 0 of this array keeps its color in SaveState,
        // ResetPopupState and Fade.
        _graphics = GetComponentsInChildren<Graphic>(true);
        if (_graphics == null || _graphics.Length == 0)
        {
            return;
        }
        _colorChannels = new ColorModulator.ColorChannel[_graphics.Length];
        for (int i = 0; i < _graphics.Length; ++i)
        {

            var g  = _graphics[i].GetComponent<ColorModulator>();
            if (g == null)
            {
                g = _graphics[i].gameObject.AddComponent<ColorModulator>();
            }
            // A new channel is allocated on every call, so each StartFadeIn after the first
            // allocates again.
            _colorChannels[i] = g.AllocChannel();
            if (i != 0)
            {
                _colorChannels[i].Value = _manager.Ref.DimColor;
            }
        }


    }

    public void ResetPopupState()
    {

        var defaultColorChannel = new ColorModulator.ColorChannel();

        _graphics = GetComponentsInChildren<Graphic>(true);

        _colorChannels = new ColorModulator.ColorChannel[_graphics.Length];


        for (int i = 0; i < _graphics.Length; ++i)
        {

            var g = _graphics[i].GetComponent<ColorModulator>();
            if (g != null)
            {
                // The channel DeAllocate returns replaces the stored one. Graphics without a
                // modulator all get the same default channel object.
                _colorChannels[i] = g.DeAllocate();
            }
            else {
                _colorChannels[i] = defaultColorChannel;
            }

            if (i != 0)
            {
                _colorChannels[i].Value = Color.white;
            }
        }



    }

    private void RestoreState()
    {
        this.transform.localPosition = this._position;
    }

    IEnumerator Fade(int sign = -1)
    {
        float time = 0;
        if (_graphics == null)
        {
            yield break;
        }

        // Advances one step per frame until elapsed time passes Duration. Clamping makes the last
        // frame land on the curve's end.
        while (time <= _manager.Ref.Duration)
        {

            float dt = Time.deltaTime;
            time += dt;
            float t = time / _manager.Ref.Duration;
            t = Mathf.Clamp(t, 0, 1);

            t = _manager.Ref.FadeCurve.Evaluate(t);
            if (sign == -1)
            {
                // For a fade in, the eased value runs backwards, from the focused state to the
                // dimmed one.
                t = 1 - t;
            }
            // A t of 0 gives DimColor and a t of 1 gives white. Example with FadeDelta 200 and t
            // 0.5: the color is halfway between the two, and the item sits 100 units from rest,
            // against its local forward axis.
            Color color = Color.white + (((_manager.Ref.DimColor - Color.white)) * (1 - t));
            float distance = _manager.Ref.FadeDelta * t;

            Vector3 offset = this.transform.localRotation * Vector3.forward;

            offset *= distance;

            this.transform.localPosition = this._position  - offset;
            for (int i = 0; i < _graphics.Length; i++)
            {
                if (i == 0)
                {
                    continue;
                }
                _colorChannels[i].Value = color;
            }
            yield return null;
        }

        if (sign == -1)
        {
            // After a fade in, the item snaps back to its exact rest position.
            RestoreState();
        }
        yield return null;
    }

    public void StartFadeOut()
    {
        if (!_manager.IsValid())
        {
            return;
        }

        base.StopAllCoroutines();
        // Puts the item last among its siblings, so it draws above them in a UI hierarchy.
        transform.SetAsLastSibling();

        if (!_firstRun)
        {
            ResetPopupState();
        }
        else
        {
            _firstRun = false;
        }

        base.StartCoroutine(Fade(1));
    }

    public void StartFadeIn()
    {
        if (!_manager.IsValid())
        {
            return;
        }
        base.StopAllCoroutines();

        if (!_firstRun)
        {
            SaveState();
        }
        else
        {
            _firstRun = false;
        }

        base.StartCoroutine(Fade(-1));

    }

    public void OnPointerEnter(PointerEventData eventData)
    {

        // Hovering only changes focus while the manager component is enabled.
        if(_manager.IsValid() && _manager.Ref.enabled) { 
            _manager.Ref.SetFocus(this);
        }
    }
}
