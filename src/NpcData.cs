/*
 * Serializable record of an NPC: its name, gender and age, the IE, SN, FT and PJ scores, and its
 * home, school and company ids.
 */
using System;

[Serializable]
public class NpcData : ReflectionData
{
    public string Name;
    public float Gender;
    public float Age;
    public float IE;
    public float SN;
    public float FT;
    public float PJ;
    public int homeId;
    public int schoolId;
    public int companyId;
}
