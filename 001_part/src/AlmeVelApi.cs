/*
 * Declares structs whose strings the marshaler lays out inline as fixed-size buffers, truncated to
 * their SizeConst length.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public struct BaseItem
{ 
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1024)]
	public string szImage;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=1024)]
	public string szContent;
}


public struct MovieItem
{
	public BaseItem baseitem;
	
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
	public string szTitle;
}
