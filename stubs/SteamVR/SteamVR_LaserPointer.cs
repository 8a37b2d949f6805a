// Stand-in for the SteamVR plug-in's SteamVR_LaserPointer: plain replacement so the tutorial's code runs; not the
// real component. There is no physics here, so the host says what the controller's beam hits (HostPoint); each
// frame the pointer raises PointerOut when its hit changes or stops being active, and PointerIn for a new hit, as
// the plug-in does after its raycast.
using UnityEngine;

public struct PointerEventArgs
{
    public uint controllerIndex;
    public Transform target;
}

public delegate void PointerEventHandler(object sender, PointerEventArgs e);

public class SteamVR_LaserPointer : MonoBehaviour
{
    public event PointerEventHandler PointerIn;
    public event PointerEventHandler PointerOut;

    private Transform _aimed;
    private Transform _previousContact;

    // Host: the beam is aimed at this object (null: at nothing).
    public void HostPoint(Transform target)
    {
        _aimed = target;
    }

    void Update()
    {
        Transform hit = _aimed != null && _aimed.gameObject.activeInHierarchy ? _aimed : null;
        PointerEventArgs e;
        e.controllerIndex = GetComponent<SteamVR_TrackedController>().controllerIndex;
        if (_previousContact != null && _previousContact != hit)
        {
            e.target = _previousContact;
            _previousContact = null;
            if (PointerOut != null)
            {
                PointerOut(this, e);
            }
        }
        if (hit != null && _previousContact != hit)
        {
            e.target = hit;
            _previousContact = hit;
            if (PointerIn != null)
            {
                PointerIn(this, e);
            }
        }
    }
}
