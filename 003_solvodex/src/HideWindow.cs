/*
 * Hides a top-level window through user32 calls, so it works only on Windows.
 */
using UnityEngine;
using solvodex;
using System.Runtime.InteropServices;

public class HideWindow : MonoBehaviour {

    [DllImport("user32.dll")]
    public static extern int ShowWindow(int hwnd, int nCmdShow);
    [DllImport("user32.dll")]
    public static extern int FindWindow(string lpClassName, string lpWindowName);//find a window
    const int SW_HIDE = 0;

    public static void HideTaskBar()
    {
        // Looks the window up by title with any class name; ShowWindow with SW_HIDE then hides it.
        int tempInt1 =  FindWindow(null, "AlmeVel_Unity3D");
        ShowWindow(tempInt1, SW_HIDE);
    }
}
