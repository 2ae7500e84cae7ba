/*
 * Drives time-based changes to one player: table-driven updaters fire on minute, hour, day and
 * year ticks, while a per-frame pass drains and refills needs. init must run before the tick
 * methods, since it loads the HumanRealTimeUpdater table and sorts its rows into the four
 * frequency lists. The day tick also turns nutrition into a percentage and combines it with
 * age-based rates into daily changes to constitution, charisma and wisdom, then resets the day's
 * nutrition and exercise totals.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 角色实时更新器
/// </summary>
public class CharacterOntimeUpdater {

    Player m_character;

    List<TBL_HumanRealTimeUpdater> m_minuteUpdaterList = new List<TBL_HumanRealTimeUpdater>();
    List<TBL_HumanRealTimeUpdater> m_hourUpdaterList = new List<TBL_HumanRealTimeUpdater>();
    List<TBL_HumanRealTimeUpdater> m_dayUpdaterList = new List<TBL_HumanRealTimeUpdater>();
    List<TBL_HumanRealTimeUpdater> m_yearUpdaterList = new List<TBL_HumanRealTimeUpdater>();

    public CharacterOntimeUpdater(Player character)
    {
        m_character = character;
    }
    /// <summary>
    /// 初始化
    /// </summary>
    public void init()
    {
        TableDataManager<TBL_HumanRealTimeUpdater>.instance.load(DataPathManager.tbls + "HumanRealTimeUpdater.tbl", MainGame.Language.Null);
        Dictionary<int, TBL_HumanRealTimeUpdater> dic = TableDataManager<TBL_HumanRealTimeUpdater>.instance.getTbls(0);
        if (dic == null)
        {
            return;
        }
        foreach (TBL_HumanRealTimeUpdater tbl in dic.Values)
        {
            // CheckFrequency 0 to 3 selects minute, hour, day or year; any other value leaves the
            // row unused.
            switch (tbl.CheckFrequency)
            {
                case 0:
                    m_minuteUpdaterList.Add(tbl);
                    break;
                case 1:
                    m_hourUpdaterList.Add(tbl);
                    break;
                case 2:
                    m_dayUpdaterList.Add(tbl);
                    break;
                case 3:
                    m_yearUpdaterList.Add(tbl);
                    break;
                default:
                    break;
            }
        }
    }

    public void update(float deltaTime)
    {
        _onTimeChangePlayerNeed(deltaTime);
    }

    public void onMinuteUpdate(int addMinute)
    {
        foreach (TBL_HumanRealTimeUpdater t in m_minuteUpdaterList)
        {
            _onUpdaterActive(t);
        }
    }
    public void onHourUpdate(int addHour)
    {
        foreach (TBL_HumanRealTimeUpdater t in m_hourUpdaterList)
        {
            _onUpdaterActive(t);
        }
    }
    public void onDayUpdate(int addDay)
    {
        foreach (TBL_HumanRealTimeUpdater t in m_dayUpdaterList)
        {
            _onUpdaterActive(t);
        }
        // Nutrition as a percentage of need: 150 eaten against 100 needed gives 150.
        double ChangeForNutrition = m_character.info.Nutrition.value / m_character.info.NeedNutrition.value * 100;
        // Exercise only offsets overeating above 120: with 150 and exercise 60 the result 90 is
        // raised to 100, while exercise 20 gives 130.
        if ((ChangeForNutrition - m_character.info.Exercise.value) <= 100 && ChangeForNutrition > 120)
        {
            ChangeForNutrition = 100;
        }
        else if (ChangeForNutrition > 120)
        {
            ChangeForNutrition -= m_character.info.Exercise.value;
        }
        // The percentage becomes a factor in [20,200]: 80 to 120 counts as 100, above 120 up to
        // 200 becomes 220 minus the value (130 gives 90), under 20 or over 200 drops to 20, and 20
        // to 80 passes through.
        if (ChangeForNutrition >= 80 && ChangeForNutrition <= 120)
        {
            ChangeForNutrition = 100;
        }
        else if (ChangeForNutrition > 120 && ChangeForNutrition <= 200)
        {
            ChangeForNutrition = 200 - ChangeForNutrition + 20;
        }
        else if (ChangeForNutrition < 20 || ChangeForNutrition > 200)
        {
            ChangeForNutrition = 20;
        }
        float rate = 0;
        float WpowerAgeRate = 0;
        float CharmAgeRate = 0;
        Dictionary<int, TBL_HumanAgeRate> AgeRate_tbl = TableDataManager<TBL_HumanAgeRate>.instance.getTbls(0);
        // Age is truncated to a whole key; an age without a row uses row 100's rates, so that row
        // must exist.
        int Age_key = (int)m_character.info.Age.value;
        if (AgeRate_tbl.ContainsKey(Age_key))
        {
            rate = AgeRate_tbl[Age_key].ConstitutionRate;
            WpowerAgeRate = AgeRate_tbl[Age_key].WisdomRate;
            CharmAgeRate = AgeRate_tbl[Age_key].CharismaRate;
        }
        else
        {
            rate = AgeRate_tbl[100].ConstitutionRate;
            WpowerAgeRate = AgeRate_tbl[100].WisdomRate;
            CharmAgeRate = AgeRate_tbl[100].CharismaRate;
        }
        m_character.info.Constitution.addValue(_aptitudeRevise(m_character.info.Constitution.value, m_character.info.Z_Constitution.value, rate, ChangeForNutrition), true);
        m_character.info.Charisma.addValue(_aptitudeRevise(m_character.info.Charisma.value, m_character.info.Z_Charisma.value, CharmAgeRate, ChangeForNutrition), true);
        // Wisdom is given a fixed 100 in place of nutrition, so eating does not affect it.
        m_character.info.Wisdom.addValue(_aptitudeRevise(m_character.info.Wisdom.value, m_character.info.Z_Wisdom.value, WpowerAgeRate, 100), true);
        // Nutrition and exercise are daily accumulators and restart from zero once used.
        m_character.info.Nutrition.value = 0;
        m_character.info.Exercise.value = 0;
    }
    double _nutritionRate(double rate, double nutrition)
    {
        // Equals rate at nutrition 100 and shifts by rate squared times (nutrition/100 - 1): rate
        // 0.1 gives 0.092 at 20 and 0.11 at 200.
        return rate - System.Math.Pow(rate, 2) + (nutrition / 100 * System.Math.Pow(rate, 2));
    }
    double _aptitudeRevise(double NowValue, double nowAptitude, double AgeRate, double NowNutrition)
    {
        // A positive age rate grows the attribute from aptitude: rate 0.1, nutrition 100 and
        // aptitude 8 give 0.1 * 8 * 10 / 4 = 2.
        if (AgeRate > 0)
        {
            //when ageRate>0 NowNutrition[20,200],AgeRate[-0.2,0.1]
            return _nutritionRate(AgeRate, NowNutrition) * nowAptitude * 10 / 4;
        }
        else if (AgeRate < 0)
        {
           
            // A negative rate shrinks the attribute by the square of its value, more with poorer
            // nutrition: value 50, rate -0.1 and nutrition 100 give 0.25 * -0.1 * 1 / 4 =
            // -0.00625, and nutrition 20 multiplies that by 1.8.
            return System.Math.Pow(NowValue, 2) / 10000 * AgeRate * (200 - NowNutrition) / 100 / 4 ;
        }
        else
        {
            return 0;
        }
    }
    public void onSeasonUpdate(int addSeason)
    {

    }
    public void onYearUpdate(int addYear)
    {
        foreach (TBL_HumanRealTimeUpdater t in m_yearUpdaterList)
        {
            _onUpdaterActive(t);
        }
    }

    void _onUpdaterActive(TBL_HumanRealTimeUpdater updater)
    {
        // The row's condition is checked against the player; on success the buff, effect and
        // objective apply independently of each other.
        if (m_character.CheckCondition(updater.ConId, 0, null))
        {
            if (updater.BuffId != string.Empty)
            {
                // A BuffCount of 0 is treated as one stack.
                int count = updater.BuffCount;
                if (count == 0)
                {
                    count = 1;
                }
                m_character.addBuff(updater.BuffId, count);
            }
            if (updater.Effect >0)
            {
                m_character.AttributeRevise(updater.Effect, 1);
            }

            if (updater.ObjectiveId != string.Empty)
            {
                // addObjective returns false and changes nothing when the objective is already
                // held, so a repeating updater does not add it twice.
                m_character.objectiveController.addObjective(updater.ObjectiveId);
            }
        }
    }
    /// <summary>
    /// 根据客观流速更新角色状态,每一帧根据流速计算
    /// </summary>
    void _onTimeChangePlayerNeed(float gameDeltaTime)
    {
        Player.Attributes attr = m_character.info;

        int count = (int)attr.Feeling.maxGrade;
        int half = count / 2;
        // Baseline feeling is the average of what getGradeRange returns for the middle grade and
        // the one above it; with maxGrade 5 these are grades 2 and 3.
        double initVaule = (attr.Feeling.getGradeRange(half) + attr.Feeling.getGradeRange(half + 1)) / 2;


        //生存需求
        if (attr.Hunger.grade <= (int)HungerLevel.VeryHungry)
        {
            // Each unmet survival need drains 0.05 per unit of delta time, and dirtiness 60 times
            // slower; these checks see values from before this frame's decay.
            attr.Survival.addValue(-0.05 * gameDeltaTime, true);
        }
        if (attr.Sleep.value <= 1)
        {
            attr.Survival.addValue(-0.05 * gameDeltaTime, true);
        }
        if (attr.Clean.value <= 1)
        {
            attr.Survival.addValue(-0.05 / 60 * gameDeltaTime, true);
        }

        //娱乐需求
        if (attr.Amusement.value <= 1)
        {
            // Happiness drains the same way for low amusement, low feeling and, 60 times slower,
            // low sexuality.
            attr.Happiness.addValue(-0.05 * gameDeltaTime, true);
        }
        if (attr.Feeling.grade <= (int)FeelingLevel.VeryFeeling)
        {
            attr.Happiness.addValue(-0.05 * gameDeltaTime, true);
        }
        if (attr.Sexuality.value <= 1)
        {
            attr.Happiness.addValue(-0.05 / 60 * gameDeltaTime, true);
        }


        //更新需求值
        attr.Hunger.addValue((-attr.HungerCost.value  + m_character.info.HungerExCost.value) / 60 * gameDeltaTime, true);
        // Costs are per 60 time units and extra costs counteract them: SleepCost 3 with no extra
        // cost lowers Sleep by 0.05 when gameDeltaTime is 1.
        attr.Sleep.addValue((-attr.SleepCost.value + attr.SleepExCost.value) / 60 * gameDeltaTime, true);
        attr.Clean.addValue((-attr.CleanCost.value  + m_character.info.CleanExCost.value) / 60 * gameDeltaTime, true);


        //如果需求解锁了,则进行需求值的消耗和回复,没解锁则自动满足
        //娱乐需求
        if (attr.AmusementLock.value == 0)
        {
            // A lock value of 0 keeps the need full, so it never sets off the happiness drain
            // above.
            attr.Amusement.value = attr.Amusement.max;
        }
        else
        {
            attr.Amusement.addValue((-attr.AmusementCost.value + m_character.info.AmusementExCost.value) / 60 * gameDeltaTime, true);
        }
        //升华需求
        if (attr.FeelingLock.value == 0)
        {
            attr.Feeling.value = initVaule;
        }
        else
        {
            // Otherwise feeling drifts toward the baseline: FeelingCost raises it at or below the
            // baseline and lowers it above, with FeelingExCost added either way.
            if (attr.Feeling.value <= initVaule)
            {
                attr.Feeling.addValue((attr.FeelingCost.value + attr.FeelingExCost.value) / 60 * gameDeltaTime, true);
            }
            else if (attr.Feeling.value > initVaule)
            {
                attr.Feeling.addValue((-attr.FeelingCost.value + attr.FeelingExCost.value) / 60 * gameDeltaTime, true);
            }
        }
        //性需求
        if (attr.SexualityLock.value == 0)
        {
            attr.Sexuality.value = attr.Sexuality.max;
        }
        else
        {
            attr.Sexuality.addValue((-attr.SexualityCost.value + m_character.info.SexualityExCost.value) / 60 * gameDeltaTime, true);
        }

    }
}
