/*
 * Event-system input module that is active whenever it is enabled. Each frame it sends an update
 * event to the selected object, then a move event and then a submit event only while no earlier
 * event was used, and finally processes mouse events. LastPointerEventData exposes the base
 * class's stored data for a pointer id.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace solvodex
{
    [AddComponentMenu("SolvodexUI/PointerInputModule")]
    public class SolvodexPointerInputModule : StandaloneInputModule
    {
        public override void Process()
        {
            if (!enabled)
                return;

            bool usedEvent = SendUpdateEventToSelectedObject();

            if (eventSystem.sendNavigationEvents)
            {
                if (!usedEvent)
                    usedEvent |= SendMoveEventToSelectedObject();

                if (!usedEvent)
                    SendSubmitEventToSelectedObject();
            }

            // Always process the mouse events...
            ProcessMouseEvent();
        }

        public PointerEventData LastPointerEventData(int id)
        {
            return GetLastPointerEventData(id);
        }

        public override bool ShouldActivateModule()
        {
            return enabled;
        }
    }
}
