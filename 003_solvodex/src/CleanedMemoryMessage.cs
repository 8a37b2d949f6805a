/*
 * Message subclass that carries one memory size, held as text.
 */
using UnityEngine;
using solvodex;

public class CleanedMemoryMessage : MessageBase
{
    public string memorySize;
}
