/*
 * Builds a list of installed apps from the native layer and serves names by index. InitAppList
 * must run first; it reads the count, fetches each package and app name, and attaches a stored
 * usage count. Used apps are sorted by usage and go ahead of the unused ones. The getters index
 * this sorted list, not the device's original order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ApplicationManager
{
	private const string _file = "packageusage";

	private static List<AndroidPackage> appList;
	private static int appNum;
	#region Comparison
	private static Comparison<AndroidPackage> pi;
	private static Comparison<AndroidPackage> pj;
	#endregion
	public static void InitAppList()
	{
		appNum = SolvodexJNI.GetInstalledAppNum();
		appList = new List<AndroidPackage>();
		List<AndroidPackage> temp = new List<AndroidPackage>();

		for(int i = 0; i < appNum; i++)
		{
			// The device writes each name into the buffer; apps it counted as used go first.
			AndroidPackage app = new AndroidPackage();
			byte[] buffer = new byte[256];
			SolvodexJNI.GetPackageName(i, buffer);
			// The buffer starts zero-filled, so decoding all 256 bytes leaves trailing null
			// characters, and splitting on '\0' keeps only the name.
			app.packageName = System.Text.Encoding.UTF8.GetString(buffer).Split('\0')[0];
			buffer = new byte[256];
			SolvodexJNI.GetAppName(i, buffer);
			app.appName = System.Text.Encoding.UTF8.GetString(buffer).Split('\0')[0];
			app.pkgusage = SolvodexJNI.SharedPreferencesGetInt(_file, app.packageName);
			(app.pkgusage > 0 ? appList : temp).Add(app);
		}
		appList.Sort ((AndroidPackage x, AndroidPackage y)=>{
			// Negating the comparison sorts in descending order, so usage 5 comes before usage 2.
			return -x.pkgusage.CompareTo(y.pkgusage);
		});
		temp.Sort ((AndroidPackage x, AndroidPackage y)=>{
			return x.pkgtime.CompareTo(y.pkgtime);
		});
		// Unused apps are appended after every used one, so index 0 is always the most used app
		// when any usage was stored.
		appList.AddRange(temp);
	}


	/// <summary>
	/// Returns the number of installed apps read in InitAppList.
	/// </summary>
	public static int GetAppNum()
	{
		return appNum;
	}

	public static string GetAppName(int appIndex)
	{
		// An out-of-range index returns an empty string rather than throwing.
		if(appIndex >= appList.Count || appIndex<0)
		{
			return string.Empty;
		}
		return (appList[appIndex].appName);
	}
	public static string GetPackageName(int appIndex)
	{
		if(appIndex >= appList.Count || appIndex<0)
		{
			return string.Empty;
		}
		return (appList[appIndex].packageName);
	}
}
