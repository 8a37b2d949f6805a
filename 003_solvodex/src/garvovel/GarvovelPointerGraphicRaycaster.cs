using UnityEngine.UI;

namespace garvovel
{
    /// <summary>
    /// The graphic raycaster that the controller's pointer ray uses; InputManager switches it on
    /// and off against the gaze raycaster.
    /// </summary>
    public class GarvovelPointerGraphicRaycaster : GraphicRaycaster
    {
    }
}
