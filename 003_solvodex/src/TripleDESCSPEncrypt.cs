/*
 * Both methods pass a string to native encrypt or decrypt calls, copy the returned ANSI C string
 * into a managed string, then release the native buffer.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class TripleDESCSPEncrypt 
{
    public TripleDESCSPEncrypt () {}

    public static string EncryptPassword( string password )
    {
		string str = string.Empty;
		IntPtr tmp = SolvodexJNI.EncryptPassword(password);
		// The copy has to happen before ReleasePointerMemory, because reading the pointer after
		// release would read freed memory.
		str = Marshal.PtrToStringAnsi(tmp);
		SolvodexJNI.ReleasePointerMemory(tmp);
		return str;
    }

    public static string DecryptPassword( string password )
    {
		string str = string.Empty;
		IntPtr tmp = SolvodexJNI.DecryptPassword(password);
		str = Marshal.PtrToStringAnsi(tmp);
		SolvodexJNI.ReleasePointerMemory(tmp);
		return str;
    }
}
