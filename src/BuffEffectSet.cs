/*
 * Describes one conditional group of effects inside a BuffData: a condition set, functions applied
 * once when the group becomes active, and functions repeated every cycleEffectTime minutes while
 * it stays active. Buff decides when to call check, operateOnce and operateCycle.
 */
using System;
using System.Collections.Generic;

using GameLogic;

public class BuffEffectSet
{
    public int cycleEffectTime;				//! timeout   单位: 分钟

    public ConditionSet condSet = new ConditionSet();

    public List<FunctionEntry> funcList_once = new List<FunctionEntry>();
    public List<FunctionEntry> funcList_cycle = new List<FunctionEntry>();

    public BuffEffectSet()
	{
	}

    public bool check()
    {
        return condSet.check();
    }

    /// <summary>
    /// Runs each once-function with count and keeps the entries that come back with funcData filled
    /// in. Returns null when none do, so callers must accept a null buffer.
    /// </summary>
    public BuffBuffer operateOnce(int count = 1)// 只执行一次的操作如增加能力的BUFF
    {
        BuffBuffer bf = null;
        foreach (FunctionEntry func in funcList_once)
        {
            FunctionEntry buf = new FunctionEntry();
            func.operate(count, 0, buf);
            if (buf.funcData != null)
            {
                if (bf == null)
                    bf = new BuffBuffer();
                bf.add(buf);
            }
        }
        return bf;
    }

    public void operateCycle(int count = 1)
    {
        foreach (FunctionEntry func in funcList_cycle)
        {
            func.operate(count);
        }
    }

    /// <summary>
    /// Reads the condition set, the once list, the cycle list and then cycleEffectTime, the order
    /// Write uses; the lists are appended to.
    /// </summary>
    public BuffEffectSet Read(System.IO.BinaryReader br)
    {
		condSet.Read(br);
        var cnt = br.ReadInt32();
        for (var i = 0; i < cnt; ++i)
        {
            this.funcList_once.Add(FunctionEntry.Read(br));
        }
        cnt = br.ReadInt32();
        for (var i = 0; i < cnt; ++i)
        {
            this.funcList_cycle.Add(FunctionEntry.Read(br));
        }
        this.cycleEffectTime = br.ReadInt32();
        return this;
    }

    public void Write(System.IO.BinaryWriter bw)
    {
		condSet.Write(bw);
        bw.Write(this.funcList_once.Count);
        foreach (var data in this.funcList_once)
        {
            data.Write(bw);
        }
        bw.Write(this.funcList_cycle.Count);
        foreach (var data in this.funcList_cycle)
        {
            data.Write(bw);
        }
        bw.Write(this.cycleEffectTime);
    }

}
