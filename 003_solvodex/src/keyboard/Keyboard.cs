/*
 * Names the keyboard layouts, plus an AllOff value, and the special non-character keys.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace keyboard
{
	public enum KeyboardType
	{
		KeyboardFlat,
		KeyboardLower,
		KeyboardUpper,
		KeyboardSymbol,
		AllOff
	}

	public enum SpecialKeyType
	{
		Symbol,
		Delete,
		Space,
		ReInput,
		Enter,
		CapsLock,
		Return
	}

}
