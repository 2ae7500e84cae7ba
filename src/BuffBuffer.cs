/*
 * Collects the function entries that BuffEffectSet.operateOnce recorded, so that Buff can release
 * them later.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;

public class BuffBuffer
{
    private List<FunctionEntry> _entry = new List<FunctionEntry>();

    public BuffBuffer()
    {
    }

    public List<FunctionEntry> funcs
    {
        get { return _entry; }
    }

    public void add(FunctionEntry buf)
    {
        _entry.Add(buf);
    }

    /// <summary>
    /// Runs each entry with 1, then clears, so a repeat release does nothing.
    /// </summary>
    public void release()
    {
        foreach (FunctionEntry buf in _entry)
        {
            buf.operate(1);
        }
        _entry.Clear();
    }
}
