/// <summary>
/// Numbers used by the attribute-function, condition-function and skill tables. A 0 in a type
/// column means an unused slot; flag columns are bit masks.
/// </summary>
public static class EnumCollection
{
    /// <summary>
    /// MBTI mask bits: the low bit of each pair is the axis value at or below 0, the high bit above 0.
    /// </summary>
    public enum MBTIConEum
    {
        Introversion = 1,
        Extroversion = 2,
        Perceiving = 4,
        Intuitive = 8,
        Thinking = 16,
        Feeling = 32,
        Judging = 64,
        Prospecting = 128,
    }

    public enum AttributeMainTypeEnum
    {
        Null = 0,
        PlayerAttribute = 1,
        PlayerBuff = 2,
        PlayerBuffRemove = 3,
        Condition = 4,
        ConditionBreakNowActionToReAction = 5,
    }

    public enum AttributeReFlagEnum
    {
        EnergyImpact = 1,
        StopAction = 2,
    }

    public enum AttributeBuff
    {
        AddAllBuff = 1,
        AddOneBuff = 2,
        RemoveAllBuffOfBigClass = 3,
        RemoveAllBuffOfSmallClass = 4,
        SetBuffVisible = 5,
        RemoveVisibleBuff = 6,
    }

    public enum ConditionReFlagEnum
    {
        Or = 1,
        Not = 2,
    }

    public enum MainTypeEnum
    {
        PlayerAttribute = 1,
        PlayerBuff = 2,
        SkillLevel = 3,
        WorldTime = 4,
        PlayerSubData = 5,
        PlayerNowScene = 6,
        NowActionInfo = 7,
        OnBodyItem = 8,
        PlayerDataOnAgeStar = 9,
    }

    public enum WorldTimeEnum
    {
        Hour = 1,
        Season = 2,
    }

    public enum SubTypeEnum
    {
        PlayerHead = 1,
        PlayerAgeStage = 2,
        HomeState = 3,
        SchoolState = 4,
        AddtionMapState = 5,
    }

    /// <summary>
    /// Other sub types of the now-scene condition are GameSceneManager.SceneType values.
    /// </summary>
    public enum SubPlayerNowSceneEnum
    {
        SpecificScene = 0,
    }

    public enum SubNowActionInfoEnum
    {
        ActionLevel = 1,
        ActionClass = 2,
        ActionSceneID = 3,
        ActionSceneType = 4,
    }

    public enum ConditionOnBodyItemEnum
    {
        ItemId = 1,
        ItemClass = 2,
        ItemDurability = 3,
        ItemDurabilityClass = 4,
    }

    public enum Subclass
    {
        Constitution = 1,
        Intellect = 2,
        Beauty = 3,
    }

    /// <summary>
    /// Attribute numbers of the tables; numbers above these are skill ids (Player.getAttributeByEnum).
    /// </summary>
    public enum AttributeIndex
    {
        NoneID = 0,
        NameID,
        SexualityID,
        AgeID,
        MoneyID,
        EnergyRateID,
        MBTI_1ID,
        MBTI_2ID,
        MBTI_3ID,
        MBTI_4ID,
        ConstitutionID,
        WisdomID,
        CharismaID,
        Zealous_MaleID,
        Zealous_FemaleID,
        NutritionID,
        ExerciseID,
        InterestClassID,
        NeedNutritionID,
        SurvivalID,
        HungerID,
        HungerCostID,
        HungerCoefficientID,
        SleepID,
        SleepCostID,
        SleepCoefficientID,
        CleanID,
        CleanCostID,
        CleanCoefficientID,
        HappinessID,
        AmusementID,
        AmusementCostID,
        AmusementCoefficientID,
        FeelingID,
        FeelingCostID,
        FeelingCoefficientID,
        SexualityID_,
        SexualityCostID,
        SexualityCoefficientID,
        HungerExCost,
        SleepExCost,
        CleanExCost,
        AmusementExCost,
        FeelingExCost,
        SexualityExCost,
        HomeSalaryID,
        HomeRelationshipID,
        CompanyID,
        InterestClassRankID,
        ConstitutionAptitudeID,
        WisdomAptitudeID,
        CharismaAptitudeID,
        TextAptitudeID,
        LanguageAptitudeID,
        CookAptitudeID,
        MusicAptitudeID,
        FightAptitudeID,
        ArtAptitudeID,
        MathAptitudeID,
        ProgrammingAptitudeID,
        CraftsAptitudeID,
        GameAptitudeID,
    }
}
