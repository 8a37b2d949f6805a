using UnityEngine;

namespace solvodex
{
    /// <summary>
    /// The gaze reticle on the camera rig; the code turns it on and off through enabled.
    /// </summary>
    public class GazeCursor : MonoBehaviourSingleton<GazeCursor>
    {
        /// <summary>
        /// Sets the reticle up again after a scene change. Nothing is drawn here, so there is
        /// nothing to set up.
        /// </summary>
        public void InitCursorAgain()
        {
        }
    }
}
