/*
 * Tracks a character's progress through one objective chain. Every game-time tick checks the
 * current step's completion options, and the first option whose two conditions both pass runs its
 * effects, then moves on to its named next step or ends the chain. A step limited by a length
 * counts a timer down in game time, and one limited by a point in time asks the world manager each
 * minute; running out runs the fail effects. Listeners hear completions, failures and updates, and
 * the player's objectiveFlag records this chain's outcome. xml_save and xml_load store and restore
 * the chain id, step name and timer.
 */
using System;
using System.Collections.Generic;
using System.Xml;

#region Main
public class CharacterObjective
{
#region Callback
    public delegate void onObjectiveComplete(ObjectiveData.Objective current, List<string> effectDescList);
    public delegate void onObjectiveUncomplete(ObjectiveData.Objective current, List<string> effectDescList);
    public delegate void onUpdate(CharacterObjective co, bool isEnd);

    public event onObjectiveComplete onCompleteEvent;
    public event onObjectiveUncomplete onUncompleteEvent;
    public event onUpdate onUpdateEvent;
#endregion

#region Core Data
    private ObjectiveData m_data;   //目标数据
    private double m_timer = 0;     //目标时限（秒）
    private ObjectiveData.Objective m_currentObjective; //目标
    private bool m_visible = true;  //显示开关
#endregion

#region Constructor
    public CharacterObjective()
    {
    }

    /// <summary>
    /// Starts at the first objective the dictionary enumerates and, for a length-limited one, arms
    /// the timer in seconds: a timeLength of 5 gives 300.
    /// </summary>
    public CharacterObjective(ObjectiveData data)
    {
        m_data = data;
        foreach (var objective in data.objectiveDict.Values)
        {
            m_currentObjective = objective;
            if (m_currentObjective.timeType == ObjectiveData.TimeType.TimeLength)
            {
                m_timer = m_currentObjective.timeLength * 60;
            }
            break;
        }

        // Marks the chain as in progress on the player, so GameWorld.Player must already exist.
        GameWorld.Player.flagData.objectiveFlag[m_data.id] = 0;
    }
#endregion

#region Display Function
    public string objectiveName
    {
        get { return m_currentObjective.name; }
    }

    public ObjectiveData.Objective currentObjective
    {
        get { return m_currentObjective; }
    }

    public ObjectiveData data
    {
        get { return m_data; }
    }

    public bool visible
    {
        get { return m_visible; }
        set { m_visible = value; }
    }

    /// <summary>
    /// Returns only the time part: the deadline for a time-point step, the remaining time for a
    /// length step with a positive length, and otherwise an empty string.
    /// </summary>
    public string timeDesc
    {
        get
        {
            string timeDesc = string.Empty;
            // The step is looked up again by its name, which must also be its key in
            // objectiveDict.
            var currentObjective = m_data.objectiveDict[m_currentObjective.name];   //取得目前目標
            if (currentObjective.timeType == ObjectiveData.TimeType.TimePoint)     //時間點類型
            {
                timeDesc += currentObjective.timePoint.ToString() + "前";       //顯示時間點 ex:15：00 前
            }
            else if (currentObjective.timeLength > 0)
            {
                timeDesc += GameWorldManager.instance.getTimeRemainingText(m_timer) + "内";//顯示剩餘時間
            }

            return timeDesc;
        }
    }

    /// <summary>
    /// A step's own text wins. Without it, the completion options' condition texts are joined,
    /// labelled A, B, C and so on only when there are two or more; here the option texts follow
    /// each other with no separator.
    /// </summary>
    public string mainDesc
    {
        get
        {
            string mainDesc = string.Empty;
            var currentObjective = m_data.objectiveDict[m_currentObjective.name];   //取得目前目標

            if (currentObjective.desc != string.Empty)
            {
                mainDesc += currentObjective.desc;
            }
            else if (currentObjective.comleteOptionList.Count > 0)
            {
                char label = 'A';
                int optionCount = currentObjective.comleteOptionList.Count;
                foreach (var option in currentObjective.comleteOptionList)
                {
                    mainDesc += (optionCount > 1 ? "分支" + label + ":\n" : string.Empty) + option.objectiveCond.desc;
                    ++label;
                }
            }

            return mainDesc;
        }
    }

    /// <summary>
    /// Combines the time line and the mainDesc body for a detailed view, with a blank line after
    /// the time line and after each option text.
    /// </summary>
    public string desc
    {
        get
        {
            string desc = string.Empty;
            var currentObjective = m_data.objectiveDict[m_currentObjective.name];   //取得目前目標

            if (currentObjective.timeType == ObjectiveData.TimeType.TimePoint)     //時間點類型
            {
                desc += "限定时间:" + currentObjective.timePoint.ToString() + "前" + "\n\n";    //顯示時間點 ex:15：00 前
            }
            else if (currentObjective.timeLength > 0)
            {
                desc += "限定时间:" + GameWorldManager.instance.getTimeRemainingText(m_timer) + "内" + "\n\n";//顯示剩餘時間
            }

            if (currentObjective.desc != string.Empty)
            {
                desc += currentObjective.desc;
            }
            else if (currentObjective.comleteOptionList.Count > 0)
            {
                char label = 'A';
                int optionCount = currentObjective.comleteOptionList.Count;
                foreach (var option in currentObjective.comleteOptionList)
                {
                    desc += (optionCount > 1 ? "分支" + label + ":\n" : string.Empty) + option.objectiveCond.desc + "\n\n";
                    ++label;
                }
            }

            return desc;
        }
    }
#endregion

#region Function
    /// <summary>
    /// Restores a saved position without firing events or touching objectiveFlag; throws if the
    /// step name is not in the data.
    /// </summary>
    public void set(ObjectiveData data, string currentObjtiveName, double timer)
    {
        m_data = data;
        m_currentObjective = m_data.objectiveDict[currentObjtiveName];
        m_timer = timer;
    }

    /// <summary>
    /// A completed option returns at once, so the timer is not reduced on that tick. When several
    /// options pass, the earliest in the list wins.
    /// </summary>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        int i = 0;
        foreach (var option in m_currentObjective.comleteOptionList)
        {
            if (option.objectiveCond.check() == true && option.completeCond.check() == true)
            {
                _onComplete(i);
                return;
            }
            ++i;
        }

        //倒數時限
        if (m_currentObjective.timeType == ObjectiveData.TimeType.TimeLength && m_timer != 0)
        {
            // A timer already at 0 is skipped by the check above. For example, 1.5 left with a
            // delta of 2 gives -0.5, which is clamped to 0 before _timeOver, so the time-out
            // cannot fire again.
            m_timer -= gameDeltaTime;
            if (m_timer <= 0)
            {
                m_timer = 0;
                _timeOver();
            }
        }
    }

    /// <summary>
    /// A time-point step fails when the world manager's onTime returns true for timePoint and the
    /// minutes just added.
    /// </summary>
    public void onMinuteUpdate(int addMinute)
    {
        if (m_currentObjective.timeType == ObjectiveData.TimeType.TimePoint)   //時限為時間點
        {
            if (GameWorldManager.instance.onTime(m_currentObjective.timePoint, addMinute) == true)
            {
                _timeOver();
            }
        }
    }

    /// <summary>
    /// Runs every effect in order and collects the descriptions of those whose operate returns
    /// true. A null list only skips the collecting.
    /// </summary>
    private void _doFunctions(List<GameLogic.FunctionEntry> funcList, ref List<string> descList)
    {
        foreach (var efn in funcList)
        {
            bool result = efn.operate();

            if (descList != null)
            {
                if (result == true)
                {
                    descList.Add(efn.desc);
                }
            }
        }
    }

    private void _onComplete(int idx)
    {
        // Effects run before the notification so their descriptions reach it, and the notification
        // is sent only when the option asks for it.
        var option = m_currentObjective.comleteOptionList[idx];
        List<string> descList = new List<string>();
        _doFunctions(option.completeEffects, ref descList);
        if (onCompleteEvent != null)
        {
            if (option.showCompleteNotify == true)
            {
                onCompleteEvent(m_currentObjective, descList);
            }
        }

        bool isEnd = false;
        // An empty next name finishes the chain as a success. A name missing from the data also
        // ends the chain, with a warning, but leaves objectiveFlag at 0.
        if (option.nextObjectiveName == string.Empty)
        {
            isEnd = true;
            GameWorld.Player.flagData.objectiveFlag[m_data.id] = 1;
        }
        else
        {
            ObjectiveData.Objective go;
            if (m_data.objectiveDict.TryGetValue(option.nextObjectiveName, out go) == true)
            {
                m_currentObjective = go;
                // Only length steps re-arm the timer; a time-point step keeps the previous m_timer
                // value.
                if (m_currentObjective.timeType == ObjectiveData.TimeType.TimeLength)
                {
                    m_timer = m_currentObjective.timeLength * 60;
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("Not found Objective Option! Name :" + option.nextObjectiveName + "/ObjtiveID:" + m_data.id);
                isEnd = true;
            }
        }

        // Fired after the step switch, so listeners already see the new current objective.
        if (onUpdateEvent != null)
        {
            onUpdateEvent(this, isEnd);
        }
    }

    private void _timeOver()
    {
        List<string> descList = new List<string>();
        // As on completion, the fail effects run before listeners are told, so descList is filled.
        _doFunctions(m_currentObjective.uncompleteEffects, ref descList);
        if (onUncompleteEvent != null)
        {
            onUncompleteEvent(m_currentObjective, descList);
        }

        if (onUpdateEvent != null)
        {
            onUpdateEvent(this, true);
        }

        // Set after both events, so listeners still read 0 for this chain while they run.
        GameWorld.Player.flagData.objectiveFlag[m_data.id] = -1;
    }

    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement("objective");
        xWriter.WriteAttributeString("id", m_data.id);
        xWriter.WriteAttributeString("current", m_currentObjective.name);
        // The timer is written with ToString and read back with double.Parse in xml_load.
        xWriter.WriteAttributeString("timer", m_timer.ToString());
        xWriter.WriteEndElement();
    }

    public bool xml_load(XmlReader xReader)
    {
        // Moves the reader to the objective element first; a missing timer attribute makes
        // double.Parse throw.
        Func.xmlReadToNextElement(xReader);
        string objId = xReader.GetAttribute("id");
        string current = xReader.GetAttribute("current");
        double timer = double.Parse(xReader.GetAttribute("timer"));
        ObjectiveData data =  GameObjectiveFactory.instance.getObjectiveData(objId);
        // An unknown chain id is logged and reported as false, and this object stays unset.
        if (data == null)
        {
            UnityEngine.Debug.LogWarning("Not found Objective Data! ID:" + objId);
            return false;
        }
        else
        {
            set(data, current, timer);
        }

        return true;
    }
#endregion
}
#endregion
