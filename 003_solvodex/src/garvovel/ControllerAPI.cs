/*
 * Declares controller connection-state and handedness enums and a provider interface; two more
 * connection-state enums repeat the same five values.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace garvovel
{
	public enum GarvovelConnectionState
	{
		/// <summary>
		/// Error is -1, so a default-initialized field reads Disconnected, not Error.
		/// </summary>
		Error = -1,
		Disconnected = 0,
		Scanning = 1,
		Connecting = 2,
		Connected = 3
	}
	public enum GarvovelControllerHandedness
	{
		Error = -1,
		Right = 0,
		Left = 1
	}
	internal interface IControllerProvider
	{
		void OnPause();
		void OnResume();
		void ReadState(ControllerState outState, bool isRightController);
	}
}

namespace solvodex
{
	public enum DayDreamConnectionState
	{
		Error = -1,
		Disconnected = 0,
		Scanning = 1,
		Connecting = 2,
		Connected = 3
	}
	public enum SolvodexConnectionState
	{
		Error = -1,
		Disconnected = 0,
		Scanning = 1,
		Connecting = 2,
		Connected = 3
	}
}
