/*
 * Holds an inspector-assigned array of tracker objects and has no behaviour.
 */
using UnityEngine;

namespace solvodex
{
    public class SolvodexPolarisTrackerManager : MonoBehaviour
    {
        public GameObject[] trackers;
    }
}
