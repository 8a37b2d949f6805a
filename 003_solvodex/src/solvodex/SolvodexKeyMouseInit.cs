/*
 * Opens the key/mouse device when this component's object starts.
 */
using UnityEngine;

namespace solvodex
{
    public class SolvodexKeyMouseInit : MonoBehaviour
    {
        void Start()
        {
            SolvodexKeyMouse.OpenDevice();
        }
    }
}
