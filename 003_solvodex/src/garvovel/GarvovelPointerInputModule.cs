using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace garvovel
{
    /// <summary>
    /// The input module of the controller's pointer ray. Each frame the pointer turns as the
    /// controller does and its ray is cast through the enabled pointer raycasters; the nearest
    /// graphic hit (of the highest canvas, drawn last) gets pointer enter and exit, and the trigger
    /// presses and clicks it. Impl holds what the ray is over.
    /// </summary>
    public class GarvovelPointerInputModule : BaseInputModule
    {
        public class PointerImpl
        {
            public PointerEventData CurrentEventData { get; internal set; }

            public GameObject GetCurrentGameObject()
            {
                return CurrentEventData != null ? CurrentEventData.pointerCurrentRaycast.gameObject : null;
            }
        }

        /// <summary>
        /// The controller's pointer in the tracking space: the ray starts there, along its forward.
        /// </summary>
        public Transform Pointer;

        private readonly PointerImpl _impl = new PointerImpl();
        private GameObject _pressed;

        public PointerImpl Impl
        {
            get { return _impl; }
        }

        public override void Process()
        {
            GarvovelController controller = GarvovelControllerManager.RightController;
            if (controller == null || controller.ConnectionState != GarvovelConnectionState.Connected)
            {
                return;
            }
            Pointer.localRotation = controller.Orientation;

            PointerEventData data = new PointerEventData(eventSystem);
            data.button = PointerEventData.InputButton.Left;
            List<RaycastResult> hits = new List<RaycastResult>();
            foreach (GarvovelPointerGraphicRaycaster raycaster in FindObjectsOfType<GarvovelPointerGraphicRaycaster>())
            {
                if (raycaster.isActiveAndEnabled)
                {
                    raycaster.RayEmitter = Pointer.gameObject;
                    raycaster.Raycast(data, hits);
                }
            }
            hits.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder)
                : a.distance != b.distance ? a.distance.CompareTo(b.distance) : b.depth.CompareTo(a.depth));
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : new RaycastResult();
            GameObject target = data.pointerCurrentRaycast.gameObject;

            GameObject last = _impl.GetCurrentGameObject();
            _impl.CurrentEventData = data;
            if (last != target)
            {
                if (last != null)
                {
                    ExecuteEvents.ExecuteHierarchy(last, data, ExecuteEvents.pointerExitHandler);
                }
                if (target != null)
                {
                    ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerEnterHandler);
                }
            }
            if (controller.TriggerButtonDown && target != null)
            {
                _pressed = target;
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            }
            if (controller.TriggerButtonUp && _pressed != null)
            {
                ExecuteEvents.ExecuteHierarchy(_pressed, data, ExecuteEvents.pointerUpHandler);
                if (_pressed == target)
                {
                    ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
                }
                _pressed = null;
            }
        }
    }
}
