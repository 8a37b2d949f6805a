/*
 * Declares an empty component with no fields or callbacks.
 */
using UnityEngine;

namespace solvodex
{
    public class SolvodexPostRender : MonoBehaviour
    {
    }
}
