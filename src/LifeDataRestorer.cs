/*
 * Remembers a LifeData's durability and lifetime at bind time. When autoRestore is on, it writes
 * them back once the game clock reaches restoreHour:restoreMinute.
 */
using System;
using UnityEngine;

[Serializable]
public class LifeDataRestorer 
{
    
    public bool autoRestore;
    public int restoreHour;
    public int restoreMinute;
    
    LifeData _ld;
    float _maxDurability;
    float _maxLifeTimer;
    

    public void bind(LifeData ld)
    {
        _maxDurability = ld.durability;
        _maxLifeTimer = ld.lifeTime;

        _ld = ld;
    }

    public void onMinuteChanged(int addMinute)
    {
        if (autoRestore)
        {
            if (GameWorldManager.instance.onTime(addMinute, restoreHour, restoreMinute))
            {
                // bind must come before this runs. The restore goes through the LifeData setters,
                // so their type and flag checks still apply.
                _ld.durability = _maxDurability;
                _ld.lifeTime = _maxLifeTimer;
            }
        }
    }


}
