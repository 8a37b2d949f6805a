/*
 * Seven comparison modes numbered by declaration order, from Less as 0 to Always as 6.
 */
using UnityEngine;

namespace solvodex
{
    public enum GUIZTestMode
    {
        Less,
        Greater,
        LEqual,
        GEqual,
        Equal,
        NotEqual,
        Always
    }
}
