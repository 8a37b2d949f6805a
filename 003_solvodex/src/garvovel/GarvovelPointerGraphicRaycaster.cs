namespace garvovel
{
    /// <summary>
    /// The graphic raycaster that the controller's pointer ray uses; InputManager switches it on
    /// and off against the gaze raycaster. It tests the canvas's graphics as the gaze raycaster
    /// does, along the ray from the emitter GarvovelPointerInputModule gives it.
    /// </summary>
    public class GarvovelPointerGraphicRaycaster : solvodex.SolvodexUIRaycaster
    {
    }
}
