/*
 * Holds an assigned main UI transform and has no behaviour.
 */
using UnityEngine;

namespace solvodex
{
    public class VRSFStateSynchronizer : MonoBehaviour
    {      
        public Transform MainUITransform;
    }
}
