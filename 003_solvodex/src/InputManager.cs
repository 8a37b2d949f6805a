/*
 * Static helpers that switch the current EventSystem's input modules, and a window's raycasters,
 * between the gaze path and the Garvovel pointer path. They also ask whichever module is active
 * what the pointer is over. Three module kinds are recognised (Solvodex pointer, Garvovel pointer
 * and PC), tried in that order, and the first match answers; any other module yields null.
 * isIntercept is shared state that makes RestoreInputModules do nothing while it is set, and a
 * small static cache lets CurrentRaycastClickable skip component lookups while the hovered object
 * stays the same.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;
using garvovel;
using UnityEngine.UI;

public static class InputManager
{
    public static void DisableInputModules()
    {
        if (UnityEngine.EventSystems.EventSystem.current == null)
        {
            return;
        }

        // Every module on the EventSystem's object is disabled, so no UI events flow until
        // something re-enables them, such as RestoreInputModules.
        BaseInputModule[] baseInputModules = UnityEngine.EventSystems.EventSystem.current.gameObject.GetComponents<BaseInputModule>();
        if (baseInputModules.Length == 0)
        {
            return;
        }

        for (int i = 0; i < baseInputModules.Length; ++i)
        {
            baseInputModules[i].enabled = false;
        }
    }

    public static bool isIntercept = false;

    public static void RestoreInputModules()
    {
        // While isIntercept is true, the modules stay as DisableInputModules left them.
        if (isIntercept)
        {
            return;
        }
        if (UnityEngine.EventSystems.EventSystem.current == null)
        {
            return;
        }

        BaseInputModule[] baseInputModules = UnityEngine.EventSystems.EventSystem.current.gameObject.GetComponents<BaseInputModule>();
        if (baseInputModules.Length == 0)
        {
            return;
        }

        // Only one path stays enabled: either the Garvovel pointer module, or every other module,
        // depending on the controller mode.
        bool pointerModuleActive = !DayDreamControllerAdaptor.isDayDreamModule;

        for (int i = 0; i < baseInputModules.Length; ++i)
        {
            if (baseInputModules[i] is GarvovelPointerInputModule)
            {
                baseInputModules[i].enabled = !pointerModuleActive;
            }
            else
            {
                baseInputModules[i].enabled = pointerModuleActive;
            }
        }
    }

    public static void SwitchRaycastModule(GameObject window, bool useGazeCursor)
    {
        if (null == window)
        {
            return;
        }

        // The true argument also reaches raycasters on inactive children, so they are already set
        // when those objects are shown.
        SolvodexUIRaycaster[] gazeRaycasters = window.GetComponentsInChildren<SolvodexUIRaycaster>(true);
        foreach (SolvodexUIRaycaster r in gazeRaycasters)
        {
            r.enabled = useGazeCursor;
        }

        GarvovelPointerGraphicRaycaster[] pointerRaycasters = window.GetComponentsInChildren<GarvovelPointerGraphicRaycaster>(true);
        foreach (GarvovelPointerGraphicRaycaster r in pointerRaycasters)
        {
            r.enabled = !useGazeCursor;
        }
    }

    public static void DisableAllRaycastModule(GameObject window)
    {
        // Without the includeInactive flag, only raycasters on active objects are disabled here.
        SolvodexUIRaycaster[] gazeRaycasters = window.GetComponentsInChildren<SolvodexUIRaycaster>();
        foreach (SolvodexUIRaycaster r in gazeRaycasters)
        {
            r.enabled = false;
        }

        GarvovelPointerGraphicRaycaster[] pointerRaycasters = window.GetComponentsInChildren<GarvovelPointerGraphicRaycaster>();
        foreach (GarvovelPointerGraphicRaycaster r in pointerRaycasters)
        {
            r.enabled = false;
        }
    }

    public static void SetRayEmitter(GameObject window, GameObject rayEmitter)
    {
        // Only gaze raycasters take a ray emitter; pointer raycasters are left as they are.
        SolvodexUIRaycaster[] gazeRaycasters = window.GetComponentsInChildren<SolvodexUIRaycaster>(true);
        foreach (SolvodexUIRaycaster r in gazeRaycasters)
        {
            r.RayEmitter = rayEmitter;
        }
    }

    public static GameObject GetCurrentRaycastGameObject()
    {
        SolvodexPointerInputModule gazeInput = EventSystem.current.currentInputModule as SolvodexPointerInputModule;

        if (gazeInput != null)
        {
            // Gaze and PC modules are read through the left-mouse pointer id, and missing event
            // data gives a null result.
            PointerEventData data = gazeInput.LastPointerEventData(PointerInputModule.kMouseLeftId);
            if (data == null)
                return null;
            return data.pointerCurrentRaycast.gameObject;
        }

        GarvovelPointerInputModule pointerInput = EventSystem.current.currentInputModule as GarvovelPointerInputModule;
        if (pointerInput != null)
        {
            return pointerInput.Impl.GetCurrentGameObject();
        }

        PCInputModule pcInput = EventSystem.current.currentInputModule as PCInputModule;
        if (pcInput != null)
        {
            PointerEventData pcData = pcInput.LastPointerEventData(PointerInputModule.kMouseLeftId);
            if (pcData == null)
                return null;
            return pcData.pointerCurrentRaycast.gameObject;
        }

        return null;
    }

    static GameObject _lastRaycastResult;
    static GameObject _currentRaycastResult;
    static bool _lastResultClickable;
    static bool _currentResultClickable;

    public static bool CurrentRaycastClickable()
    {
        _currentRaycastResult = GetCurrentRaycastGameObject();

        if (null == _currentRaycastResult)
        {
            return false;
        }

        // When the object is the same as on the last call, the cached answer is returned without
        // any GetComponent. A null hit returns false but keeps the cache, so coming back to the
        // previous object still uses it.
        if (_currentRaycastResult == _lastRaycastResult)
        {
            return _lastResultClickable;
        }

        _lastRaycastResult = _currentRaycastResult;
        _currentResultClickable = false;
        // Clickable means the object's Graphic, or failing that the first UIBehaviour that
        // GetComponent finds, itself implements IPointerClickHandler; other handler components on
        // the object are not checked.
        Graphic g = _currentRaycastResult.GetComponent<Graphic>();
        if (null != g && g is IPointerClickHandler)
        {
            _currentResultClickable = true;
        }
        else
        {
            UIBehaviour u = _currentRaycastResult.GetComponent<UIBehaviour>();
            if (null != u && u is IPointerClickHandler)
            {
                _currentResultClickable = true;
            }
        }

        _lastResultClickable = _currentResultClickable;

        return _currentResultClickable;
    }

    public static PointerEventData GetCurrentPointerData()
    {
        PointerEventData currentData = null;

        BaseInputModule currentModule = EventSystem.current.currentInputModule;
        if (currentModule is SolvodexPointerInputModule)
        {
            currentData = (currentModule as SolvodexPointerInputModule).LastPointerEventData(PointerInputModule.kMouseLeftId);
        }
        else if (currentModule is PCInputModule)
        {
            currentData = (currentModule as PCInputModule).LastPointerEventData(PointerInputModule.kMouseLeftId);
        }
        else if (currentModule is GarvovelPointerInputModule)
        {
            // The Garvovel module exposes its event data through Impl rather than through a
            // pointer-id lookup.
            currentData = (currentModule as GarvovelPointerInputModule).Impl.CurrentEventData;
        }

        return currentData;
    }

}
