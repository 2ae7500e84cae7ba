/*
 * Runs one buff instance on a Player. It applies the once-effects of its BuffData effect sets
 * while their conditions hold, fires cycle effects on minute ticks, and removes itself through its
 * BuffController when a remove condition passes or its lifetime runs out. The controller drives
 * it: onGameTimeUpdate re-checks conditions and removal, and onMinuteUpdate advances the lifetime
 * timer and cycle counters and may make the owner say a line. Once-effects leave BuffBuffer
 * objects, which are released when the condition fails, the stack count changes or the buff is
 * removed. Stack count, timers, counters and buffers can be written to XML and read back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using GameLogic;


public class Buff
{
    private const int SayWordMinCDTime = 3600; ////1小时冷却
    private const int SayWordMaxCDTime = 36000; ////10小时冷却

    private Player m_owner;
    private BuffData m_data;
    private int m_count;
    /// <summary>
    /// Minutes counted by onMinuteUpdate since creation or the last stack change; compared with
    /// m_data.lifeTime for expiry.
    /// </summary>
    private int m_timer;
    /// <summary>
    /// One counter per effect set, index-aligned with m_data.effectSetList and used in both modes.
    /// </summary>
    private List<BuffCounter> m_buffCounterList;
    /// <summary>
    /// One buffer slot per effect set, used by the takeEffectMultiple mode; null means no live
    /// buffer in that slot.
    /// </summary>
    private List<BuffBuffer> m_bufferList;
    /// <summary>
    /// Single-set mode only: the buffer of the applied set, and its index (-1 for none).
    /// </summary>
    private BuffBuffer m_activedBuffer;
    private int m_activedIdx = -1;
    private bool m_visible;
    private bool m_autoRemove;
    BuffController m_controller;
    /// <summary>
    /// Cooldown before the owner may say another line; onGameTimeUpdate counts it down, and 0 means
    /// ready.
    /// </summary>
    private float m_sayWordTimer;

    /// <summary>
    /// With onLoad true the buff is neither registered nor applied, because the controller and
    /// xml_load restore that state; otherwise _onCreate registers it and applies effects at once.
    /// The count is not clamped here.
    /// </summary>
    public Buff(Player owner, BuffData data, BuffController bc, int count = 1, bool onLoad = false, bool autoRemove = true)
    {
        m_visible = data.visible;
        m_buffCounterList = new List<BuffCounter>();
        m_bufferList = new List<BuffBuffer>();
        for (int i = 0; i < data.effectSetList.Count; ++i)
        {
            m_buffCounterList.Add(new BuffCounter());
            m_bufferList.Add(null);
        }
        m_owner = owner;
        m_controller = bc;
        m_data = data;
        m_count = count;
        m_autoRemove = autoRemove;
        if (!onLoad)
            _onCreate();
    }

    public List<BuffBuffer> bufferList
    {
        get { return m_bufferList; }
    }

    public BuffBuffer buffer
    {
        get { return m_activedBuffer; }
    }

    public bool visible
    {
        get { return m_visible; }
        set { m_visible = value; }
    }

    public BuffData buffData
    {
        get { return m_data; }
    }

    public int count
    {
        get { return m_count; }
    }

    public int maxCount
    {
        get { return m_data.maxCount; }
    }

    public int timer
    {
        get { return m_timer; }
    }

    /// <summary>
    /// Per effect set: whether its once-effects are applied, how many cycle effects have fired, and
    /// minutes counted while active.
    /// </summary>
    public class BuffCounter
    {
        public bool actived = false;
        public int cycleCount = 0;
        public int timer = 0;
    }

    /// <summary>
    /// Re-checks activation and removal, then counts the say cooldown down, clamping at 0 so the ==
    /// 0 test in onMinuteUpdate can match.
    /// </summary>
    public void onGameTimeUpdate(float deltaTime)
    {
        _updateActive();
        if (m_sayWordTimer > 0)
        {
            if ((m_sayWordTimer -= deltaTime) < 0)
                m_sayWordTimer = 0;
        }
    }

    private string[] _buildSayWordList(string strs)
    {
        // Splits on "||" and drops empty pieces, e.g. "a||b||" gives two lines.
        return strs.Split(new string[] { "||" }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Each added minute advances m_timer and checks cycle effects, so a jump of 3 minutes runs
    /// three checks; the say roll happens once per call, not once per minute.
    /// </summary>
    public void onMinuteUpdate(int addMinute)
    {
        for (int i = 0; i < addMinute; ++i)
        {
            m_timer++;
            _updateCycleEffect();
        }

        if (m_sayWordTimer == 0 && m_data.word != string.Empty)
        {
            // About a 1 in 150 chance per call once the cooldown has reached 0.
            if (Random.Range(0, 150.0f) <= 1.0f)
            {
                m_owner.say(Func.Random(_buildSayWordList(m_data.word)), 5);
                // The int overload of Random.Range excludes its maximum, so the cooldown is 3600
                // to 35999.
                m_sayWordTimer = Random.Range(SayWordMinCDTime, SayWordMaxCDTime);
            }
        }
    }

    public void onDayUpdate(int addDay)
    {

    }

    public void onYearUpdate(int addYear)
    {

    }

    /// <summary>
    /// Adds count (negative takes stacks away) and clamps. maxCount -1 means no cap, 0 pins the
    /// count at 1 for any positive add, and any other value caps it, e.g. maxCount 3, count 2,
    /// add(2) gives 3. _onUpgrade then reapplies effects with the new count and restarts the
    /// lifetime.
    /// </summary>
    public void add(int count = 1)
    {
        int maxCount = this.maxCount;
        m_count += count;
        if (maxCount == 0 && count > 0)
        {
            m_count = 1;
        }
        else if (maxCount != -1)
        {
            if (m_count > maxCount)
                m_count = maxCount;
        }
        _onUpgrade();
    }

    /// <summary>
    /// Called by the controller during removal; releases all live buffers and clears activation.
    /// </summary>
    public void onRemove()
    {
        _reactive();
    }

    private void _updateActive()
    {
        // Multiple mode: each effect set is independent. Its once-effects are applied on the
        // update where its condition becomes true, and its buffer is released on the update where
        // it becomes false.
        if (m_data.takeEffectMultiple)
        {
            for (int i = 0; i < m_data.effectSetList.Count; ++i)
            {
                BuffEffectSet effectSet = m_data.effectSetList[i];

                BuffCounter counter = m_buffCounterList[i];
                if (effectSet.check())
                {
                    if (!counter.actived)
                    {
                        counter.actived = true;
                        // operateOnce may return null when no entry was recorded; the release
                        // steps skip null slots.
                        m_bufferList[i] = effectSet.operateOnce(m_count);
                    }
                }
                else
                {
                    if (counter.actived)
                    {
                        counter.actived = false;
                        if (m_bufferList[i] != null)
                        {
                            m_bufferList[i].release();
                            m_bufferList[i] = null;
                        }
                    }
                }
            }
        }
        else
        {
            // Single mode: the first set in list order whose condition holds wins, so earlier sets
            // have priority. E.g. with sets A and B where only B holds, B is applied; once A holds
            // as well, B's buffer is released and A is applied.
            int check_idx = -1;
            // 检测是否满足需要BUFF激活的条件
            for (int i = 0; i < m_data.effectSetList.Count; ++i)
            {
                BuffEffectSet effectSet = m_data.effectSetList[i];
                if (effectSet.check())
                {
                    check_idx = i;
                    break;
                }
            }

            // 更新激活状态
            if (m_activedIdx != check_idx)
            {
                // Runs only when the winner changed: the old set is released before the new one is
                // applied with the current count.
                if (m_activedIdx >= 0)
                {
                    m_buffCounterList[m_activedIdx].actived = false;
                    if (m_activedBuffer != null)
                    {
                        m_activedBuffer.release();
                        m_activedBuffer = null;
                    }
                }
                if (check_idx >= 0)
                {
                    m_buffCounterList[check_idx].actived = true;
                    m_activedBuffer = m_data.effectSetList[check_idx].operateOnce(m_count);
                }
                // Stored even when it is -1, so when no condition holds, no set stays applied.
                m_activedIdx = check_idx;
            }
        }

        ////////////////////////////////////////////////////////
        ///////// remove
        ////////////////////////////////////////////////////////
        if (m_autoRemove)
        {
            // Remove sets come first. The first one whose condition holds runs its functions, and
            // the buff unregisters itself, which releases its effects through onRemove. The return
            // skips the lifetime check.
            if (m_data.removeEffectSetList.Count > 0)
            {
                foreach (ConditionFunctionSet effslist in m_data.removeEffectSetList)
                {
                    if (effslist.check())
                    {
                        effslist.operate();
                        _onRemove();
                        return;
                    }
                }
            }

            // lifeTime of 0 or less never expires. E.g. with lifeTime 60, the buff is removed on
            // the first update after the 60th minute tick. At most one timeout set runs (the first
            // whose condition holds), and removal happens even if none holds.
            if (m_data.lifeTime > 0 && m_timer >= m_data.lifeTime)
            {
                foreach (ConditionFunctionSet effslist in m_data.timeOutEffectList)
                {
                    if (effslist.check())
                    {
                        effslist.operate();
                        break;
                    }
                }
                _onRemove();
            }
        }
    }

    /// <summary>
    /// Called once per minute tick. An active set's counter.timer goes up by one, and its cycle
    /// functions fire each time the timer reaches a multiple of cycleEffectTime, e.g. 30 fires at
    /// 30, 60 and 90. cycleEffectTime must be nonzero for an active set, since the modulo would
    /// throw. Counter timers are not reset when a set deactivates.
    /// </summary>
    private void _updateCycleEffect()
    {
        if (m_data.takeEffectMultiple)
        {
            for (int i = 0; i < m_data.effectSetList.Count; ++i)
            {
                BuffEffectSet effectSet = m_data.effectSetList[i];
                BuffCounter counter = m_buffCounterList[i];
                if (counter.actived)
                {
                    if (++(counter.timer) % effectSet.cycleEffectTime == 0)
                    {
                        counter.cycleCount++;
                        effectSet.operateCycle(m_count);
                    }
                }
            }
        }
        else
        {
            if (m_activedIdx >= 0)
            {
                BuffEffectSet effectSet = m_data.effectSetList[m_activedIdx];
                BuffCounter counter = m_buffCounterList[m_activedIdx];
                if (++(counter.timer) % effectSet.cycleEffectTime == 0)
                {
                    counter.cycleCount++;
                    effectSet.operateCycle(m_count);
                }
            }
        }
    }

    /// <summary>
    /// Registers before applying, because removal looks up the buff's class group; a remove
    /// condition that is already true at creation would otherwise fail.
    /// </summary>
    private void _onCreate()
    {
        m_controller.addBuff(this);
        _active();
    }

    private void _onRemove()
    {
        m_controller.removeBuff(this);
    }

    /// <summary>
    /// Releases the current application, restarts the lifetime and reapplies, so once-effects
    /// always use the new m_count.
    /// </summary>
    private void _onUpgrade()
    {
        _reactive();
        m_timer = 0;
        _active();
    }

    private void _active()
    {
        _updateActive();
    }

    /// <summary>
    /// Undoes activation in both modes while keeping counter timers and cycle counts. Resetting
    /// m_activedIdx to -1 makes the next _updateActive apply the winning set again.
    /// </summary>
    private void _reactive()
    {
        if (m_data.takeEffectMultiple)
        {
            for (int i = 0; i < m_buffCounterList.Count; ++i)
            {
                BuffCounter counter = m_buffCounterList[i];
                BuffBuffer buffer = m_bufferList[i];
                if (counter.actived)
                {
                    counter.actived = false;
                }
                if (buffer != null)
                {
                    buffer.release();
                    m_bufferList[i] = null;
                }
            }
        }
        else
        {
            if (m_activedIdx >= 0)
            {
                m_buffCounterList[m_activedIdx].actived = false;
                m_activedIdx = -1;
            }
            if (m_activedBuffer != null)
            {
                m_activedBuffer.release();
                m_activedBuffer = null;
            }
        }
    }

    private void _saveBuffer(BuffBuffer bf, BinaryWriter bw)
    {
        // Count first, then per entry: index, value, target title name and function name;
        // _loadBuffer reads them in the same order.
        bw.Write(bf.funcs.Count);
        foreach (FunctionEntry func in bf.funcs)
        {
            bw.Write(func.args.index);
            bw.Write(func.args.value);
            bw.Write(func.target.obj.titleName);
            bw.Write(func.funcData.name);
        }
    }

    /// <summary>
    /// A negative count yields null. Targets are resolved by name: the player's own title maps to
    /// the player, and any other name maps to the player attribute of that name.
    /// </summary>
    private BuffBuffer _loadBuffer(BinaryReader br)
    {
        int count = br.ReadInt32();
        if (count < 0)
            return null;

        BuffBuffer bf = new BuffBuffer();
        for (int i = 0; i < count; ++i)
        {
            ValueArgs args = new ValueArgs();
            args.index = br.ReadInt32();
            args.value = br.ReadDouble();

            string targetName = br.ReadString();
            IndexNode<ILogicObject> target = null;
            if (targetName == GameWorld.Player.titleName)
                target = GameWorld.Player.createIndexNode();
            else
                target = GameWorld.Player.getAttribute(targetName).createIndexNode();

            FunctionEntry func = new FunctionEntry(target, br.ReadString(), args);
            bf.add(func);
        }
        return bf;
    }

    /// <summary>
    /// Writes one buffer element holding its entry count, with one entry element per function.
    /// </summary>
    private void _saveBuffer(BuffBuffer bf, XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement("buffer");
        xWriter.WriteAttributeString("num", bf.funcs.Count.ToString());
        for (int i = 0; i < bf.funcs.Count; ++i)
        {
            FunctionEntry func = bf.funcs[i];
            xWriter.WriteStartElement("entry");
            xWriter.WriteAttributeString("target", func.target.obj.titleName);
            xWriter.WriteAttributeString("method", func.funcData.name);
            xWriter.WriteAttributeString("idx", func.args.index.ToString());
            xWriter.WriteAttributeString("value", func.args.value.ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();
    }
    /// <summary>
    /// Moves to the next element, which is the buffer element. num -1, which xml_save writes for
    /// empty slots, gives null; each entry is then found by skipping to the next element.
    /// </summary>
    private BuffBuffer _loadBuffer(XmlReader xReader)
    {
        do
        {
            xReader.Read();
        }
        while (xReader.NodeType != XmlNodeType.Element);
        int count = int.Parse(xReader.GetAttribute("num"));
        if (count < 0)
            return null;

        BuffBuffer bf = new BuffBuffer();
        for (int i = 0; i < count; ++i)
        {
            do
            {
                xReader.Read();
            }
            while (xReader.NodeType != XmlNodeType.Element);
            ValueArgs args = new ValueArgs();
            args.index = int.Parse(xReader.GetAttribute("idx"));
            args.value = double.Parse(xReader.GetAttribute("value"));

            string targetName = xReader.GetAttribute("target");
            IndexNode<ILogicObject> target = null;
            if (targetName == GameWorld.Player.titleName)
                target = GameWorld.Player.createIndexNode();
            else
                target = GameWorld.Player.getAttribute(targetName).createIndexNode();

            FunctionEntry func = new FunctionEntry(target, xReader.GetAttribute("method"), args);
            bf.add(func);
        }
        return bf;
    }

    /// <summary>
    /// Writes id, autoRemove, count, timer, say cooldown and active index, then a flag followed by
    /// the active buffer when there is one, then the effect-set count.
    /// </summary>
    public void binary_save(BinaryWriter bw)
    {
        bw.Write(m_data.id);
        bw.Write(m_autoRemove);
        bw.Write(m_count);
        bw.Write(this.timer);
        bw.Write(m_sayWordTimer);
        bw.Write(m_activedIdx);

        bw.Write(m_activedBuffer != null ? true : false);
        if (m_activedBuffer != null)
            _saveBuffer(m_activedBuffer, bw);

        bw.Write(m_data.effectSetList.Count);
        foreach (BuffEffectSet ebs in m_data.effectSetList)
        {
        }
    }

    public void binary_load(BinaryReader br)
    {
    }

    /// <summary>
    /// Writes one buff element: state attributes, the active buffer when the buffer attribute is 1,
    /// then one counter and one buffer slot per effect set. Empty slots are written with num -1 so
    /// that xml_load reads exactly one buffer element per slot.
    /// </summary>
    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement("buff");
        xWriter.WriteAttributeString("id", m_data.id);
        xWriter.WriteAttributeString("autoRemove", m_autoRemove.ToString());
        xWriter.WriteAttributeString("count", m_count.ToString());
        xWriter.WriteAttributeString("timer", this.timer.ToString());
        xWriter.WriteAttributeString("sayWordTimer", m_sayWordTimer.ToString());
        xWriter.WriteAttributeString("active", m_activedIdx.ToString());
        xWriter.WriteAttributeString("buffer", (m_activedBuffer == null ? "0" : "1"));
        if (m_activedBuffer != null)
            _saveBuffer(m_activedBuffer, xWriter);

        xWriter.WriteStartElement("multipleActivedList");
        for (int i = 0; i < m_data.effectSetList.Count; ++i)
        {
            xWriter.WriteStartElement("counter");
            BuffCounter counter = m_buffCounterList[i];
            xWriter.WriteAttributeString("actived", counter.actived.ToString());
            xWriter.WriteAttributeString("timer", counter.timer.ToString());
            xWriter.WriteAttributeString("cycle", counter.cycleCount.ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        xWriter.WriteStartElement("multipleBufferList");
        for (int i = 0; i < m_data.effectSetList.Count; ++i)
        {
            if (m_bufferList[i] != null)
            {
                _saveBuffer(m_bufferList[i], xWriter);
            }
            else
            {
                xWriter.WriteStartElement("buffer");
                xWriter.WriteAttributeString("num", "-1");
                xWriter.WriteEndElement();
            }
        }
        xWriter.WriteEndElement();

        xWriter.WriteEndElement();
    }

    /// <summary>
    /// Expects the reader on this buff's element; the controller has already used its id attribute
    /// to pick m_data. State is read in the order xml_save wrote it and restored without running
    /// any effect, so the loaded buffers can later be released. Always returns true.
    /// </summary>
    public bool xml_load(XmlReader xReader)
    {
        m_autoRemove = System.Convert.ToBoolean(xReader.GetAttribute("autoRemove"));
        m_count = System.Convert.ToInt32(xReader.GetAttribute("count"));
        m_timer = System.Convert.ToInt32(xReader.GetAttribute("timer"));
        m_sayWordTimer = System.Convert.ToSingle(xReader.GetAttribute("sayWordTimer"));
        m_activedIdx = int.Parse(xReader.GetAttribute("active"));
        int active_buffer = System.Convert.ToInt32(xReader.GetAttribute("buffer"));
        if (active_buffer == 1)
        {
            m_activedBuffer = _loadBuffer(xReader);
        }

        // Skips to the multipleActivedList element, then to each counter element in turn.
        do
        {
            xReader.Read();
        }
        while (xReader.NodeType != XmlNodeType.Element);
        for (int i = 0; i < m_data.effectSetList.Count; ++i)
        {
            do
            {
                xReader.Read();
            }
            while (xReader.NodeType != XmlNodeType.Element);
            BuffCounter counter = m_buffCounterList[i];
            counter.actived = bool.Parse(xReader.GetAttribute("actived"));
            counter.timer = int.Parse(xReader.GetAttribute("timer"));
            counter.cycleCount = int.Parse(xReader.GetAttribute("cycle"));
        }

        // Skips to multipleBufferList; each _loadBuffer call then consumes one buffer element.
        do
        {
            xReader.Read();
        }
        while (xReader.NodeType != XmlNodeType.Element);
        for (int i = 0; i < m_data.effectSetList.Count; ++i)
        {
            m_bufferList[i] = _loadBuffer(xReader);
        }

        return true;
    }
}
