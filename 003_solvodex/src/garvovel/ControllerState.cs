using UnityEngine;

namespace garvovel
{
    /// <summary>
    /// A controller state snapshot that an IControllerProvider fills: what GarvovelController
    /// exposes, as the device reports it at one moment. The touch position runs from (0, 0) at the
    /// pad's top left to (1, 1) at its bottom right.
    /// </summary>
    internal class ControllerState
    {
        internal GarvovelConnectionState connectionState = GarvovelConnectionState.Disconnected;
        internal string errorDetails = string.Empty;
        internal Quaternion orientation = Quaternion.identity;
        internal bool isTouching;
        internal Vector2 touchPos;
        internal bool triggerButtonState;
        internal bool appButtonState;
        internal bool homeButtonState;
        internal bool returnButtonState;
        internal bool recentered;
    }
}
