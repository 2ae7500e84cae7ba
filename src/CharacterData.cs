/*
 * Serializable record of a player character. It holds a name and float values for gender, age,
 * money and energy rate, the EI, SN, FT and PJ scores, base and Z_ variants of constitution,
 * wisdom and charisma, and needs such as hunger, sleep, cleanliness, nutrition and happiness.
 */
using System;

#region 属性详细信息 需要更新属性可以加在这边
[Serializable]
public class CharacterData : ReflectionData
{
    public string Name;
    public float Gender;
    public float Age;
    public float Money;
    public float EnergyRate;
    public float EI;
    public float SN;
    public float FT;
    public float PJ;
    public float Constitution;
    public float Z_Constitution;
    public float Wisdom;
    public float Z_Wisdom;
    public float Charisma;
    public float Z_Charisma;
    public float Survival;
    public float Hunger;
    public float Sleep;
    public float Clean;
    public float EnvironmentNeed;
    public float Happiness;
    public float Amusement;
    public float Feeling;
    public float Sexuality;
    public float Happiness_BackUp2;
    public float MaleSex;
    public float FemaleSex;
    public float Nutrition;
    public float Exercise;
}
#endregion
