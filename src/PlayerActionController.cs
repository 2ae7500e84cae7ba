/*
 * Drives a player's current action tick by tick. _onStart checks the condition, applies the
 * one-off keep effects, builds the feature buffer and hooks up the zeal attribute. _onUpdate ends
 * the action once its end time passes, and otherwise lets _updateActAndReact run _onAct once per
 * actFrequency. _onEnd clears the buffer, unhooks the zeal attribute and applies end effects.
 * Item-making actions branch into _onMakeAct, which advances a progress rate, raises the making
 * events and stops the action when the item is done, while _zealRevise and _zealReact turn zeal
 * grades into amusement, feeling and spoken lines.
 */
using GameLogic;
using System.Collections.Generic;
using UnityEngine;

public class PlayerActionController : ActionController
{
    private Player m_character = null;
    /// <summary>
    /// Game time gathered since the last _onAct call; _updateActAndReact spends it in whole
    /// multiples of actFrequency.
    /// </summary>
    private float m_updateTimer = 0;
    /// <summary>
    /// 已经说过了
    /// </summary>
    private bool m_isSaid = false;
    /// <summary>
    /// Game time since the action started; _onAct divides it by 60 and compares it with the ready
    /// time plus the delay time to decide when cycle effects begin.
    /// </summary>
    private float m_delayTimer = 0;
    /// <summary>
    /// Set once the one-time item or money cost of a delayed Goods.ActPart has been charged, so
    /// that cost is charged at most once per start.
    /// </summary>
    private bool m_delayCostPaid = false;
    /// <summary>
    /// Result of the latest condition check; it gates cycle and end effects, and makes the failure
    /// callback fire only when the check turns from passing to failing.
    /// </summary>
    private bool m_checkCondition = false;
    /// <summary>
    /// Keywords split from the zeal keyword string at start; _zealReact draws its lines from these
    /// rather than from its own keyWord argument.
    /// </summary>
    private List<string> _keywordBuf = new List<string>();
    /// <summary>
    /// 行为特性
    /// </summary>
    private List<FunctionSet> m_featureFuncBuffer = new List<FunctionSet>();

    /// <summary>
    /// 造物物品回调; rate:进度占比率
    /// </summary>
    public delegate void onItemMaking(GameItemMakeAction makeAct, float rate);
    /// <summary>
    /// Raised on every make tick with the current progress rate, and once with 1 when making
    /// completes.
    /// </summary>
    public event onItemMaking onItemMakingEvent;

    /// <summary>
    /// 制造完成回调;itemName:制造的物品名，level：物品评级
    /// </summary>
    public delegate void onItemMakeComplete(string itemName, int level);
    public event onItemMakeComplete onItemMakeCompleteEvent;

    public PlayerActionController(Player character)
    {
        m_character = character;
    }

    protected override Character character
    {
        get
        {
            return m_character;
        }
    }

    protected override void _onUpdate(float gameDeltaTime)
    {
        //行为结束
        if (m_currentAct.checker.endStopAct && m_timer >= m_currentAct.checker.actEndTime * 60)
        {
            // actEndTime is scaled by 60 to compare with m_timer, the same factor _onAct applies
            // to m_delayTimer; the action only stops here when the checker has endStopAct set.
            stopAction(ActionEndType.ActFinished, true);
        }
        else
        {//更新行为与反馈
            _updateActAndReact(gameDeltaTime);
        }
    }
    /// <summary>
    /// 尝试从装备的部件中获取特性效果
    /// </summary>
    private void _tryBuildFeatureFuncBuffer()
    {
        // Make actions take their features from the formula inside _onMakeAct, so they build no
        // buffer here.
        if (m_currentAct.checker as GameItemMakeAction != null)
        {
            return;
        }
        FeatureData.ActionFeature FeatureItem;
        for (int i = 0; i < m_currentAct.ownerPart.features.Count; i++)
        {
            Feature feature = m_currentAct.ownerPart.features[i];
            for (int j = 0; j < feature.actFeatureList.Count; j++)
            {
                FeatureItem = feature.actFeatureList[j];
                // Only features that checkActFeature matches with this action's ClassId are used;
                // each match gets its own FunctionSet, filled by funcSet_buf.operate and kept
                // until _clearFeatureFuncBuffer.
                if (Action.checkActFeature(m_currentAct.data.ClassId, FeatureItem))
                {
                    FunctionSet funcSet = new FunctionSet();
                    FeatureItem.funcSet_buf.operate(1, 0d, funcSet);
                    m_featureFuncBuffer.Add(funcSet);
                }
            }
        }
    }

    private void _clearFeatureFuncBuffer()
    {
        // Each buffered set is operated once more before the list is emptied; only _onEnd calls
        // this, so each _onStart needs a matching _onEnd or the sets pile up.
        for (int i = 0; i < m_featureFuncBuffer.Count; i++)
        {
            m_featureFuncBuffer[i].operate(1);
        }
        m_featureFuncBuffer.Clear();
    }

    protected override void _onStart()
    {
        // The start goes on even when the check fails: the failure callback fires here, and the
        // false result keeps _onAct from firing it again until a check passes.
        m_checkCondition = m_currentAct.check();
        m_delayTimer = 0;
        m_delayCostPaid = false;
        _keywordBuf.Clear();
        if (m_checkCondition == false)
        {
            m_currentAct.onActionConditionFailed(m_character, m_currentAct);
        }
        //（首次执行）执行项目，并且一次性执行部分属性
        string zealName = string.Empty;
        string zealKW = string.Empty;
        if (m_currentAct.checker as GameItemMakeAction != null)
        {
            var makeAct = m_currentAct.checker as GameItemMakeAction;
            zealName = makeAct.formulaData.zealName;
            zealKW = makeAct.formulaData.zealKeyword;
            // Cycle formulas that are not once-make need makeInfo before _onMakeAct's cycle branch
            // adds makeSpeed to it; once-make and Revise formulas build theirs only on completion.
            if (makeAct.formulaData.makeType == ItemFormulaData.MakeType.Cycle && !makeAct.formulaData.onceMake)
            {
                makeAct.buildItemMakeInfo();
            }           
        }
        else
        {
            // Keep effects are applied once here with the extra flag set; _onEnd applies them
            // again with a second extra flag.
            m_character.AttributeRevise(m_currentAct.data.KeepEffect1, 1, null, true);
            m_character.AttributeRevise(m_currentAct.data.KeepEffect2, 1, null, true);

            _tryBuildFeatureFuncBuffer();

            zealName = m_currentAct.data.Zeal;
            zealKW = m_currentAct.data.KeyWord;
        }
        if (zealName != string.Empty)
        {
            // Activating the attribute and subscribing _onZealChanged is mirrored in _onEnd, which
            // unsubscribes and deactivates it.
            AttributeZeal az = m_character.getAttribute(zealName) as AttributeZeal;
            az.active = true;
            az.onGradeChangedEvent += _onZealChanged;
            if (zealKW != string.Empty)
            {
                // Empty entries are dropped, so "a,,b" gives two keywords.
                _keywordBuf.AddRange(zealKW.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
    /// <summary>
    /// 重复行为与反馈
    /// </summary>
    private void _onAct(Action act)
    {
        // There are three outcomes. A passing check does the action, a failing check on a hard-act
        // checker does the hard version, and any other failure stops the action with
        // ConditionFailed.
        if (act.check()) //行为条件成功则执行行为
        {
            act.onActDoing(m_character);
            m_checkCondition = true;
        }
        else if (act.checker.unusableHardAct)
        {
            // Firing only on the passing-to-failing change means a run of failed ticks reports
            // once.
            if (m_checkCondition)
            {
                act.onActionConditionFailed(m_character, m_currentAct);
            }
            act.onActHardDoing(m_character);
            m_checkCondition = false;
        }
        else
        {//行为条件失败，则行为结束
            stopAction(ActionEndType.ConditionFailed, true);
            return;
        }
        //制造行为特性处理
        if (act.checker as GameItemMakeAction != null)
        {
            // Make actions return here and skip the cycle effects and zeal handling below, because
            // _onMakeAct does its own zeal work.
            _onMakeAct(act.checker as GameItemMakeAction);
            return;
        }
        else if (act.enabled)
        {
            //cycle行为
            if (m_delayTimer / 60f >= act.data.ReadyTime + act.checker.actDelayTime)
            {
                // Cycle effects wait until m_delayTimer/60 reaches ReadyTime plus actDelayTime;
                // with ReadyTime 1 and delay 2 they begin once m_delayTimer reaches 180.
                if (!m_delayCostPaid && act.checker.actDelayTime > 0 && act.checker as Goods.ActPart != null)
                {//延迟执行的行为在延迟结束后还需要扣一次性消耗
                    Goods.ActPart act_part = act.checker as Goods.ActPart;
                    // If the charge fails, the action ends before any cycle effect is applied.
                    if (!act_part.checkConsumeItemOrMoney(true))
                    {
                        stopAction(ActionEndType.ConditionFailed, true);
                        return;
                    }
                    m_delayCostPaid = true;
                }

                // Hard-doing ticks leave m_checkCondition false and so apply no cycle effects.
                if (m_checkCondition)
                {
                    List<FunctionSet> featureModifier = new List<FunctionSet>();
                    for (int i = 0; i < act.ownerPart.features.Count; i++)
                    {
                        Feature feature = act.ownerPart.features[i];
                        for (int j = 0; j < feature.actFeatureList.Count; j++)
                        {
                            var FeatureItem = feature.actFeatureList[j];
                            if (m_currentAct != null)//m_currentAct可能会被结算行为时清空
                            {
                                if (Action.checkActFeature(m_currentAct.data.ClassId, FeatureItem))
                                {
                                    // Each matching feature runs its cycle set, and its revise set
                                    // joins the modifiers only when it holds functions.
                                    FeatureItem.funcSet_cycle.operate(1);
                                    if (FeatureItem.funcRevisSet.funcList.Count > 0)
                                    {
                                        featureModifier.Add(FeatureItem.funcRevisSet);
                                    }
                                }
                            }
                        }
                    }
                    m_character.AttributeRevise(act.data.CycleEffect1, 1, featureModifier);
                    m_character.AttributeRevise(act.data.CycleEffect2, 1, featureModifier);
                }
            }
            
        }
        //zeal变化
        if (act.data.Zeal != string.Empty)
        {
            // Zeal revision runs on every non-make tick that was not stopped, including hard-doing
            // ticks and disabled actions.
            var az = m_character.getAttribute(act.data.Zeal) as AttributeZeal;
            _zealRevise(act.data.Zeal, az);
            _zealReact(act.data.KeyWord, az, 0);
        }
    }

    protected override void _onEnd(ActionEndType type)
    {
        _clearFeatureFuncBuffer();
        //（末次执行）每项行为的一次性效果处理
        string zealName = string.Empty;
        string zealKW = string.Empty;
        if (m_currentAct.checker as GameItemMakeAction != null)
        {
            var makeAct = m_currentAct.checker as GameItemMakeAction;
            zealName = makeAct.formulaData.zealName;
            zealKW = makeAct.formulaData.zealKeyword;
        }
        else
        {
            m_character.AttributeRevise(m_currentAct.data.KeepEffect1, 1, null, true,true);
            m_character.AttributeRevise(m_currentAct.data.KeepEffect2, 1, null, true, true);

            zealName = m_currentAct.data.Zeal;
            zealKW = m_currentAct.data.KeyWord;
        }
       
        if (zealName != string.Empty)
        {
            AttributeZeal az = m_character.getAttribute(zealName) as AttributeZeal;
            // Only a normal ActEnd gets an end reaction line; other end types just unhook and
            // deactivate the zeal.
            if (type == ActionEndType.ActEnd)
            {
                _zealReact(zealKW, az, 1);
            }
            az.onGradeChangedEvent -= _onZealChanged;
            az.active = false;
        }

        // End effects need both a finished action and a passing last check; unlike the cycle path,
        // every matching revise set is added here even when empty.
        if (type == ActionEndType.ActFinished && m_checkCondition)//行为完成
        {
            //特性处理
            List<FunctionSet> featureModifier = new List<FunctionSet>();
            
            for (int i = 0; i < m_currentAct.ownerPart.features.Count; i++)
            {
                Feature feature = m_currentAct.ownerPart.features[i];
                for (int j = 0; j < feature.actFeatureList.Count; j++)
                {
                    var FeatureItem = feature.actFeatureList[j];
                    if (Action.checkActFeature(m_currentAct.data.ClassId, FeatureItem))
                    {
                        FeatureItem.funcSet_end.operate(1);

                        featureModifier.Add(FeatureItem.funcRevisSet);
                    }
                }
            }
            m_character.AttributeRevise(m_currentAct.data.EndEffect1, 1, featureModifier);
            m_character.AttributeRevise(m_currentAct.data.EndEffect2, 1, featureModifier);
        }
    }

    protected override void _onClear()
    {
        // Resetting m_isSaid lets the next action speak a cycle reaction again.
        m_updateTimer = 0;
        m_isSaid = false;
    }

    private bool _updateActAndReact(float gameDeltaTime)
    {
        if (m_currentAct == null)
        {
            return false;
        }
        // The delay timer grows on every tick, not only on act ticks, so the ready time is
        // measured in plain game time.
        m_delayTimer += gameDeltaTime;

        GameWorldManager gameWorld = GameWorldManager.instance;

        m_updateTimer += gameDeltaTime;
        if (m_updateTimer >= actFrequency)
        {
            //补偿掉帧损失的行为
            int repairCount = (int)(m_updateTimer / actFrequency);
            // Periods missed by a long tick are replayed at once: with actFrequency 10 and 25
            // gathered, _onAct runs twice and 5 carries over.
            for (int i = 0; i < repairCount; i++)
            {
                _onAct(m_currentAct);
                if (m_currentAct == null)
                {//可能会被_onAct改动
                    return false;
                }
            }
            m_updateTimer -= repairCount * actFrequency;
        }
        return true;
    }

    private void _onMakeAct(GameItemMakeAction makeAct)
    {
        bool isMakeComplete = false;
        // Once-make and Revise formulas advance by 1/makeTime per act tick; the others advance
        // their makeInfo by makeSpeed.
        if (makeAct.formulaData.onceMake || makeAct.formulaData.makeType == ItemFormulaData.MakeType.Revise)
        {
            //修改器制造物品需要有制造进度
            makeAct.onceMakeCompletionRate += 1.0d / makeAct.makeTime;
            // The 0.999 threshold lets three steps of 1/3 finish even if their double sum falls
            // just short of 1.
            if (makeAct.onceMakeCompletionRate >= 0.999d)
            {
                isMakeComplete = true;
                ItemGoods madeItem = makeAct.buildItemMakeInfo();
                // A null result brings the nothing-found line only for non-Revise formulas; the
                // completion event needs both an item and a listener.
                if (madeItem == null && makeAct.formulaData.makeType != ItemFormulaData.MakeType.Revise)
                {
                    m_character.say("一无所获...", 7);
                }
                else if (madeItem != null && onItemMakeCompleteEvent != null)
                {
                    onItemMakeCompleteEvent(madeItem.uName, madeItem.uLevel);
                }
            }
        }
        else
        {
            //循环制造
            if (makeAct.makeInfo == null)
            {
                // With no makeInfo there is no progress to advance, so the make ends at once with
                // a blocked line.
                m_character.say("有股不可抗拒的力量在阻止我创作.", 7);
                isMakeComplete = true;
            }
            else
            {
                makeAct.makeInfo.completionRate += makeAct.makeInfo.makeSpeed;
                if (makeAct.makeInfo.completionRate >= 0.999d)
                {
                    //物品制造完成
                    makeAct.makeInfo.complete();                    
                    isMakeComplete = true;
                }
            }
        }

        //动画回调
        if (isMakeComplete)
        {
            if (onItemMakingEvent != null)
            {
                onItemMakingEvent(makeAct, 1.0f);
            }
            //制造完成，处理完成一次制造行为
            List<FunctionSet> featureModifier = new List<FunctionSet>();
            Feature feature;
            for (int i = 0; i < makeAct.features.Count; i++)
            {
                feature = makeAct.features[i];
                feature.makeFeature.funcSet_end.operate(1);
                featureModifier.Add(feature.makeFeature.funcReviseSet);
            }
            for (int i = 0; i < makeAct.formulaData.endEffects.Count; i++)
            {
                var endEffectItem = makeAct.formulaData.endEffects[i];
                if (endEffectItem.target.obj as AttributeObject != null)
                {
                    // Effects aimed at an AttributeObject get an extra rate from
                    // Player.GetExtraRate with the features' revise sets; other targets use the
                    // plain operate.
                    endEffectItem.operate(1, Player.GetExtraRate(endEffectItem.target.obj as AttributeObject, featureModifier));
                }
                else
                {
                    endEffectItem.operate(1);
                }
            }
            if (makeAct.formulaData.zealName != string.Empty)
            {
                AttributeZeal az = m_character.getAttribute(makeAct.formulaData.zealName) as AttributeZeal;
                _zealRevise(makeAct.formulaData.zealName, az);
            }
            // Stopping with ActEnd lets _onEnd play the zeal end reaction.
            stopAction(ActionEndType.ActEnd, true);
        }
        else//制造过程
        {
            if (onItemMakingEvent != null)
            {
                // Progress comes from onceMakeCompletionRate when there is no makeInfo, otherwise
                // from makeInfo.completionRate.
                if (makeAct.makeInfo == null)
                {
                    onItemMakingEvent(makeAct, (float)makeAct.onceMakeCompletionRate); //make_info is null
                }
                else
                {
                    onItemMakingEvent(makeAct, (float)makeAct.makeInfo.completionRate);
                }
            }
            //进度变化
            List<FunctionSet> featureModifier = new List<FunctionSet>();
            Feature feature;
            for (int i = 0; i < makeAct.features.Count; i++)
            {
                feature = makeAct.features[i];
                feature.makeFeature.funcSet_cycle.operate(1);
                featureModifier.Add(feature.makeFeature.funcReviseSet);
            }
            for (int i = 0; i < makeAct.formulaData.cycleEffects.Count; i++)
            {
                var cycleEffectItem = makeAct.formulaData.cycleEffects[i];
                if (cycleEffectItem.target.obj as AttributeObject != null)
                {
                    cycleEffectItem.operate(1, Player.GetExtraRate(cycleEffectItem.target.obj as AttributeObject, featureModifier));
                }
                else
                {
                    cycleEffectItem.operate(1);
                }                
            }
            if (makeAct.formulaData.zealName != string.Empty)
            {
                AttributeZeal az = m_character.getAttribute(makeAct.formulaData.zealName) as AttributeZeal;
                _zealRevise(makeAct.formulaData.zealName, az);
                // Zeal reacts only on progress ticks here; the completing tick revises without a
                // reaction.
                _zealReact(makeAct.formulaData.zealKeyword, az);
            }
        }
    }

    /// <summary>
    /// 尝试消耗物品
    /// </summary>
    /// <param name="ig">被消耗的物品实例，不能为null</param>
    /// <param name="cost">消耗物品的数量</param>
    /// <param name="newItem">被替换的新物品</param>
    /// <returns>返回：【0-消耗成功并且不需要替代, 1-物品被消耗完且需要替代物品, 2-消耗失败】</returns>
    private int _tryConsumeItem(ItemGoods ig, double cost, out ItemGoods newItem,bool isNewItem = false)
    {
        newItem = null;
        double subDurability = ig.durability - cost;

        // The new durability is stored before any check, so the item keeps it even when 2 is
        // returned.
        ig.durability = subDurability;

        // Durability left over means the cost is covered: 0 for the first item, or 1 with newItem
        // set when this item is a replacement found below.
        if (subDurability > 0)
        {
            if (isNewItem)
            {
                newItem = ig;
                return 1;
            }
            return 0;
        }
        
        for (int i = 0; i < m_character.goodsPack.itemList.Count; i++)
        {
            var packItem = m_character.goodsPack.itemList[i];
            // A replacement is another item with the same itemId and complete value and durability
            // left, and it pays the shortfall. For example, durability 3 and cost 5 leave -2, so a
            // match with 10 is charged 2, keeps 8 and comes back as newItem with 1.
            if (ig != packItem && packItem.durability > 0 && packItem.itemId == ig.itemId && packItem.complete == ig.complete)
            {
                return _tryConsumeItem(packItem, -subDurability, out newItem,true);
            }
        } 
        // With no replacement left, 2 is returned.
        return 2;
    }

    /// <summary>
    /// 随机一个自制物品等级    1神级 2良级 3普通 4甜妙 5废品
    /// </summary>
    private int _getMakeItemLv(double quality)
    {
        // Levels 1 to 5 go to Func.Random with weights 50, 25, 15, 8 and 2, which sum to 100.
        List<int> weights = new List<int>(){50, 25 , 15, 8, 2};
        return Func.Random<int>(new int[]{ 1,2,3,4,5}, weights.ToArray());
    }

    private void _onZealChanged(int oldGrade, int newGrade)
    {
        // Random.Range with int bounds 0 and 3 yields 0, 1 or 2, so two grade changes in three
        // allow another cycle reaction.
        if (UnityEngine.Random.Range(0,3) < 2)
        {
            m_isSaid = false;
        }
    }

    private void _zealReact(string keyWord, AttributeZeal az, int type = 0)
    {
        if (keyWord == string.Empty)
        {
            return;
        }
        // A cycle reaction speaks at most once until _onClear or _onZealChanged resets m_isSaid;
        // end reactions ignore the flag.
        if (type == 0 && m_isSaid)
        {
            return;
        }
        // The roll is compared with react_actCycleSayChance, and end reactions use ten times that
        // chance; a cycle line is chosen by the current grade and an end line by maxGrade.
        float random = Func.RandomNumberRange(0, 99);
        if (type == 0)//cycle
        {
            if (random <= GameWorldManager.instance.system.react_actCycleSayChance)
            {
                m_isSaid = true;
                m_character.say(ZealTblDataManager.instance.getReactionText(az.grade, _keywordBuf, type), 4);
            }
        }
        else//end
        {
            if (random <= GameWorldManager.instance.system.react_actCycleSayChance * 10f)
            {
                m_character.say(ZealTblDataManager.instance.getReactionText(az.maxGrade, _keywordBuf, type), 4);
            }
        }
    }

    private void _zealRevise(string zealId, AttributeZeal az)
    {
        if (zealId == string.Empty || az == null)
        {
            return;
        }
        // The revision is looked up by zeal id and current grade; a missing entry changes nothing.
        ZealTblDataManager.ReviseData revise = ZealTblDataManager.instance.getReviseData(zealId, az.grade);
        if(revise != null)
        {
            // Amusement and Feeling only change while their matching cost value is zero or more.
            if (m_character.info.AmusementCost.value >= 0)
            {
                m_character.info.Amusement.addValue(revise.Amusement, true);
            }
            if (m_character.info.FeelingCost.value >= 0)
            {
                m_character.info.Feeling.addValue(revise.Feeling, true);
            }
        }
    }
}
