using System;
using UnityEngine;

// Runs the player loop, as a run does, until a condition holds; false when it never does within the time.
public static class Loop
{
    public static bool RunUntil(Func<bool> done, double seconds = 10)
    {
        DateTime until = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < until)
        {
            PlayerLoop.RunFrame();
            System.Threading.Thread.Sleep(10);
        }
        return done();
    }
}
