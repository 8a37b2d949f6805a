using UnityEngine;
using UnityEngine.EventSystems;

namespace solvodex
{
    /// <summary>
    /// The mouse pointer module of the PC build: the standalone module, with its last pointer data
    /// readable from outside.
    /// </summary>
    public class PCInputModule : StandaloneInputModule
    {
        public PointerEventData LastPointerEventData(int id)
        {
            return GetLastPointerEventData(id);
        }
    }
}
