/*
 * Queues texture draws for one compositor layer each frame and sends them to solvodex.Composer on
 * End. Callers use Begin, then AddDraw for each eye texture, then End. Index is assigned from
 * outside.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 适用于带DPN图层（SolvodexML）的工程，为指定的场景（Scene）分配图层号（Layer）
/// </summary>
public class SolvodexML
{
    public struct Command
    {
        public IntPtr texPtr;
        public int eye;
        public Rect viewport;
    }
    /// <summary>
    /// 图层索引
    /// </summary>
    public int Index { get; set; }
    public int Priority { get { return _priority; } }
    private List<Command> _cmdList = new List<Command>();

    private int _priority;

    public SolvodexML(int priority)
    {
        this._priority = priority;
        // Starts at -1, so IsValid is false and Submit only logs until an index above zero is set.
        this.Index = -1;
    }

    public void Begin()
    {
        _cmdList.Clear();
    }

    public void End()
    {
        Submit();
    }

    public void Submit()
    {
        if (this.IsValid)
        {
            for (int i = 0; i < _cmdList.Count;++i)
            {
                var cmd = _cmdList[i];
                solvodex.Composer.DpnuSetTextureEx(Index, cmd.texPtr, cmd.eye, 1, new solvodex.solvodexRect(cmd.viewport));
            }
        }
        else
        {
            Debug.Log("DPNML: Invalid Draw");
        }
    }

    public void AddDraw(IntPtr texPtr, int eye , Rect vp)
    {
        Command cmd;
        cmd = new Command();
        cmd.eye = eye;
        cmd.viewport = vp;
        cmd.texPtr = texPtr;
        // Commands pile up until Begin clears them, so a missed Begin resubmits earlier draws as
        // well.
        _cmdList.Add(cmd);
    }

    public bool IsValid { get { return this.Index > 0; } }

}
