/*
 * Singleton that drives one Transition component per listed camera. On enable, it finds or adds a
 * Transition on each non-null camera and disables it. Callers then turn them on with
 * EnableTransitions, push one shared value with UpdateAnimation and read the mean back with
 * GetAverageValueOfTrans.
 */
using UnityEngine;

public class TransitionManager : MonoBehaviourSingleton<TransitionManager>
{
    public Camera[] cameras;
    Transition[] _trans;
    void OnEnable()
    {
        InitTrans();
    }

    void InitTrans()
    {
        if (cameras == null) {
            return;
        }
        if (cameras.Length <= 0) {
            return;
        }
        // Slots match the camera indexes, so a null camera leaves a null slot that every method
        // skips.
        _trans = new Transition[cameras.Length];
        for (int i = 0; i < cameras.Length; i++) {
            Camera c = cameras[i];
			if (c == null) {
				continue;
			}
            _trans[i] = c.gameObject.GetComponent<Transition>();
            if (_trans[i] == null) {
                _trans[i] = c.gameObject.AddComponent<Transition>();
            }
            _trans[i].enabled = false;
        }
    }


    public void UpdateAnimation(float t)
    {
        if (_trans == null) {
            return;
        }
        for (int i = 0; i < _trans.Length; i++) {
            if (_trans[i] == null) {
                continue;
            }
            _trans[i].SetValue(t);
        }
    }

    public float GetAverageValueOfTrans()
    {
        float totalvalue = 0;
        int count = 0;
        if (_trans == null) {
            return 0;
        }
        for (int i = 0; i < _trans.Length; i++) {
            if (_trans[i] == null) {
                continue;
            }
            totalvalue += _trans[i].GetValue();
            count++;
        }
        // Averages only the non-null slots; for example, values 0.2 and 0.6 give 0.4. With no
        // slots it returns 0.
        return count > 0 ? totalvalue / count : 0;
    }

    public void EnableTransitions(bool enable)
    {
        if (_trans == null) {
            return;
        }
        for (int i = 0; i < _trans.Length; i++) {
            if (_trans[i] == null) {
                continue;
            }
            _trans[i].enabled = enable;
        }
    }
        
}
