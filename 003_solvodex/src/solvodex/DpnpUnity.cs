/*
 * Declares Cdecl P/Invoke bindings to the native SolvodexUnity library for finding, opening and
 * reading peripheral devices, plus size constants, one per value type. The signatures chain
 * together: a per-type count bounds the index given to DpnupGetDeviceId, that id goes to
 * DpnupOpenDevice, and the returned handle is the first argument of every per-device call until
 * DpnupCloseDevice. Readings are fetched by index, either as a return value or copied into a
 * caller-supplied float array. Callbacks can be registered for events and for reference pose or
 * position.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace solvodex
{
	/// <summary>
	/// Thin P/Invoke bindings to the native SolvodexUnity library. Every entry point uses Cdecl, so
	/// each declaration must match the native signature exactly.
	/// </summary>
	public class DpnpUnity
	{
		/// <summary>
		/// Given without prefix or extension, so the runtime resolves it to the platform's native
		/// plugin file name.
		/// </summary>
		public const string LibSolvodex = "SolvodexUnity";

		/// <summary>
		/// One size constant per value type; pose, position, quaternion and vector sizes exceed
		/// one, while the rest describe single values.
		/// </summary>
		public const int DPNP_VALUE_TYPE_SIZE_POSE = 10;
		public const int DPNP_VALUE_TYPE_SIZE_POSITION = 9;
		public const int DPNP_VALUE_TYPE_SIZE_TIME = 1;
		public const int DPNP_VALUE_TYPE_SIZE_QUATERNION = 4;
		public const int DPNP_VALUE_TYPE_SIZE_VECTOR = 3;
		public const int DPNP_VALUE_TYPE_SIZE_AXIS = 1;
		public const int DPNP_VALUE_TYPE_SIZE_BUTTON = 1;
		public const int DPNP_VALUE_TYPE_SIZE_ATTRIBUTE = 1;
		public const int DPNP_VALUE_TYPE_SIZE_FEEDBACK = 1;

		/// <summary>
		/// Callback shape for event notification; the marshaller builds a Cdecl-compatible native
		/// entry point from a delegate of this type.
		/// </summary>
		public delegate void DpnpHandleEventFunc(IntPtr device, DPNP_EVENT_TYPE event_type, IntPtr userData);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupResume(IntPtr device); // 唤醒设备

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupPause(IntPtr device); // 休眠设备

		/// <summary>
		/// Returns how many devices of a type exist; valid indexes for DpnupGetDeviceId run from 0
		/// to this count minus one.
		/// </summary>
		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpnupQueryDeviceCount(DPNP_DEVICE_TYPE type);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DpnupGetDeviceId(DPNP_DEVICE_TYPE type, Int32 index);

		/// <summary>
		/// Takes an id from DpnupGetDeviceId, not a device type, and returns the handle that all
		/// per-device calls expect.
		/// </summary>
		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DpnupOpenDevice(IntPtr deviceId);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupCloseDevice(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpnupGetDeviceButtonCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpnupGetDeviceAxisCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpnupGetDevicePoseCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpnupGetDevicePositionCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpupGetDeviceTimeCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpupGetDeviceQuaternionCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpupGetDeviceVectorCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpupGetDeviceAttributeCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpnupGetDeviceFeedbackCount(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DpnupReadDeviceId(IntPtr device);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr DpnupGetAssociatedDevice(IntPtr device, DPNP_DEVICE_TYPE type);

		/// <summary>
		/// The float array is pinned and passed as a pointer, so native code writes straight into
		/// it and must find it long enough. A bool return marshals as a 4-byte value by default.
		/// </summary>
		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool DpnupReadDevicePose(IntPtr device, Int32 index, float[] pose);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool DpnupReadDevicePosition(IntPtr device, Int32 index, float[] position);

		/// <summary>
		/// Time comes back as a double return value rather than through an array.
		/// </summary>
		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern double DpnupReadDeviceTime(IntPtr device, Int32 index);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool DpnupReadDeviceQuaternion(IntPtr device, Int32 index, float[] quaternion);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern bool DpnupReadDeviceVector(IntPtr device, Int32 index, float[] vector);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern float DpnupReadDeviceAxis(IntPtr device, Int32 index);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 DpnupReadDeviceButton(IntPtr device, Int32 index);

		/// <summary>
		/// The buffer is raw unmanaged memory that the caller allocates and frees, with its length
		/// passed alongside; the Int32 result is a status code, not a byte count.
		/// </summary>
		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern /*DPNP_RESULT*/ Int32 DpnupReadDeviceAttribute(IntPtr device, Int32 index, IntPtr buffer, Int32 buffer_length);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern /*DPNP_RESULT*/ Int32 DpnupSetDeviceAttribute(IntPtr device, Int32 index, IntPtr buffer, Int32 buffer_length);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupResetDevicePose(IntPtr device, Int32 index, float[] pose);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupResetDevicePosition(IntPtr device, Int32 index, float[] position);

		/// <summary>
		/// The callback is a raw pointer, so no delegate conversion happens here; the caller must
		/// obtain the function pointer and keep its delegate alive.
		/// </summary>
		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupRegisterReferencePoseFunction(IntPtr device, Int32 index, IntPtr callback, IntPtr userData);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupRegisterRererencePositionFunction(IntPtr device, Int32 index, IntPtr callback, IntPtr userData);

		/// <summary>
		/// The delegate is converted to a native pointer for this call only; it must stay
		/// referenced on the managed side as long as native code may call it, or the garbage
		/// collector can reclaim it.
		/// </summary>
		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupRegisterEventNotificationFunction(IntPtr device, DpnpHandleEventFunc callback, IntPtr userData);

		[DllImport(LibSolvodex, CallingConvention = CallingConvention.Cdecl)]
		public static extern void DpnupWriteDeviceFeedback(IntPtr device, Int32 index, float value);

		/// <summary>
		/// Delegate shapes for reference pose and position callbacks, whose pointers are passed to
		/// the register functions above.
		/// </summary>
		public delegate void DpnpReadPoseFunc(IntPtr device, IntPtr userData, float[] pose);
		public delegate void DpnpReadPositionFunc(IntPtr device, IntPtr userData, float[] position);

	}
}
