/*
 * Plain holder pairing an Android package with its icon click callback.
 */
using UnityEngine;
using UnityEngine.UI;
using SolvodexUISlate = solvodex.SolvodexUISlate;

public class AppIconData
{
    public AndroidPackage appdata;
    public AppIcon.OnClickDelegate onclick;
}
