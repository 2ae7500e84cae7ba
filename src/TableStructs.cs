// Rows of the Tbls/*.tbl tables, read by TableDataManager<T>: the first field is the row id, and
// the field names and order are the table's columns (int, float or string).

/// <summary>
/// Action.tbl. Effects are AttributeFunction ids; ReadyTime is in minutes; Zeal names the zeal
/// attribute the action trains and KeyWord lists its reaction keywords.
/// </summary>
public struct TBL_Action
{
    public int ActionId;
    public int ClassId;
    public string Name;
    public string Icon;
    public int Level;
    public float ReadyTime;
    public int KeepEffect1;
    public int KeepEffect2;
    public int CycleEffect1;
    public int CycleEffect2;
    public int EndEffect1;
    public int EndEffect2;
    public string Zeal;
    public string KeyWord;
}

/// <summary>
/// AttributeFunction.tbl: up to three effects (EnumCollection.AttributeMainTypeEnum).
/// </summary>
public struct TBL_AttributeFunction
{
    public int Id;
    public int MainType1;
    public int SubType1;
    public float Value1_1;
    public float Value1_2;
    public float Value1_3;
    public float Value1_4;
    public string Text1_1;
    public int Flag1;
    public int Chance1;
    public int MainType2;
    public int SubType2;
    public float Value2_1;
    public float Value2_2;
    public float Value2_3;
    public float Value2_4;
    public string Text2_1;
    public int Flag2;
    public int Chance2;
    public int MainType3;
    public int SubType3;
    public float Value3_1;
    public float Value3_2;
    public float Value3_3;
    public float Value3_4;
    public string Text3_1;
    public int Flag3;
    public int Chance3;
}

/// <summary>
/// ConditionFunction.tbl: up to four sub-conditions (EnumCollection.MainTypeEnum).
/// </summary>
public struct TBL_ConditionFunction
{
    public int Id;
    public int MainCon1;
    public int SubCon1;
    public float MinValue1;
    public float MaxValue1;
    public string Text1;
    public int Flag1;
    public int MainCon2;
    public int SubCon2;
    public float MinValue2;
    public float MaxValue2;
    public string Text2;
    public int Flag2;
    public int MainCon3;
    public int SubCon3;
    public float MinValue3;
    public float MaxValue3;
    public string Text3;
    public int Flag3;
    public int MainCon4;
    public int SubCon4;
    public float MinValue4;
    public float MaxValue4;
    public string Text4;
    public int Flag4;
}

/// <summary>
/// HumanAgeRate.tbl, one row per age (row 100 is the fallback): yearly stat growth rates, the five
/// star thresholds of each stat, and the aside shown on the birthday.
/// </summary>
public struct TBL_HumanAgeRate
{
    public int Age;
    public float ConstitutionRate;
    public float WisdomRate;
    public float CharismaRate;
    public float ConstitutionStar1;
    public float ConstitutionStar2;
    public float ConstitutionStar3;
    public float ConstitutionStar4;
    public float ConstitutionStar5;
    public float WisdomStar1;
    public float WisdomStar2;
    public float WisdomStar3;
    public float WisdomStar4;
    public float WisdomStar5;
    public float CharismaStar1;
    public float CharismaStar2;
    public float CharismaStar3;
    public float CharismaStar4;
    public float CharismaStar5;
    public string AsideText;
}

/// <summary>
/// HumanRealTimeUpdater.tbl. CheckFrequency: 0 minute, 1 hour, 2 day, 3 year.
/// </summary>
public struct TBL_HumanRealTimeUpdater
{
    public int Id;
    public int CheckFrequency;
    public int ConId;
    public string BuffId;
    public int BuffCount;
    public int Effect;
    public string ObjectiveId;
}

/// <summary>
/// ReAction.tbl: the first text whose MBTI mask matches is said.
/// </summary>
public struct TBL_Reaction
{
    public int Id;
    public int MBTI1;
    public string PlayerText1;
    public int MBTI2;
    public string PlayerText2;
    public int MBTI3;
    public string PlayerText3;
    public int MBTI4;
    public string PlayerText4;
    public string DefaultText;
}

/// <summary>
/// Npc.tbl.
/// </summary>
public struct TBL_Npc
{
    public int NpcId;
    public string Title;
    public int TilteCondition;
    public int FaceId;
    public int FaceAgeType;
    public string FeatureList;
}

/// <summary>
/// NpcAi.tbl: one schedule entry of an NPC, and the scene changes it makes at its start time.
/// DoActionClassId -1 means no action and 0 a random one; Flag holds MotionFlag bits.
/// </summary>
public struct TBL_AutoMotion
{
    public int Id;
    public int NpcId;
    public int SceneId;
    public int StartHour;
    public int StartMinute;
    public int ConditionId;
    public int DoActionClassId;
    public int DoActionGoodsClassId;
    public int DoActionGoodsIndex;
    public int Flag;
    public string AddAction;
    public string SayWord;
    public string FilterActionClass;
    public int ConId1;
    public int ReAction1;
    public int ConId2;
    public int ReAction2;
    public int ConId3;
    public int ReAction3;
    public int ConId4;
    public int ReAction4;
    public string DelItem;
    public string AddItem;
    public string DelCondition;
    public string AddCondition;
}

/// <summary>
/// Skill.tbl, one row per skill level (SkillId repeats).
/// </summary>
public struct TBL_Skill
{
    public int Id;
    public int SkillId;
    public string Name;
    public int ReviseType1;
    public int ReviseMode1;
    public string ReviseDesc1;
    public int ReviseType2;
    public int ReviseMode2;
    public string ReviseDesc2;
    public int ReviseType3;
    public int ReviseMode3;
    public string ReviseDesc3;
    public int Exp;
    public int KeepExp;
    public int DecayExp;
    public string Desc;
    public string Icon;
}

/// <summary>
/// ZealReAction.tbl: a line said while (Type 0) or after (Type 1) an action with this keyword, at
/// this zeal grade.
/// </summary>
public struct TBL_ZealReaction
{
    public int Id;
    public int Type;
    public int Grade;
    public string KeyWord;
    public string Text;
}

/// <summary>
/// ZealRevise.tbl: what acting with a zeal at this grade adds to amusement and feeling.
/// </summary>
public struct TBL_ZealRevise
{
    public int Id;
    public string Zeal;
    public int Grade;
    public float Amusement;
    public float Feeling;
}

/// <summary>
/// Shop.tbl. Times are in minutes.
/// </summary>
public struct TBL_Shop
{
    public int Id;
    public int SceneId;
    public int GoodsClass;
    public int Index;
    public int MinClassNum;
    public int MaxClassNum;
    public int RandomTimeMin;
    public int RandomTimeMax;
    public string CertainItem;
    public string RandomItem;
    public string CertainTime;
}

/// <summary>
/// Class_ItemMake.tbl.
/// </summary>
public struct TBL_Class_ItemMake
{
    public int Id;
    public string Name;
    public string Icon;
}

/// <summary>
/// Class_Event.tbl. CDTime is in minutes.
/// </summary>
public struct TBL_Class_Event
{
    public int Id;
    public string Name;
    public int CDTime;
}
