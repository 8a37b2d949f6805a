// Stand-in for the SteamVR plug-in's SteamVR_TrackedObject: plain replacement so the tutorial's code runs; not the
// real component. No pose is tracked here, so the device index it is given moves nothing.
using UnityEngine;

public class SteamVR_TrackedObject : MonoBehaviour
{
    public void SetDeviceIndex(int index)
    {
    }
}
