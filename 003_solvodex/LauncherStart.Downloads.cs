// The launcher's start, downloads part: the local manager on the home page (its tabs in the personal center, and its
// windows: orders, installed apps, local files, cloud apps) and the downloads list that the settings bar opens, with
// the templates they take their cells and popups from. Host commands:
//   package NAME  the device gets the package NAME installed from elsewhere (as a system app is), and reports it
//   storage PATH in|out  a storage device is mounted at PATH, or removed, and the device reports it
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using solvodex;

public static partial class LauncherStart
{
    [DllImport("almevel_unity")]
    private static extern void StandIn_AddPackage(string package);

    [DllImport("almevel_unity")]
    private static extern void StandIn_MountDevice(string path, int mounted);

    static partial void BuildDownloads(GameObject[] scene)
    {
        GameObject menu = scene[2];
        GameObject templates = scene[3];
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;

        GameObject yesNo = YesNoTemplate(templates, "DownloadsYesNoPopup", 500);
        GameObject waiting = Panel(templates, "DownloadsWaitingPopup", 400, 300);
        Panel(waiting, "Spinner", 80, 80).AddComponent<SolvodexUIRawImage>();
        waiting.AddComponent<PopupWaiting>();

        // The local manager's tabs (orders, apps, files, in the order LocalWindowManager names them) sit in the
        // personal center, which collects them.
        GameObject center = Child(menu, "Home/PersonalCenter");
        foreach (string tab in new string[] { "OrderTab", "AppTab", "FileTab" })
        {
            Panel(center, tab, 200, 80).AddComponent<LocalManager>();
        }

        // The local manager's windows as LocalWindowManager finds them; the files window is the one shown first.
        // The orders window's content is the account part's.
        GameObject local = Panel(menu, "Home/LocalWindowManager", 1200, 900);
        Child(local, "OrderScrollControl").SetActive(false);

        GameObject apps = Panel(local, "AppScrollControl", 1200, 800);
        DownloadsButtons(apps, "Delete", "Cloud", "Finish");
        AppScrollWindow appWindow = apps.AddComponent<AppScrollWindow>();
        appWindow.myScroller = DownloadsScroller(apps, 1200, 597);
        appWindow.cellviewPrefab = DownloadsRow<AppIconsX3, AppIcon>(templates, "AppIconsX3", 199);
        appWindow._yesnoPopup = yesNo;
        appWindow._waitingPopup = waiting;
        apps.SetActive(false);

        GameObject files = Panel(local, "FileScrollManager", 1200, 800);
        DownloadsButtons(files, "ClassAll", "ClassVid", "ClassApk", "ClassPic", "Delete", "Finish");
        Panel(files, "nodata", 300, 200).AddComponent<SolvodexUIRawImage>();
        FileScrollManager fileWindow = files.AddComponent<FileScrollManager>();
        fileWindow.myScroller = DownloadsScroller(files, 1200, 732);
        LocalFileItem fileCell = Panel(templates, "LocalFileItem", 1200, 122).AddComponent<LocalFileItem>();
        GiveFont(fileCell, font, 32);
        fileWindow._cellPrefab = fileCell;
        fileWindow._yesnoPopup = yesNo;
        fileWindow._waitingPopup = waiting;

        GameObject cloud = Panel(local, "CloudAppScroll", 1200, 800);
        DownloadsButtons(cloud, "Delete", "Local", "Finish");
        Panel(cloud, "nodata", 300, 200).AddComponent<SolvodexUIRawImage>();
        CloudAppScrollControl cloudWindow = cloud.AddComponent<CloudAppScrollControl>();
        cloudWindow.myScroller = DownloadsScroller(cloud, 1200, 597);
        cloudWindow.cellviewPrefab = DownloadsRow<CloudAppIconX3, AppIcon>(templates, "CloudAppIconX3", 199);
        cloudWindow._yesnoPopup = yesNo;
        cloudWindow._waitingPopup = waiting;
        cloud.SetActive(false);
        local.AddComponent<LocalWindowManager>();

        // The downloads list, a popup template: SettingsList opens it as its cacheWindow ("DownloadScrollEntry").
        GameObject downloads = Panel(templates, "DownloadScrollWindow", 1200, 700);
        DownloadsButtons(downloads, "EditButton", "NoEditButton");
        Panel(downloads, "nodata", 300, 200).AddComponent<SolvodexUIRawImage>();
        DownloadScrollControl list = downloads.AddComponent<DownloadScrollControl>();
        list.myScroller = DownloadsScroller(downloads, 1200, 446);
        list.cellviewPrefab = DownloadsRow<DownloadItemsX3, DownloadItem>(templates, "DownloadItemsX3", 223);
        list.delConfirmDlg = yesNo;
    }

    private static void DownloadsButtons(GameObject parent, params string[] names)
    {
        foreach (string name in names)
        {
            Panel(parent, name, 160, 60).AddComponent<SolvodexUISimpleButton>();
        }
    }

    // The page arrows and the scroller of a list window.
    private static EnhancedScroller DownloadsScroller(GameObject window, float width, float height)
    {
        PageTurnPanel(window, width);
        return Panel(window, "Scroller", width, height).AddComponent<EnhancedScroller>();
    }

    // A scroller row template holding three tiles.
    private static TRow DownloadsRow<TRow, TTile>(GameObject templates, string name, float height) where TRow : Component where TTile : Component
    {
        GameObject row = Panel(templates, name, 1200, height);
        for (int i = 0; i < 3; i++)
        {
            Panel(row, name + "Tile" + i, 380, height).AddComponent<TTile>();
        }
        return row.AddComponent<TRow>();
    }

    static partial void RunDownloadsCommand(string command, string argument, ref bool handled)
    {
        string[] values = argument.Split(' ');
        if (command == "package")
        {
            StandIn_AddPackage(argument);
        }
        else if (command == "storage" && values.Length == 2 && (values[1] == "in" || values[1] == "out"))
        {
            StandIn_MountDevice(values[0], values[1] == "in" ? 1 : 0);
        }
        else if (command == "storage")
        {
            Console.Out.WriteLine("usage: storage PATH in|out");
        }
        else
        {
            return;
        }
        handled = true;
        RunFrames(1);
    }
}
