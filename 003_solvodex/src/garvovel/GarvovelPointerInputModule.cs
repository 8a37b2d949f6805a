using UnityEngine;
using UnityEngine.EventSystems;

namespace garvovel
{
    /// <summary>
    /// The input module of the controller's pointer ray. Impl holds what the ray is over. No
    /// controller is connected here, so there is no ray: Process does nothing and the pointer is
    /// over nothing.
    /// </summary>
    public class GarvovelPointerInputModule : BaseInputModule
    {
        public class PointerImpl
        {
            public PointerEventData CurrentEventData { get; private set; }

            public GameObject GetCurrentGameObject()
            {
                return CurrentEventData != null ? CurrentEventData.pointerCurrentRaycast.gameObject : null;
            }
        }

        private readonly PointerImpl _impl = new PointerImpl();

        public PointerImpl Impl
        {
            get { return _impl; }
        }

        public override void Process()
        {
        }
    }
}
