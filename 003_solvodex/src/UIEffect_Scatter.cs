/*
 * Animates the active Graphics under this object between their recorded world positions and random
 * scattered positions. Show records positions if none are held, picks new scatter points, eases
 * every graphic except the first back home from them, and then snaps them home. Hide eases them
 * from home out to new scatter points and leaves them there. _displaced shows whether home
 * positions are held, so a Show after a Hide restores the originals instead of recording the
 * scattered ones. Show runs from Start in play mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[DisallowMultipleComponent]
public class UIEffect_Scatter : UIEffectBase
{
    Graphic[] _graphics;
    Vector3[] _positions;
    /// <summary>
    /// One random target per graphic, regenerated by every Show and Hide.
    /// </summary>
    Vector3[] _scaterredPositions;
    /// <summary>
    /// True from PushState until PopState; while it is true, _positions is kept as the home
    /// positions.
    /// </summary>
    bool _displaced;

    public AnimationCurve ShowAnmCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public AnimationCurve HideAnmCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float Duration = 1.0f;

    void Start()
    {
        base.Start();

        if (UnityEngine.Application.isPlaying == true)
        {
            Show();
        }
    }

    void PushState()
    {
        // Only active graphics are collected, and the array is rebuilt only when no home positions
        // are held.
        _graphics = GetComponentsInChildren<Graphic>();
        _positions = new Vector3[_graphics.Length];
        _scaterredPositions = new Vector3[_graphics.Length];
        for (int i = 0; i < _graphics.Length; i++)
        {
            _positions[i] = _graphics[i].transform.position;
        }
        _displaced = true;
    }

    void Scater()
    {
        float dist = 500;
        for (int i = 0; i < _graphics.Length; i++)
        {
            // The integer overload of Random.Range gives 0 to 359 here, and 500 to 999 for dirz
            // below.
            float rad = UnityEngine.Random.Range(0, 360);
            float dirx = dist * Mathf.Sin(rad);
            float diry = dist * Mathf.Cos(rad);
            float dirz = UnityEngine.Random.Range(500, 1000);
            // x and y lie on a circle of radius 500 around the world origin, not around the
            // graphic's own position. z lies 500 to 999 units below the graphic's original z.
            _scaterredPositions[i] = new Vector3(dirx, diry, _positions[i].z - dirz);
        }
    }

    void Update()
    {
    }

    void PopState()
    {
        _displaced = false;
        for (int i = 0; i < _graphics.Length; i++)
        {
            // Index 0 is skipped here and in Eval. When this object has its own Graphic, that
            // Graphic comes first in the array, so it stays in place.
            if (i == 0) continue;
            _graphics[i].transform.position = _positions[i];
        }
    }

    void Eval(float t)
    {
        for (int i = 0; i < _graphics.Length; i++)
        {
            if (i == 0) continue;
            // t = 0 gives the scattered point and t = 1 the original. Example: an original of
            // (0,0,0), a scattered point of (500,0,-700) and t = 0.5 give (250,0,-350).
            _graphics[i].transform.position = _scaterredPositions[i] + (_positions[i] - _scaterredPositions[i]) * t;
        }
    }


    IEnumerator StartShow()
    {
        float time = 0f;
        if (!_displaced) PushState();
        Scater();

        while (time <= Duration)
        {
            float dt = Time.deltaTime;
            time += dt;

            float t = time / Duration;
            t = Mathf.Clamp(t, 0, 1);
            t = ShowAnmCurve.Evaluate(t);

            Eval(t);
            yield return null;
        }

        // Snaps to the exact originals even if the curve does not end at 1, and clears _displaced
        // so the next call records fresh positions.
        PopState();
    }

    IEnumerator StartHide()
    {
        float time = 0f;
        if (!_displaced) PushState();
        Scater();

        while (time <= Duration)
        {
            float dt = Time.deltaTime;
            time += dt;

            float t = time / Duration;
            t = Mathf.Clamp(t, 0, 1);
            t = HideAnmCurve.Evaluate(t);
            // The hide animation runs from the original positions toward freshly randomised
            // scattered positions, and the graphics are then left at the scattered positions.
            Eval(1 - t);
            yield return null;
        }
        // Eval(0) puts each graphic exactly on its scatter point. _displaced stays true, so the
        // next Show reuses the recorded originals.
        Eval(0);
    }

    public void Show()
    {
        // Stopping first keeps two coroutines from writing positions in the same frame.
        StopAllCoroutines();
        StartCoroutine(StartShow());
    }

    public void Hide()
    {
        StopAllCoroutines();
        StartCoroutine(StartHide());
    }
}
