/*
 * Per-character flags and counters: two integer switches, trigger counts per event with per-result
 * tallies, objective outcomes, and an int-to-int map of act-class locks.
 */
using System.Collections.Generic;

public class CharacterFlagData
{
    public class EventTriggerCount
    {
        public int count;
        public Dictionary<int, int> resultCount = new Dictionary<int, int>();      //事件id	触发次数

        public EventTriggerCount(int count = 0)
        {
            this.count = count;
        }
    }

    public int canNotChangeScene;
    public int canNotDoAct;

    public Dictionary<string, EventTriggerCount> eventCount = new Dictionary<string, EventTriggerCount>();    //事件ID	触发次数
    /// <summary>
    /// CharacterObjective writes 0 when a chain starts, 1 when it succeeds and -1 when it times
    /// out.
    /// </summary>
    public Dictionary<string, int> objectiveFlag = new Dictionary<string, int>();   //目标ID	-1 = 失败	0 = 未完成 	1 = 成功
    public Dictionary<int, int> actClassLockDict = new Dictionary<int, int>();
}
