/*
 * Hands native code a function pointer that writes each string it sends to the Unity log, and
 * registers that pointer when the component starts.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;


public class BackendDebuger : MonoBehaviour
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MyDelegate(string str);

    /// <summary>
    /// Kept in a field so the delegate stays reachable; the pointer made from it does not by itself
    /// keep the delegate from being collected.
    /// </summary>
    private MyDelegate callback_delegate;

    public void CallbackFunction(string std)
    {
        Debug.Log("Debug Message From Callback ::" + std);
    }

    // Use this for initialization
    void Start()
    {
        callback_delegate = new MyDelegate(CallbackFunction);
        IntPtr intptr_delegate = Marshal.GetFunctionPointerForDelegate(callback_delegate);
        SolvodexJNI.SetDebugCallback(intptr_delegate);
    }
}
