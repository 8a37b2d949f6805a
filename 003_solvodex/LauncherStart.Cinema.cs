// The launcher's start, cinema part: what the cinema and picture paths need from the main scene. The "Cinema" and
// "PicBrowser" scenes they load are engine scenes and are not in the tree: a load completes with an empty scene, so
// each path runs up to its scene's load. Host command:
//   play FILE MODE  the device's media session asks the launcher to play FILE in play mode MODE (-1: the mode of its
//                   play record, else 0); a FILE with a play record first asks whether to resume
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using solvodex;

public static partial class LauncherStart
{
    [DllImport("almevel_unity")]
    private static extern void StandIn_PlayVideo(string file, int mode, int type);

    static partial void BuildCinema(GameObject[] scene)
    {
        GameObject ui = scene[0];
        GameObject templates = scene[3];

        // The resume prompt that PlayMovie opens over the main scene when the video has a play record.
        GameObject resume = YesNoTemplate(templates, "ResumeChoice", 448);

        // The play handler: the device's play controls and every start of the cinema go through it.
        Child(ui, "VideoPlayHandler").AddComponent<VideoPlayHandler>().ResumeChoice = resume;
        // The video database, which the cinema's TypeController and the picture browser's ExplorePicture both use.
        Child(ui, "ReadDataBase").AddComponent<ReadDataBase>();
    }

    static partial void RunCinemaCommand(string command, string argument, ref bool handled)
    {
        if (command != "play")
        {
            return;
        }
        handled = true;
        int split = argument.LastIndexOf(' ');
        int mode;
        if (split < 0 || !int.TryParse(argument.Substring(split + 1), out mode))
        {
            Console.Out.WriteLine("usage: play FILE MODE");
            return;
        }
        // Type 0: a request to play, not a play-control one (type 1 skips the resume prompt).
        StandIn_PlayVideo(argument.Substring(0, split), mode, 0);
        RunFrames(1);
    }
}
