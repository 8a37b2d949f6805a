/*
 * Wraps CinemaAmbientLightManager fades with three flags: the before callbacks mark a fade as
 * running, and the after callbacks switch all cinema objects, set IsLightOn and clear the flag.
 * SceneLoader waits while either in-progress flag is set before it unloads.
 */
using UnityEngine;

public class SwitchLight : MonoBehaviourSingleton<SwitchLight>
{

    [HideInInspector]
    public bool IsTurningOff = false;
    [HideInInspector]
    public bool IsTurningOn = false;
    [HideInInspector]
    public bool IsLightOn = true;

    public void StartTurnOffLight()
    {
        // Only an ongoing turn-off blocks this; a turn-on that is still running does not.
        if (IsTurningOff)
            return;

        MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartTurnOffLight(BeforeTurnOffLight, AfterTurnOffLight);
    }

    public void StartTurnOnLight()
    {
        if (IsTurningOn)
            return;

        MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartTurnOnLight(BeforeTurnOnLight, AfterTurnOnLight);
    }

    void BeforeTurnOffLight()
    {
        IsTurningOff = true;
    }

    void AfterTurnOffLight()
    {
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchAllObj(false);
        IsLightOn = false;
        IsTurningOff = false;
    }

    void BeforeTurnOnLight()
    {
        IsTurningOn = true;
    }

    void AfterTurnOnLight()
    {
        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchAllObj(true);
        IsTurningOn = false;
        IsLightOn = true;
    }
}
