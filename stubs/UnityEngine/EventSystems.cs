// Part of the Unity engine stand-in: UnityEngine.EventSystems. The event system runs its input module each frame,
// and the host's click on an object reaches that object's pointer handlers as enter, down, up, click and exit.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        protected virtual void OnTransformParentChanged()
        {
        }
    }

    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }

        public InputButton button { get; set; }

        public Vector2 position { get; set; }

        public Vector2 scrollDelta { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();

        public virtual bool ShouldActivateModule()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        private readonly Dictionary<int, PointerEventData> _pointerData = new Dictionary<int, PointerEventData>();

        protected PointerEventData GetLastPointerEventData(int id)
        {
            PointerEventData data;
            _pointerData.TryGetValue(id, out data);
            return data;
        }

        internal PointerEventData GetPointerData(int id)
        {
            PointerEventData data;
            if (!_pointerData.TryGetValue(id, out data))
            {
                data = new PointerEventData(eventSystem);
                data.pointerId = id;
                _pointerData[id] = data;
            }
            return data;
        }
    }

    // There is no mouse or selected object here: the module keeps the last pointer data for the mouse id, and
    // the host's clicks reach objects through EventSystem.HostClick.
    public class StandaloneInputModule : PointerInputModule
    {
        public override void Process()
        {
            ProcessMouseEvent();
        }

        protected void ProcessMouseEvent()
        {
            GetPointerData(kMouseLeftId);
        }

        /// <summary>
        /// These three send nothing and report false here, whereas in Unity they send update, move,
        /// and submit or cancel events to the selected object and report whether it used them.
        /// </summary>
        protected bool SendUpdateEventToSelectedObject()
        {
            return false;
        }

        protected bool SendMoveEventToSelectedObject()
        {
            return false;
        }

        protected bool SendSubmitEventToSelectedObject()
        {
            return false;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get { return _current != null && _current.isActiveAndEnabled ? _current : null; }
        }

        public bool sendNavigationEvents = true;

        public BaseInputModule currentInputModule { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The event system enabled last becomes current here, and while it is disabled current
            // is null even if another is enabled. Unity keeps a list of enabled event systems and
            // gives the first.
            _current = this;
        }

        // Each frame the first module that wants to be active processes the input.
        protected virtual void Update()
        {
            // Every enabled event system runs its modules here, whereas in Unity only the current
            // event system does.
            currentInputModule = null;
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
            {
                if (module.isActiveAndEnabled && module.ShouldActivateModule())
                {
                    currentInputModule = module;
                    module.Process();
                    break;
                }
            }
        }

        // Called by the host: a pointer click on the object, delivered as enter, down, up, click and exit to the
        // first handler of each kind on the object or its parents. Returns whether a click handler took it.
        public static bool HostClick(GameObject target)
        {
            // The raycasters skip a graphic that takes no pointer.
            UI.Graphic graphic = target.GetComponent<UI.Graphic>();
            if (graphic != null && !graphic.raycastTarget)
            {
                return false;
            }
            PointerEventData data = new PointerEventData(current);
            RaycastResult hit = new RaycastResult();
            hit.gameObject = target;
            hit.worldPosition = target.transform.position;
            data.pointerCurrentRaycast = hit;
            data.button = PointerEventData.InputButton.Left;
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            bool clicked = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler) != null;
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerExitHandler);
            return clicked;
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

        // Sends the event to the handlers on the object, or else on its nearest parent that has one; returns the
        // object that took it, or null.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                bool found = false;
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    Behaviour b = c as Behaviour;
                    if (c is T && (b == null || b.isActiveAndEnabled))
                    {
                        found = true;
                        try
                        {
                            callbackFunction((T)(object)c, eventData);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                if (found)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
