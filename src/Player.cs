/*
 * Models the player character. It binds named attributes from the base character's attributeDict
 * into typed fields and publishes static, name-keyed condition and function tables that
 * data-driven content calls through delegates. It also runs table-driven effect rows
 * (AttributeRevise) and condition rows (CheckCondition) against attributes, skills, buffs, scenes
 * and the current action. Setup runs in order: the constructor makes containers, init() creates
 * the controllers and binds the info fields, _onResetInfo or xml_onLoad supplies subInfo, and
 * onGameStart attaches handlers that turn grade and value changes into EnergyRate adjustments and
 * private events. Game-time hooks fan out to the buff controller, ontime updater, objective
 * controller and zeal attributes, and xml_onSave and xml_onLoad must write and read the same
 * element sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using GameLogic;

/// <summary>
/// Player extends Character and overrides its hooks for actions, scenes, items, time changes and
/// persistence; most state lives in the base class's attributeDict and is reached here through the
/// typed references in info.
/// </summary>
public class Player : Character {

    /// <summary>
    /// The values behave like bit flags: GoodsAndPack (3) is Goods (1) combined with Pack (2).
    /// </summary>
    public enum ActionUIState {
        Nothing = 0,
        Goods = 1,
        Pack = 2,
        GoodsAndPack = 3,
    }

    public enum SpState {
        NoScene = 1,
        NoAct = 2,
    }

    /// <summary>
    /// Typed references into attributeDict, filled by name in init() with `as` casts, so a missing
    /// name or an attribute of another type leaves the field null; every field is null until init()
    /// has run.
    /// </summary>
    public class Attributes {
        public AttributeValue Age;
        public AttributeValue Money;

        /// <summary>
        /// Used as a percentage by CalcReviseValue when an effect row carries the EnergyImpact
        /// flag, and shifted through addDynamicValue by the need-grade handlers whenever a need
        /// changes grade.
        /// </summary>
        public AttributeValue EnergyRate;

        //main
        public AttributeGradeValue IE;
        /// <summary>
        /// _checkMBTI and _GetMBTIRate read only the sign and magnitude of these four values,
        /// comparing each against 0 to decide which side of a mask pair applies.
        /// </summary>
        public AttributeGradeValue SN;
        public AttributeGradeValue FT;
        public AttributeGradeValue PJ;
        /// <summary>
        /// The grade bands of these three are replaced from the age table by _updateMainValueGrade
        /// each year; Constitution's value also sets the pack weight limit in _updateWeightLimit.
        /// </summary>
        public AttributeGradeValue Constitution;
        public AttributeGradeValue Wisdom;
        public AttributeGradeValue Charisma;

        /// <summary>
        /// Aptitude attributes for the three main values; init() binds them by name, and
        /// initAttributes draws their values from Func.RandomAptitude.
        /// </summary>
        public AttributeGradeValue Z_Constitution;
        public AttributeGradeValue Z_Wisdom;
        public AttributeGradeValue Z_Charisma;

        /// <summary>
        /// initAttributes starts Survival at MaxSurvival and Happiness at MaxHappiness.
        /// </summary>
        public AttributeGradeValue Survival;
        public AttributeGradeValue Happiness;
        public AttributeGradeValue Nutrition;
        public AttributeGradeValue NeedNutrition;
        public AttributeGradeValue Exercise;

        public AttributeGradeValue HomeSalary;
        public AttributeGradeValue HomeRelationship;

        //condition
        public AttributeGradeValue Hunger;
        /// <summary>
        /// Hunger here, and each need group below, pairs a value with a Cost and an ExCost
        /// attribute; onGameStart wires the value's grade changes to EnergyRate and to the matching
        /// private event.
        /// </summary>
        public AttributeGradeValue HungerCost;
        public AttributeValue HungerExCost;

        public AttributeGradeValue Sleep;
        public AttributeGradeValue SleepCost;
        public AttributeValue SleepExCost;

        public AttributeGradeValue Clean;
        public AttributeGradeValue CleanCost;
        public AttributeValue CleanExCost;

        public AttributeGradeValue Amusement;
        public AttributeGradeValue AmusementCost;
        public AttributeValue AmusementExCost;
        /// <summary>
        /// The three Lock flags exist only for Amusement, Feeling and Sexuality; initAttributes
        /// sets each to false.
        /// </summary>
        public AttributeBool AmusementLock;

        public AttributeGradeValue Feeling;
        public AttributeGradeValue FeelingCost;
        public AttributeValue FeelingExCost;
        public AttributeBool FeelingLock;

        public AttributeGradeValue Sexuality;
        public AttributeGradeValue SexualityCost;
        public AttributeValue SexualityExCost;
        public AttributeBool SexualityLock;
    }

    /// <summary>
    /// Created in the constructor but only populated by init(), so code that reads info must run
    /// after init().
    /// </summary>
    public Attributes info;
    /// <summary>
    /// Its skills supply levelObj nodes to the index tree and serve as the fallback lookup in
    /// getAttributeByEnum for indexes that are not named attributes.
    /// </summary>
    public SkillManager skillManager;
    /// <summary>
    /// Not created in the constructor; _onResetInfo and xml_onLoad each replace it with a new
    /// CharacterSubData, so homeId, schoolId, sceneList and itemFormulaList are reachable only
    /// after one of them.
    /// </summary>
    public CharacterSubData subInfo;
    /// <summary>
    /// Holds counters rather than booleans: canNotChangeScene and canNotDoAct are lock counts, and
    /// canChangeScene and canDoAct report free only while the count is exactly 0.
    /// </summary>
    public CharacterFlagData flagData;

    /// <summary>
    /// _onUIDirectionUpdate negates this canvas's x scale each time the facing changes.
    /// </summary>
    public Canvas actCanvas;

    /// <summary>
    /// Created once in the constructor and re-pointed by changeHome, changeSchool and
    /// _onSceneChanged through their obj field, so the same three nodes are reused by every
    /// createIndexNode call.
    /// </summary>
    private IndexNode<ILogicObject> m_homeNode;
    private IndexNode<ILogicObject> m_schoolNode;
    private IndexNode<ILogicObject> m_currentSceneNode;

    /// <summary>
    /// Static cache shared by all players, loaded from the table manager on the first
    /// CheckCondition call that needs it and reused afterwards regardless of the TableIndex later
    /// callers pass.
    /// </summary>
    private static Dictionary<int, TBL_ConditionFunction> staticConditionData;

    /// <summary>
    /// Fixed label used as the name of the root node built by createIndexNode.
    /// </summary>
    public override string titleName {
        get {
            return "主角";
        }
    }

    /// <summary>
    /// Built once in the static constructor and shared by every Player; its delegates cast the
    /// target to Player, so they only work when invoked with a Player.
    /// </summary>
    public static Dictionary<string, ConditionData> _condDict;
    /// <summary>
    /// Instances expose the shared static table through the base-class property so generic logic
    /// code can look up conditions by name.
    /// </summary>
    public override Dictionary<string, ConditionData> conditionDict {
        get {
            return _condDict;
        }
    }
    /// <summary>
    /// These strings serve both as dictionary keys and as the first ConditionData argument, so
    /// changing one renames the entry everywhere it is looked up.
    /// </summary>
    public const string NAME_COND_AgeInRange = "年龄范围";
    public const string NAME_COND_IncomeInRange = "家庭收入范围";
    public const string NAME_COND_SchoolLevelInRange = "学校水平范围";
    public const string NAME_COND_InterestClassInRange = "兴趣班数范围";

    public const string NAME_COND_SceneJurisdiction = "场景权限";
    public const string NAME_COND_OnAction = "行为中";
    public const string NAME_COND_NotOnActionClass = "不在某类行为中";
    public const string NAME_COND_ActionID = "当前行为ID";
    public const string NAME_COND_ActionClass = "当前行为类别";
    public const string NAME_COND_ActionLevelRange = "当前行为等级范围";
    public const string NAME_COND_GoodsID = "当前互动物品ID";
    public const string NAME_COND_GoodsClass = "当前互动物品类别";
    public const string NAME_COND_ItemID = "当前使用道具ID";
    public const string NAME_COND_ItemClass = "当前使用道具类别";
    public const string NAME_COND_ItemState = "当前使用道具状态";

    public const string NAME_COND_CurrentScene = "在场景里";
    public const string NAME_COND_NotInScene = "不在场景";

    public const string NAME_COND_MakingItem = "制作道具ID";
    public const string NAME_COND_MakingItemClass = "制作道具类别";
    public const string NAME_COND_HaveItemFormula = "持有制作配方";
    public const string NAME_COND_NotHaveItemFormula = "未持有制作配方";

    /// <summary>
    /// Shared static table of named effect functions, built in the static constructor alongside
    /// _condDict.
    /// </summary>
    public static Dictionary<string, FunctionData> _funcDict;
    public override Dictionary<string, FunctionData> functionDict {
        get {
            return _funcDict;
        }
    }
    /// <summary>
    /// Keys of _funcDict; the same string is also passed as the FunctionData name.
    /// </summary>
    public const string NAME_FUNC_ChangeHome = "家庭变动";
    public const string NAME_FUNC_ChangeSchool = "学校变动";
    public const string NAME_FUNC_ChangeSchoolLevel = "学校教学水平变动";
    public const string NAME_FUNC_AddIncome = "家庭收入增加";
    public const string NAME_FUNC_AddInterestClass = "兴趣班计数增加";

    public const string NAME_FUNC_AddSceneJurisdiction = "添加场景权限";
    public const string NAME_FUNC_RemoveSceneJurisdiction = "移除场景权限";
    public const string NAME_FUNC_AddActionJurisdiction = "添加某类行为权限";
    public const string NAME_FUNC_RemoveActionJurisdiction = "移除某类行为权限";

    public const string NAME_FUNC_MoveToScene = "移动到场景";
    public const string NAME_FUNC_AddSceneLock = "增加场景锁";
    public const string NAME_FUNC_AddActionLock = "增加行为锁";
    public const string NAME_FUNC_MoveToSceneDoAction = "移动到场景执行行为";
    public const string NAME_FUNC_StopAction = "中断行为";
    public const string NAME_FUNC_Died = "死亡";
    public const string NAME_FUNC_AddActionLevel = "临时增加行为等级";
    public const string NAME_FUNC_AddActionClassLevel = "临时增加行为大类等级";
    public const string NAME_FUNC_AddItemFormula = "获得制作配方";

    /// <summary>
    /// Unlike the other keys this one is ASCII; its handler treats the string argument as an effect
    /// table id for AttributeRevise.
    /// </summary>
    public const string NAME_FUNC_AttributeFunction = "AttributeFunction";

    /// <summary>
    /// Used only as starting values in initAttributes.
    /// </summary>
    public const int MaxSurvival = 10000;
    public const int MaxHappiness = 10000;

    //profile
    private List<AttributeZeal> m_zealList;
    //controller
    private PlayerActionController m_actController;
    /// <summary>
    /// The controllers are created in init() rather than the constructor, so createIndexNode,
    /// _onResetInfo and the update hooks all need init() to have run first.
    /// </summary>
    private PlayerBuffController m_buffController;
    private CharacterObjectiveController m_objectiveController;
    private CharacterOntimeUpdater m_ontimeUpdater;
    /// <summary>
    /// Pending action stored by _onImmediatelyMoveAndAct; the next onEnterGoods runs it and clears
    /// it instead of doing the normal entry work.
    /// </summary>
    private Action m_immediatelyAct;

    /// <summary>
    /// Builds a fresh tree on each call: a root named by titleName with group nodes for main,
    /// other, aptitude, coefficient, skill and zeal values, plus the buff, pack and objective
    /// subtrees and the shared home, school and scene nodes. The function handlers call this every
    /// time they record an inverse entry, so it runs often.
    /// </summary>
    public override IndexNode<ILogicObject> createIndexNode() {
        IndexNode<ILogicObject> root = new IndexNode<ILogicObject>(titleName, this);
        IndexNode<ILogicObject> mainValueParent = new IndexNode<ILogicObject>("主属性", null);
        IndexNode<ILogicObject> otherValueParent = new IndexNode<ILogicObject>("副属性", null);
        IndexNode<ILogicObject> skillValueParent = new IndexNode<ILogicObject>("技能", null);
        IndexNode<ILogicObject> zealValueParent = new IndexNode<ILogicObject>("热情", null);
        IndexNode<ILogicObject> aptitudeValueParent = new IndexNode<ILogicObject>("资质", null);
        IndexNode<ILogicObject> coeffValueParent = new IndexNode<ILogicObject>("系数", null);
        IndexNode<ILogicObject> buffNode = m_buffController.createIndexNode();
        IndexNode<ILogicObject> packNode = goodsPack.createIndexNode();
        IndexNode<ILogicObject> objectiveNode = m_objectiveController.createIndexNode();

        foreach (AttributeObject att in attributeDict.Values) {
            if (att is AttributeSwitch) {
                // AttributeSwitch attributes are placed only here, by a title substring; a switch
                // whose title matches none of the three substrings is not placed anywhere, since
                // the next loop skips every switch.
                if (att.titleName.Contains("资质")) {
                    att.createIndexNode().setParent(aptitudeValueParent);
                } else if (att.titleName.Contains("热情")) {
                    att.createIndexNode().setParent(zealValueParent);
                } else if (att.titleName.Contains("技能")) {
                    att.createIndexNode().setParent(skillValueParent);
                }
            }
        }

        //main attributes
        foreach (AttributeObject att in attributeDict.Values) {
            // Branch order decides the group: zeal type first, then the 资质 substring, then 系数 or
            // 消耗, then 家庭, 岗位 or 培训班, else main. For example 饱食度消耗 lands in the coefficient group
            // and 家庭收入 in the other group; a title with both 资质 and 消耗 goes to aptitude.
            if (att is AttributeZeal) {
                att.createIndexNode().setParent(zealValueParent);
            } else if (att is AttributeSwitch) {
                continue;
            } else if (att.titleName.Contains("资质")) {
                att.createIndexNode().setParent(aptitudeValueParent);
            } else if (att.titleName.Contains("系数") || att.titleName.Contains("消耗")) {
                att.createIndexNode().setParent(coeffValueParent);
            } else if (att.titleName.Contains("家庭") || att.titleName.Contains("岗位") || att.titleName.Contains("培训班")) {
                att.createIndexNode().setParent(otherValueParent);
            } else {
                att.createIndexNode().setParent(mainValueParent);
            }
        }
        //skill values
        foreach (Skill sk in skillManager.skillDict.Values) {
            // Skill levels come from skillManager rather than attributeDict, so they are added
            // separately under the skill group.
            sk.levelObj.createIndexNode().setParent(skillValueParent);
        }

        mainValueParent.setParent(root);
        otherValueParent.setParent(root);
        aptitudeValueParent.setParent(root);
        coeffValueParent.setParent(root);
        skillValueParent.setParent(root);
        zealValueParent.setParent(root);
        buffNode.setParent(root);
        packNode.setParent(root);
        objectiveNode.setParent(root);

        // These three node objects are the same instances on every call, so each call passes them
        // to setParent with the newest root.
        m_homeNode.setParent(root);
        m_schoolNode.setParent(root);
        m_currentSceneNode.setParent(root);

        return root;
    }

    /// <summary>
    /// Creates only the containers and index placeholders; controllers, subInfo and the info
    /// bindings are created later by init(), _onResetInfo or xml_onLoad.
    /// </summary>
    public Player() {
        info = new Attributes();
        skillManager = new SkillManager();
        flagData = new CharacterFlagData();
        m_zealList = new List<AttributeZeal>();

        m_packItemBuffNameList = new List<string>();
        m_actLevelBuffDict = new Dictionary<string, int>();
        m_actClassLevelBuffDict = new Dictionary<int, int>();

        m_homeNode = new IndexNode<ILogicObject>("家", null);
        m_schoolNode = new IndexNode<ILogicObject>("学校", null);
        m_currentSceneNode = new IndexNode<ILogicObject>("当前场景", null);
    }
    /// <summary>
    /// Runs once before Player is first used and fills both static tables. Each entry gets its
    /// name, an argument type, the list of input kinds for its arguments, a delegate that does the
    /// work, and a description string whose bracketed numbers refer to argument positions; some
    /// entries pass an extra true.
    /// </summary>
    static Player() {
        _condDict = new Dictionary<string, ConditionData>(){
            {NAME_COND_AgeInRange,
                new ConditionData(
                    NAME_COND_AgeInRange, ValueArgs.Type.IntRange,
                    new List<ArgsInputType>() {
                        ArgsInputType.UIntRange,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // Both range ends are inclusive: with valueList 3 and 6, age 6 passes and
                        // age 7 fails.
                        double age = ((Player)target).info.Age.value;
                        return age >= args.valueList[0] && age <= args.valueList[1];
                    },
                    string.Empty)},
            {NAME_COND_SceneJurisdiction,
                new ConditionData(
                    NAME_COND_SceneJurisdiction, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // True only when the scene id in args.index has been unlocked in
                        // subInfo.sceneList.
                        List<int> jur = ((Player)target).subInfo.sceneList;
                        return jur.Contains(args.index);
                    },
                    "拥有[0]场景权限")},
            {NAME_COND_OnAction,
                new ConditionData(
                    NAME_COND_OnAction, ValueArgs.Type.Null,
                    new List<ArgsInputType>() {
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // Ignores its arguments; true while any action is running.
                        return ((Player)target).actController.currentAct != null;
                    },
                    "任意行为中", true)},
            {NAME_COND_NotOnActionClass,
                new ConditionData(
                    NAME_COND_NotOnActionClass, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.ActionClass,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // True when idle or when the current action's class differs from
                        // args.index, so it fails only while an action of that class runs.
                        Action act = ((Player)target).actController.currentAct;
                        if (act != null) {
                            if (act.data.ClassId == args.index) {
                                return false;
                            }
                        }
                        return true;
                    },
                    string.Empty)},
            {NAME_COND_ActionID,
                new ConditionData(
                    NAME_COND_ActionID, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Action,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // False when idle; otherwise compares the running action's table id with
                        // args.index.
                        Action act = ((Player)target).actController.currentAct;
                        return act != null && act.data.ActionId == args.index;
                    },
                    string.Empty)},
            {NAME_COND_ActionClass,
                new ConditionData(
                    NAME_COND_ActionClass, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.ActionClass,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        Action act = ((Player)target).actController.currentAct;
                        return act != null && act.data.ClassId == args.index;
                    },
                    string.Empty)},
            {NAME_COND_ActionLevelRange,
                new ConditionData(
                    NAME_COND_ActionLevelRange, ValueArgs.Type.IntRange,
                    new List<ArgsInputType>() {
                        ArgsInputType.UIntRange,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        Action act = ((Player)target).actController.currentAct;
                        return act != null && act.data.Level >= args.valueList[0] && act.data.Level <= args.valueList[1];
                    },
                    string.Empty)},
            {NAME_COND_GoodsID,
                new ConditionData(
                    NAME_COND_GoodsID, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Goods,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // Reads the goods the player is inside; false when not inside any.
                        Goods goods = ((Player)target).currentEnterGoods;
                        return goods != null && goods.partId == args.index;
                    },
                    string.Empty)},
            {NAME_COND_GoodsClass,
                new ConditionData(
                    NAME_COND_GoodsClass, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.GoodsClass,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        Goods goods = ((Player)target).currentEnterGoods;
                        return goods != null && goods.classID == args.index;
                    },
                    string.Empty)},
            {NAME_COND_ItemID,
                new ConditionData(
                    NAME_COND_ItemID, ValueArgs.Type.String,
                    new List<ArgsInputType>() {
                        ArgsInputType.Item,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // The item checks delegate to base-class helpers with the id string, class
                        // index, or two state strings.
                        return ((Player)target).currentUsingItemId(args.str);
                    },
                    string.Empty)},
            {NAME_COND_ItemClass,
                new ConditionData(
                    NAME_COND_ItemClass, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.ItemClass,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        return ((Player)target).currentUsingItemClass(args.index);
                    },
                    string.Empty)},
            {NAME_COND_ItemState,
                new ConditionData(
                    NAME_COND_ItemState, ValueArgs.Type.Double,
                    new List<ArgsInputType>() {
                        ArgsInputType.ItemState,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // Needs at least two entries in strList, passed as the two arguments of
                        // currentUsingItemState.
                        return ((Player)target).currentUsingItemState(args.strList[0], args.strList[1]);
                    },
                    string.Empty)},
            {NAME_COND_CurrentScene,
                new ConditionData(
                    NAME_COND_CurrentScene, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // Passes the scene id straight to isInScene, so -1 and -2 stand for the
                        // home and school scenes.
                        return ((Player)target).isInScene(args.index);
                    },
                    "在[0]", true)},
            {NAME_COND_NotInScene,
                new ConditionData(
                    NAME_COND_NotInScene, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        return !((Player)target).isInScene(args.index);
                    },
                    "不在[0]", true)},
            {NAME_COND_MakingItem,
                new ConditionData(
                    NAME_COND_MakingItem, ValueArgs.Type.String,
                    new List<ArgsInputType>() {
                        ArgsInputType.ItemFormula,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        // Compares the running item-make action's formula id; false when idle or
                        // when the action is not an item-make action.
                        return ((Player)target).isMaking(args.str);
                    },
                    "制作[0]中", true)},
            {NAME_COND_MakingItemClass,
                new ConditionData(
                    NAME_COND_MakingItemClass, ValueArgs.Type.String,
                    new List<ArgsInputType>() {
                        ArgsInputType.ItemMakeClass,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        return ((Player)target).isMakingClass(args.str);
                    },
                    "制作[0]类道具中", true)},
            {NAME_COND_HaveItemFormula,
                new ConditionData(
                    NAME_COND_HaveItemFormula, ValueArgs.Type.String,
                    new List<ArgsInputType>() {
                        ArgsInputType.ItemFormula,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        return ((Player)target).haveItemFormula(args.str);
                    },
                    "持有[0]制作配方", true)},
            {NAME_COND_NotHaveItemFormula,
                new ConditionData(
                    NAME_COND_NotHaveItemFormula, ValueArgs.Type.String,
                    new List<ArgsInputType>() {
                        ArgsInputType.ItemFormula,
                    },
                    delegate(ILogicObject target, ValueArgs args) {
                        return !((Player)target).haveItemFormula(args.str);
                    },
                    "未持有[0]制作配方", true)},
        };

        // Each handler receives the target, its arguments, a count and an optional FunctionEntry.
        // When buf is not null, the lock and level handlers record the same function with the
        // negated value, so running the recorded entry later applies the opposite amount.
        _funcDict = new Dictionary<string, FunctionData>(){
            {NAME_FUNC_ChangeHome,
                new FunctionData(
                    NAME_FUNC_ChangeHome, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        // changeHome and changeSchool always report success.
                        return p.changeHome(args.index);
                    },
                    string.Empty)},
            {NAME_FUNC_ChangeSchool,
                new FunctionData(
                    NAME_FUNC_ChangeSchool, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        return p.changeSchool(args.index);
                    },
                    string.Empty)},
            {NAME_FUNC_AddSceneJurisdiction,
                new FunctionData(
                    NAME_FUNC_AddSceneJurisdiction, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        // Returns false when the scene was already unlocked, so repeated unlocks
                        // are harmless.
                        return p.addScene(args.index);
                    },
                    "解锁场景[0]", true)},
            {NAME_FUNC_RemoveSceneJurisdiction,
                new FunctionData(
                    NAME_FUNC_RemoveSceneJurisdiction, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        return p.removeScene(args.index);
                    },
                    "移除[0]场景权限")},
            {NAME_FUNC_AddActionJurisdiction,
                new FunctionData(
                    NAME_FUNC_AddActionJurisdiction, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.ActionClass,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        // Granting the permission calls unlockActClass, which lowers the class's
                        // lock counter; the removal entry below calls lockActClass to raise it.
                        return p.unlockActClass(args.index);
                    },
                    "添加[0]类行为权限")},
            {NAME_FUNC_RemoveActionJurisdiction,
                new FunctionData(
                    NAME_FUNC_RemoveActionJurisdiction, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.ActionClass,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        return p.lockActClass(args.index);
                    },
                    "移除[0]类行为权限")},
            {NAME_FUNC_MoveToScene,
                new FunctionData(
                    NAME_FUNC_MoveToScene, ValueArgs.Type.Index,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        // Moves through the GameMap singleton and does not use the target.
                        return GameMap.instance.move(args.index, false);
                    },
                    string.Empty)},
            {NAME_FUNC_AddSceneLock,
                new FunctionData(
                    NAME_FUNC_AddSceneLock, ValueArgs.Type.Int,
                    new List<ArgsInputType>() {
                        ArgsInputType.Int,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        // Lock counts add up: two effects of +1 give 2, and one recorded inverse
                        // of -1 leaves 1, so scene changes stay blocked until every lock is
                        // undone.
                        p.flagData.canNotChangeScene += (int)args.value;
                        if (buf != null) {
                            ValueArgs newargs = new ValueArgs();
                            newargs.value = -args.value;
                            buf.set(target.createIndexNode(), target.functionDict[NAME_FUNC_AddSceneLock], newargs);
                        }
                        return true;
                    },
                    string.Empty)},
            {NAME_FUNC_AddActionLock,
                new FunctionData(
                    NAME_FUNC_AddActionLock, ValueArgs.Type.Int,
                    new List<ArgsInputType>() {
                        ArgsInputType.Int,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        p.flagData.canNotDoAct += (int)args.value;
                        // When the action lock becomes positive, a booked action is cancelled and
                        // the player idles, but only while not inside goods; an action running
                        // inside goods is left alone here.
                        if (p.flagData.canNotDoAct > 0 && p.currentEnterGoods == null) {
                            p.cancelBook();
                            p.idle();
                        }
                        if (buf != null) {
                            ValueArgs newargs = new ValueArgs();
                            newargs.value = -args.value;
                            buf.set(target.createIndexNode(), target.functionDict[NAME_FUNC_AddActionLock], newargs);
                        }
                        return true;
                    },
                    string.Empty)},
            {NAME_FUNC_MoveToSceneDoAction,
                new FunctionData(
                    NAME_FUNC_MoveToSceneDoAction, ValueArgs.Type.StringIntList,
                    new List<ArgsInputType>() {
                        ArgsInputType.Scene,
                        ArgsInputType.GoodsClass,
                        ArgsInputType.GoodsIndex,
                        ArgsInputType.ActionClass,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        // The target action is stored before the move so it is in place when the
                        // new scene is entered; valueList holds the three values after the scene,
                        // in the order of the input list, and args.index is the scene.
                        p.chageSceneTargetAct = new ImmediatelyActData((int)args.valueList[0], (int)args.valueList[1], (int)args.valueList[2]);
                        return GameMap.instance.move(args.index, false);
                    },
                    "移动到[0]场景执行[3]行为")},
            {NAME_FUNC_StopAction,
                new FunctionData(
                    NAME_FUNC_StopAction, ValueArgs.Type.Null,
                    new List<ArgsInputType>() {
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        // Stops the current action with the Compel end type, the same type used by
                        // the other forced stops in this class.
                        p.actController.stopAction(ActionController.ActionEndType.Compel, true);
                        return true;
                    },
                    string.Empty)},
            {NAME_FUNC_Died,
                new FunctionData(
                    NAME_FUNC_Died, ValueArgs.Type.String,
                    new List<ArgsInputType>() {
                        ArgsInputType.String,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        // Passes the string argument to MainGame to end the game.
                        MainGame.instance.endGameDead(args.str);
                        return true;
                    },
                    string.Empty)},
            {NAME_FUNC_AddActionLevel,
                new FunctionData(
                    NAME_FUNC_AddActionLevel, ValueArgs.Type.BoolInt,
                    new List<ArgsInputType>() {
                        ArgsInputType.Action,
                        ArgsInputType.UInt,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        // Reads the action id from args.str and passes buf on, so addActLevelBuff
                        // records the inverse itself.
                        p.addActLevelBuff(args.str, (int)args.value, buf);
                        return true;
                    },
                    "[0]行为等级补正[1]")},
            {NAME_FUNC_AddActionClassLevel,
                new FunctionData(
                    NAME_FUNC_AddActionClassLevel, ValueArgs.Type.StringInt,
                    new List<ArgsInputType>() {
                        ArgsInputType.ActionClass,
                        ArgsInputType.UInt,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        p.addActClassLevelBuff(args.index, (int)args.value, buf);
                        return true;
                    },
                    "[0]类行为等级补正[1]")},
            {NAME_FUNC_AddItemFormula,
                new FunctionData(
                    NAME_FUNC_AddItemFormula, ValueArgs.Type.String,
                    new List<ArgsInputType>() {
                        ArgsInputType.ItemFormula,
                    },
                    delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
                        Player p = (Player)target;
                        return p.addItemFormula(args.str);
                    },
                    "获得配方[0]")},
			{NAME_FUNC_AttributeFunction,
				new FunctionData(
					NAME_FUNC_AttributeFunction, ValueArgs.Type.String,
					new List<ArgsInputType>() {
						ArgsInputType.String,
					},
					delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) {
						// A string that does not parse as an integer is skipped silently, yet the
						// handler still returns true.
						int idx;
						if (int.TryParse(args.str, out idx)) {
							((Player)(target)).AttributeRevise(idx);
						}
						return true;
					},
					"效果表[0]")},
        };
    }

    /// <summary>
    /// Set by outside code and consumed by doCurrentAction, which clears it on every path that
    /// runs.
    /// </summary>
    public ActionOption currentSelectAct {
        get { return m_currentSelectAct; }
        set { m_currentSelectAct = value; }
    }

    /// <summary>
    /// Shorthand for the Money attribute's value; needs info bound by init().
    /// </summary>
    public double money {
        get { return info.Money.value; }
        set { info.Money.value = value; }
    }

    /// <summary>
    /// Builds a new value on each read from the four personality values cast to float.
    /// </summary>
    public override Character.MBTI_Data mbti {
        get {
            return new Character.MBTI_Data((float)info.IE.value, (float)info.SN.value, (float)info.FT.value, (float)info.PJ.value);
        }
    }

    public override ActionController actController {
        get {
            return m_actController;
        }
    }

    public PlayerBuffController buffController {
        get {
            return m_buffController;
        }
    }

    public CharacterObjectiveController objectiveController {
        get {
            return m_objectiveController;
        }
    }

    public CharacterOntimeUpdater ontimeUpdater {
        get {
            return m_ontimeUpdater;
        }
    }

    public List<AttributeZeal> zealList {
        get {
            return m_zealList;
        }
    }
    #region 场景权限、行为权限
    private ActionUIState m_actionUIState;
    #region Attribute
    /// <summary>
    /// These ids read subInfo, so they are valid only after _onResetInfo or xml_onLoad.
    /// </summary>
    public override int homeId {
        get { return subInfo.homeId; }
    }
    public override int schoolId {
        get { return subInfo.schoolId; }
    }
    public override int companyId {
        get { return subInfo.companyId; }
    }
    #endregion
    /// <summary>
    /// actionId is parsed as an integer, so a non-numeric id throws FormatException. Gateways never
    /// allow LeaveScene, and any other gateway action id encodes a scene as id minus
    /// GameScene.actIdFlag: an id of actIdFlag plus 5 needs scene 5 in sceneList. Goods restrict
    /// Sleep to the player's own place and Meal or WithKid to unmanned places or places with a
    /// user; every other case returns true.
    /// </summary>
    public override bool canAct(ActionOption ao) {
        int actionID = int.Parse(ao.actionId);
        if (ao.managerPart is Gateway) {
            if (actionID == (int)ActionId.LeaveScene) {
                return false;
            } else {
                return subInfo.sceneList.Contains(actionID - GameScene.actIdFlag);
            }
        } else if (ao.ownerPart is Goods) {
            Goods gds = (Goods)(ao.ownerPart);
            // Sleeping is allowed only when the goods' special place is assigned to this
            // character's cId.
            if (actionID == (int)ActionId.Sleep) {
                if (gds.speciaPlace.userId != cId) {
                    return false;
                }
            } else if (actionID == (int)ActionId.Meal || actionID == (int)ActionId.WithKid) {
                // A manned place with no user present blocks meals and the WithKid action.
                if (!gds.speciaPlace.unmanned && gds.speciaPlace.userPlace.user == null) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The player is always placed in the scene the scene manager currently shows.
    /// </summary>
    public override GameScene locatedScene {
        get {
            return GameWorldManager.instance.sceneManager.currentScene;
        }
    }

    /// <summary>
    /// Free only at a count of exactly 0; see the lock handlers in _funcDict for how the count
    /// rises and falls.
    /// </summary>
    public override bool canChangeScene {
        get {
            return flagData.canNotChangeScene == 0;
        }
    }

    public override bool canDoAct {
        get {
            return flagData.canNotDoAct == 0;
        }
    }
    #endregion

    #region 行为
    private List<string> m_packItemBuffNameList;

    /// <summary>
    /// Level offsets per action id and per action class. Entries whose running sum returns to 0 are
    /// removed, and both dictionaries are saved and loaded by the XML methods.
    /// </summary>
    private Dictionary<string, int> m_actLevelBuffDict;
    private Dictionary<int, int> m_actClassLevelBuffDict;

    /// <summary>
    /// Remembers whether the overweight buff is active, so setMoveSpeedRate adds or removes it once
    /// per transition rather than on every tick.
    /// </summary>
    private bool m_weightBuff;

    private ActionOption m_currentSelectAct;
    #endregion

    #region 设置
    /// <summary>
    /// Flips the sign of the x scale on each call, so two calls restore the original; it follows
    /// each direction change rather than setting an absolute facing.
    /// </summary>
    protected override void _onUIDirectionUpdate() {
        Vector3 scale = actCanvas.transform.localScale;
        scale.x *= -1;
        actCanvas.transform.localScale = scale;
    }
    #endregion

    /// <summary>
    /// Runs the selected action option, if any. For goods action parts, the consume check is told
    /// whether the act starts at once (no delay); failing it makes the player leave the goods and
    /// returns false. Otherwise the action is created with the current goods as the user when they
    /// are ICharacterUseable, or with the player itself, and the selection is cleared.
    /// </summary>
    public bool doCurrentAction() {
        if (currentSelectAct != null) {
            if (currentSelectAct.checker is Goods.ActPart) {
                Goods.ActPart actpart = (Goods.ActPart)(currentSelectAct.checker);
                // The argument is true only when actDelayTime is 0 or less.
                if (!actpart.checkConsumeItemOrMoney(currentSelectAct.checker.actDelayTime > 0 ? false : true)) {
                    leaveGoods();
                    currentSelectAct = null;
                    return false;
                }
            }
            // The ?? falls back to the player when not inside goods or when the goods are not
            // ICharacterUseable.
            doAction(currentSelectAct.createAction(currentEnterGoods as ICharacterUseable ?? this));
            currentSelectAct = null;
            return true;
        } else {
            return false;
        }
    }

    #region 对话反应

    /// <summary>
    /// Looks up the reaction row by id and returns false when it is missing. Masks are tried in
    /// order 1 to 4, and only the first mask that matches the personality is used: if its text is
    /// empty or the SayChance roll fails, the later masks are not tried and the method returns
    /// false.
    /// </summary>
    public override bool reaction(int id, float SayChance = 100) {
        Dictionary<int, TBL_Reaction> tbl = TableDataManager<TBL_Reaction>.instance.getTbls(0);
        if (!tbl.ContainsKey(id)) {
            return false;
        }

        TBL_Reaction data = tbl[id];

        // The else-if chain ends the search at the first matching mask, whatever its text or
        // chance roll.
        if (_checkMBTI(data.MBTI1)) {
            if (data.PlayerText1 != string.Empty && Func.ChancePass(SayChance, 100)) {
                say(data.PlayerText1, 5);
                return true;
            }

        } else if (_checkMBTI(data.MBTI2)) {
            if (data.PlayerText2 != string.Empty && Func.ChancePass(SayChance, 100)) {
                say(data.PlayerText2, 5);
                return true;
            }

        } else if (_checkMBTI(data.MBTI3)) {
            if (data.PlayerText3 != string.Empty && Func.ChancePass(SayChance, 100)) {
                say(data.PlayerText3, 5);
                return true;
            }

        } else if (_checkMBTI(data.MBTI4)) {
            if (data.PlayerText4 != string.Empty && Func.ChancePass(SayChance, 100)) {
                say(data.PlayerText4, 5);
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Returns false for an empty mask; otherwise every set bit must agree with the sign of its
    /// value. A value of exactly 0 counts as the Introversion, Perceiving, Thinking or Judging
    /// side, since those checks fail only on values above 0. Setting both bits of one pair can
    /// never pass, since one needs a value above 0 and the other a value of 0 or below.
    /// </summary>
    public bool _checkMBTI(int MBTIMask) {
        if (MBTIMask == 0) { return false; }
        // Example: a mask with the Extroversion and Thinking bits passes for IE 30 and FT -10, and
        // fails once FT is 10.
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Extroversion)) {//外向
            if (info.IE.value <= 0) {
                return false;
            }
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Introversion)) {//内向
            if (info.IE.value > 0) {
                return false;
            }
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Perceiving)) {//感性
            if (info.SN.value > 0) {
                return false;
            }
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Intuitive)) {//直觉
            if (info.SN.value <= 0) {
                return false;
            }
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Thinking)) {//理性
            if (info.FT.value > 0) {
                return false;
            }
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Feeling)) {//情感
            if (info.FT.value <= 0) {
                return false;
            }
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Judging)) {//判断
            if (info.PJ.value > 0) {
                return false;
            }
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Prospecting)) {//感知
            if (info.PJ.value <= 0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Averages how strongly the personality matches the mask, mapped into a band from 0.3 upwards.
    /// Each pair adds only the side whose sign matches strictly, so a value of 0 adds nothing. With
    /// one match at magnitude 100 the result is 0.7*99/99+0.3 = 1.0; at magnitude 1 it is 0.3. With
    /// matches of 50 and 100: (150-2)*0.7/(200-2)+0.3 is about 0.82. Returns 0 when nothing
    /// matched.
    /// </summary>
    public float _GetMBTIRate(int MBTIMask) {
        float totalMBTI = 0;
        float count = 0;
        float totalMark = 0;
        // When a mask sets both bits of a pair, the negative side is tested first, and the
        // positive side only when the value is not negative.
        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Introversion) && info.IE.value < 0) {
            totalMBTI += Mathf.Abs((float)info.IE.value);
            count++;
            totalMark += 100;
        } else if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Extroversion) && info.IE.value > 0) {
            totalMBTI += Mathf.Abs((float)info.IE.value);
            count++;
            totalMark += 100;
        }

        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Perceiving) && info.SN.value < 0) {
            totalMBTI += Mathf.Abs((float)info.SN.value);
            count++;
            totalMark += 100;
        } else if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Intuitive) && info.SN.value > 0) {
            totalMBTI += Mathf.Abs((float)info.SN.value);
            count++;
            totalMark += 100;
        }

        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Thinking) && info.FT.value < 0) {
            totalMBTI += Mathf.Abs((float)info.FT.value);
            count++;
            totalMark += 100;
        } else if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Feeling) && info.FT.value > 0) {
            totalMBTI += Mathf.Abs((float)info.FT.value);
            count++;
            totalMark += 100;
        }

        if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Judging) && info.PJ.value < 0) {
            totalMBTI += Mathf.Abs((float)info.PJ.value);
            count++;
            totalMark += 100;
        } else if (Func.IsSomeValueInMask(MBTIMask, (int)EnumCollection.MBTIConEum.Prospecting) && info.PJ.value > 0) {
            totalMBTI += Mathf.Abs((float)info.PJ.value);
            count++;
            totalMark += 100;
        }

        if (count != 0) {
            // For magnitudes from 1 to 100 the result stays between 0.3 and 1.0.
            return (((totalMBTI - count) * 0.7f) / (totalMark - count)) + 0.3f;
        }
        return 0;
    }


    /// <summary>
    /// Applies up to three effect slots from an effect table row; id 0 or an unknown id does
    /// nothing. Each slot with a non-Null main type rolls on its own: Chance 0 always applies,
    /// otherwise it applies when the roll of Chance out of 100 passes. FuncReviseSet scales the
    /// amounts, and isBuffer with isBufferInverse applies or removes a dynamic (temporary) change
    /// instead.
    /// </summary>
    public void AttributeRevise(int id, int count = 1, IEnumerable<FunctionSet> FuncReviseSet = null, bool isBuffer = false, bool isBufferInverse = false) {
        if (id != 0 && TableDataManager<TBL_AttributeFunction>.instance.getTbls(0).ContainsKey(id)) {
            Dictionary<int, TBL_AttributeFunction> dic = TableDataManager<TBL_AttributeFunction>.instance.getTbls(0);
            if (dic[id].MainType1 != (int)(EnumCollection.AttributeMainTypeEnum.Null)) {
                // A Chance of 0 skips the roll entirely, so an empty chance cell means certain.
                if (dic[id].Chance1 == 0 || Func.ChancePass(dic[id].Chance1, 100)) {
                    ChooseAttributeMainType(dic[id].MainType1, dic[id].SubType1, dic[id].Value1_1, dic[id].Value1_2, dic[id].Value1_3, dic[id].Value1_4, dic[id].Text1_1, dic[id].Flag1, dic[id].Chance1, FuncReviseSet, isBuffer, isBufferInverse);
                }
            }

            if (dic[id].MainType2 != (int)(EnumCollection.AttributeMainTypeEnum.Null)) {
                if (dic[id].Chance2 == 0 || Func.ChancePass(dic[id].Chance2, 100)) {
                    ChooseAttributeMainType(dic[id].MainType2, dic[id].SubType2, dic[id].Value2_1, dic[id].Value2_2, dic[id].Value2_3, dic[id].Value2_4, dic[id].Text2_1, dic[id].Flag2, dic[id].Chance2, FuncReviseSet, isBuffer, isBufferInverse);
                }
            }

            if (dic[id].MainType3 != (int)(EnumCollection.AttributeMainTypeEnum.Null)) {
                if (dic[id].Chance3 == 0 || Func.ChancePass(dic[id].Chance3, 100)) {
                    ChooseAttributeMainType(dic[id].MainType3, dic[id].SubType3, dic[id].Value3_1, dic[id].Value3_2, dic[id].Value3_3, dic[id].Value3_4, dic[id].Text3_1, dic[id].Flag3, dic[id].Chance3, FuncReviseSet, isBuffer, isBufferInverse);
                }
            }
        }
    }

    /// <summary>
    /// Dispatches one slot by its main type, casting the float cells to int where the target takes
    /// integers (2.9 becomes 2). The StopAction flag is checked after the dispatch, even for
    /// unknown types, so it can stop the action alone.
    /// </summary>
    void ChooseAttributeMainType(int MainType, int SubType, float Value1, float Value2, float Value3, float Value4, string Text1, int Flag, int Chance, IEnumerable<FunctionSet> FuncReviseSet, bool isBuffer, bool isBufferInverse) {
        switch (MainType) {
            case (int)(EnumCollection.AttributeMainTypeEnum.PlayerAttribute):
                _RevisePlayerAttribute(SubType, Value1, Value2, Value3, Value4, Text1, Flag, FuncReviseSet, isBuffer, isBufferInverse);
                break;
            case (int)(EnumCollection.AttributeMainTypeEnum.PlayerBuff):
                _RevisePlayerBuff(SubType, (int)Value1, Text1);
                break;
            case (int)(EnumCollection.AttributeMainTypeEnum.PlayerBuffRemove):
                _RemovePlayerBuff(SubType, (int)Value1, (int)Value2, Text1);
                break;
            case (int)(EnumCollection.AttributeMainTypeEnum.Condition):
                _ConditionToAttributeFunciton((int)Value1, (int)Value2, (int)Value3, (int)Value4);
                break;
            case (int)(EnumCollection.AttributeMainTypeEnum.ConditionBreakNowActionToReAction):
                _ConditionBreakNowActionToReAction(SubType, Value1, Value2, (int)Value3, Text1);
                break;
            default:
                break;
        }

        // Forced stop with the Compel end type, after the slot's effect has been applied.
        if (Func.IsSomeValueInMask(Flag, (int)EnumCollection.AttributeReFlagEnum.StopAction)) {
            m_actController.stopAction(ActionController.ActionEndType.Compel, true);
        }
    }

    /// <summary>
    /// Resolves the attribute by enum index and routes by its runtime type; the grade check comes
    /// first so a grade attribute reaches reviseGrade. An unmapped index gives null, and none of
    /// the branches runs. Value3 is the related attribute index, Value4 its reference value, and
    /// Text1 the optional min and max percent pair.
    /// </summary>
    void _RevisePlayerAttribute(int ModifyType, float Value1, float Value2, float Value3, float Value4, string Text1, int Flag, IEnumerable<FunctionSet> FuncReviseSet, bool isBuffer, bool isBufferInverse) {
        AttributeObject att = getAttributeByEnum(ModifyType);

        if (att is AttributeGradeValue) {
            reviseGrade((AttributeGradeValue)att, Value1, Value2, (int)Value3, Value4, Text1, Flag, FuncReviseSet, isBuffer, isBufferInverse);
        } else if (att is AttributeValue) {
            reviseValue((AttributeValue)att, Value1, Value2, (int)Value3, Value4, Text1, Flag, FuncReviseSet, isBuffer, isBufferInverse);
        } else if (att is AttributeLevel) {
            reviseLevel((AttributeLevel)att, (int)Value1, Value2, (int)Value3, Value4, Text1, Flag, FuncReviseSet, isBuffer, isBufferInverse);
        }

    }

    /// <summary>
    /// Applies a scaled and capped change to a plain value attribute. In buffer mode the raw amount
    /// goes to the dynamic part without scaling or capping, and the inverse flag negates it so the
    /// same call can undo it. Otherwise CalcReviseValue scales the amount before the limit is
    /// applied.
    /// </summary>
    public void reviseValue(AttributeValue att, float ValueRevise, float ReviseLimit, int RelatedType, float RelatedValue, string PercentMinMax, int Flag, IEnumerable<FunctionSet> FuncReviseSet, bool isBuffer, bool isBufferInverse) {

        // The buffer path returns early, so ReviseLimit, RelatedType and Flag have no effect on
        // temporary changes.
        if (isBuffer) {
            att.addDynamicValue(isBufferInverse ? -ValueRevise : ValueRevise);
            return;
        }

        double ValueReviseReal = CalcReviseValue(att.value, ValueRevise, RelatedType, RelatedValue, PercentMinMax, Flag, GetExtraRate(att, FuncReviseSet));

        // A ReviseLimit of 0 means no limit. For example, value 80, change -50, limit 50: the new
        // value would be 30, so the change becomes -30 and the value stops at 50. Note that in
        // this case ValueReviseReal is set to ReviseLimit - oldValue, a negative number.
        if (ReviseLimit != 0) {
            double oldValue = att.value;
            double newValue = (oldValue + ValueReviseReal);
            // Direction comes from the table amount ValueRevise, not the scaled result. For an
            // increase, value 40, change +30, limit 50 gives +10; value 60 with the same row gives
            // 0.
            if (ValueRevise < 0) {//minus
                if (newValue <= ReviseLimit && oldValue > ReviseLimit) {
                    ValueReviseReal = (ReviseLimit - oldValue);
                } else if (oldValue < ReviseLimit) {
                    ValueReviseReal = 0;
                }
            } else if (ValueRevise > 0) {//add
                if (newValue >= ReviseLimit && oldValue < ReviseLimit) {
                    ValueReviseReal = (ReviseLimit - oldValue);
                } else if (oldValue > ReviseLimit) {
                    ValueReviseReal = 0;
                }
            }
        }

        att.addValue(ValueReviseReal);
    }

    /// <summary>
    /// Same rules as reviseValue, applied to grade attributes; any grade change raised by addValue
    /// reaches the grade handlers wired in onGameStart.
    /// </summary>
    public void reviseGrade(AttributeGradeValue att, float ValueRevise, float ReviseLimit, int RelatedType, float RelatedValue, string PercentMinMax, int Flag, IEnumerable<FunctionSet> FuncReviseSet, bool isBuffer, bool isBufferInverse) {

        if (isBuffer) {
            att.addDynamicValue(isBufferInverse ? -ValueRevise : ValueRevise);
            return;
        }

        double ValueReviseReal = CalcReviseValue(att.value, ValueRevise, RelatedType, RelatedValue, PercentMinMax, Flag, GetExtraRate(att, FuncReviseSet));

        if (ReviseLimit != 0) {
            double oldValue = att.value;
            double newValue = (oldValue + ValueReviseReal);
            if (ValueRevise < 0) {//minus
                if (newValue <= ReviseLimit && oldValue > ReviseLimit) {
                    ValueReviseReal = (ReviseLimit - oldValue);
                } else if (oldValue < ReviseLimit) {
                    ValueReviseReal = 0;
                }
            } else if (ValueRevise > 0) {//add
                if (newValue >= ReviseLimit && oldValue < ReviseLimit) {
                    ValueReviseReal = (ReviseLimit - oldValue);
                } else if (oldValue > ReviseLimit) {
                    ValueReviseReal = 0;
                }
            }
        }

        att.addValue(ValueReviseReal);
    }


    /// <summary>
    /// Works on experience, with ReviseLimit read as a level. A loss does nothing below the limit
    /// level, and at the limit level it is capped at the current exp so the level cannot drop past
    /// it. A gain does nothing at or above a non-zero limit, and one level below the limit it is
    /// capped at the exp still missing. Example: limit 5, level 4, exp 80 of 100, gain 50 is cut to
    /// 20.
    /// </summary>
    public void reviseLevel(AttributeLevel att, int ValueRevise, float ReviseLimit, int RelatedType, float RelatedValue, string PercentMinMax, int Flag, IEnumerable<FunctionSet> FuncReviseSet, bool isBuffer, bool isBufferInverse) {
        if (isBuffer) {
            att.addDynamicLevel(isBufferInverse ? -ValueRevise : ValueRevise);
            return;
        }

        double ValueReviseReal = CalcReviseValue(att.value, ValueRevise, RelatedType, RelatedValue, PercentMinMax, Flag, GetExtraRate(att, FuncReviseSet));

        // The scaled amount is truncated to int by addExp's cast, so 20.7 becomes 20.
        if (ValueReviseReal < 0) {
            if (att.level < ReviseLimit) {
                return;
            } else if (att.level == ReviseLimit && att.exp < Mathf.Abs((float)ValueReviseReal)) {
                ValueReviseReal = -att.exp;
            }
        } else if (ValueReviseReal > 0) {
            // A ReviseLimit of 0 leaves gains uncapped.
            if (att.level >= ReviseLimit && ReviseLimit != 0) {
                return;
            } else if (ReviseLimit - att.level == 1 && (att.maxExp - att.exp) < ValueReviseReal) {//beware exceed
                ValueReviseReal = (att.maxExp - att.exp);
            }
        }

        att.addExp((int)ValueReviseReal);
    }

    /// <summary>
    /// Text1 lists buff ids separated by ';', with empty pieces dropped, and Value_1 is the count,
    /// with 0 read as 1. AddAllBuff adds each listed buff; AddOneBuff picks one at random, so it
    /// needs at least one id in Text1.
    /// </summary>
    void _RevisePlayerBuff(int ModifyType, int Value_1, string Text1) {
        string[] sepList = Text1.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        List<string> BuffID = new List<string>();
        for (int i = 0; i < sepList.Length; i++) {
            BuffID.Add(sepList[i]);
        }
        int TimeOrcount;
        // 0 in the table is read as one buff application.
        if (Value_1 == 0) {
            TimeOrcount = 1;
        } else {
            TimeOrcount = Value_1;
        }

        if (ModifyType == (int)EnumCollection.AttributeBuff.AddAllBuff) {
            for (int i = 0; i < BuffID.Count; i++) {
                addBuff(BuffID[i], TimeOrcount);
            }
        } else if (ModifyType == (int)EnumCollection.AttributeBuff.AddOneBuff) {
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to
            // Count-1.
            addBuff(BuffID[UnityEngine.Random.Range(0, BuffID.Count)], TimeOrcount);
        }
    }

    /// <summary>
    /// Removes or reveals buffs named in Text1. The class modes remove by buff id (small class) or
    /// by class id parsed as an int (big class), with 0 read as remove-all counts and a level cap
    /// of 999999. SetBuffVisible reveals a random number of hidden listed buffs, and
    /// RemoveVisibleBuff removes a random number of the held listed buffs.
    /// </summary>
    void _RemovePlayerBuff(int ModifyType, int Value_1, int Value_2, string Text1) {
        string[] sepList = Text1.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        List<string> BuffID = new List<string>();
        for (int i = 0; i < sepList.Length; i++) {
            BuffID.Add(sepList[i]);
        }

        if (ModifyType == (int)EnumCollection.AttributeBuff.RemoveAllBuffOfBigClass || ModifyType == (int)EnumCollection.AttributeBuff.RemoveAllBuffOfSmallClass) {
            // 0 in either cell maps to the same values as removeBuff's defaults: every count and
            // any level.
            int TimeOrcount = Value_1;
            int maxLevel = Value_2;
            if (TimeOrcount == 0) {
                TimeOrcount = -1;
            }

            if (maxLevel == 0) {
                maxLevel = 999999;
            }

            if (ModifyType == (int)EnumCollection.AttributeBuff.RemoveAllBuffOfSmallClass) {
                for (int i = 0; i < BuffID.Count; i++) {
                    removeBuff(BuffID[i], maxLevel, TimeOrcount);
                }
            }

            if (ModifyType == (int)EnumCollection.AttributeBuff.RemoveAllBuffOfBigClass) {
                for (int i = 0; i < BuffID.Count; i++) {
                    // Each entry must parse as an integer class id, or int.Parse throws
                    // FormatException.
                    removeBuffsWithClass(int.Parse(BuffID[i]), maxLevel, TimeOrcount);
                }
            }
        } else if (ModifyType == (int)EnumCollection.AttributeBuff.SetBuffVisible) {
            // Adding 1 makes the integer range inclusive: Value_1 1 and Value_2 3 draw 1, 2 or 3.
            int num = UnityEngine.Random.Range(Value_1, Value_2 + 1);
            List<Buff> tmpList = new List<Buff>();
            if (num > 0) {
                // Takes the first hidden listed buffs in controller order, up to num; the later
                // shuffle changes only the order in which they are shown and announced.
                foreach (Buff bf in buffController.buffs) {
                    if (num > 0) {
                        if (BuffID.Contains(bf.buffData.id) && !bf.visible) {
                            tmpList.Add(bf);
                            num--;
                        }
                    } else {
                        break;
                    }
                }
            }
            // Each revealed buff fires _onBuffVisibleEvent after setBuffVisible.
            tmpList = Func.RandomList(tmpList);
            foreach (Buff add in tmpList) {
                buffController.setBuffVisible(add.buffData.id, true);
                if (_onBuffVisibleEvent != null) {
                    _onBuffVisibleEvent(add);
                }
            }
        } else if (ModifyType == (int)EnumCollection.AttributeBuff.RemoveVisibleBuff) {
            // Same inclusive draw as above; the list gets one entry per held buff whose id is
            // listed, without a visibility check.
            int num = UnityEngine.Random.Range(Value_1, Value_2 + 1);
            List<string> tmpList = new List<string>();
            for (int i = 0; i < buffController.buffs.Length; i++) {
                for (int j = 0; j < BuffID.Count; j++) {
                    if (buffController.buffs[i].buffData.id == BuffID[j]) {//如果指定ID中的buff正在持有
                        tmpList.Add(BuffID[j]);
                    }
                }
            }

            // When there are no more matches than num, all of them are removed; otherwise a
            // shuffled subset of exactly num.
            if (tmpList.Count <= num) {
                foreach (string tl in tmpList) {
                    removeBuff(tl, 999999, -1);
                }
            } else {
                tmpList = Func.RandomList(tmpList);
                for (int i = 0; i < num; i++) {
                    removeBuff(tmpList[i], 999999, -1);
                }
            }
        }
    }

    /// <summary>
    /// Two condition and effect pairs. A condition id of 0 skips its pair, even though
    /// CheckCondition(0) would pass, and a passing condition runs AttributeRevise with its
    /// defaults: no revise set and no buffer mode.
    /// </summary>
    void _ConditionToAttributeFunciton(int ConID1, int Effect1, int ConID2, int Effect2) {
        List<int> _conList = new List<int>() { ConID1, ConID2 };
        List<int> _effectList = new List<int>() { Effect1, Effect2 };
        for (int i = 0; i < _conList.Count; i++) {
            // The 0 test comes first, so a blank condition cell never triggers an effect here.
            if (_conList[i] != 0 && CheckCondition(_conList[i])) {
                AttributeRevise(_effectList[i]);
            }
        }
    }

    /// <summary>
    /// Breaks the running action when a value leaves a range. Subcon 0 reads the attribute named by
    /// Text (a grade value's value, or a level's level); Subcon 1 reads the count of the buff named
    /// by Text. On failure the action stops with Compel and reaction ReactionId plays; other Subcon
    /// values and other attribute types do nothing.
    /// </summary>
    void _ConditionBreakNowActionToReAction(int Subcon, float MinValue, float MaxValue, int ReactionId, string Text) {
        if (Subcon == 0) {
            AttributeObject att = getAttribute(Text);
            if (att is AttributeGradeValue) {
                AttributeGradeValue a = ((AttributeGradeValue)att);
                bool OK = Func.CheckConLogic(a.value, MinValue, MaxValue, false);
                if (!OK) {
                    m_actController.stopAction(ActionController.ActionEndType.Compel, true);
                    reaction(ReactionId);
                }
            } else if (att is AttributeLevel) {
                AttributeLevel a = ((AttributeLevel)att);
                bool OK = Func.CheckConLogic(a.level, MinValue, MaxValue, false);
                if (!OK) {
                    m_actController.stopAction(ActionController.ActionEndType.Compel, true);
                    reaction(ReactionId);
                }
            }

        } else if (Subcon == 1 && !Func.CheckConLogic(buffController.getBuffCount(Text), MinValue, MaxValue, true)) {
            m_actController.stopAction(ActionController.ActionEndType.Compel, true);
            reaction(ReactionId);
        }
    }

    /// <summary>
    /// Evaluates a condition row of up to four clauses; ConId 0 always passes and an unknown id
    /// fails. Clauses with main type 0 are skipped; those flagged Or form one OR group and the rest
    /// are ANDed; the Not flag inverts a clause. The result is the AND group combined with the OR
    /// group, where an absent OR group counts as true.
    /// </summary>
    public bool CheckCondition(int ConId, int TableIndex = 0, IEnumerable<ConditionSet> condRevise = null) {
        if (ConId == 0) {
            return true;
        }
        // The cache is filled once; after that TableIndex has no effect.
        if (staticConditionData == null) {
            staticConditionData = TableDataManager<TBL_ConditionFunction>.instance.getTbls(TableIndex);
        }
        if (staticConditionData == null) {
            return false;
        }
        if (staticConditionData.ContainsKey(ConId)) {
            int[] mainCons = new int[4] { staticConditionData[ConId].MainCon1, staticConditionData[ConId].MainCon2, staticConditionData[ConId].MainCon3, staticConditionData[ConId].MainCon4 };
            int[] subCons = new int[4] { staticConditionData[ConId].SubCon1, staticConditionData[ConId].SubCon2, staticConditionData[ConId].SubCon3, staticConditionData[ConId].SubCon4 };
            float[] minValues = new float[4] { staticConditionData[ConId].MinValue1, staticConditionData[ConId].MinValue2, staticConditionData[ConId].MinValue3, staticConditionData[ConId].MinValue4 };
            float[] maxValues = new float[4] { staticConditionData[ConId].MaxValue1, staticConditionData[ConId].MaxValue2, staticConditionData[ConId].MaxValue3, staticConditionData[ConId].MaxValue4 };
            string[] texts = new string[4] { staticConditionData[ConId].Text1, staticConditionData[ConId].Text2, staticConditionData[ConId].Text3, staticConditionData[ConId].Text4 };
            int[] Flags = new int[4] { staticConditionData[ConId].Flag1, staticConditionData[ConId].Flag2, staticConditionData[ConId].Flag3, staticConditionData[ConId].Flag4 };

            bool baseCondition;
            bool OrCondition = false;
            bool isOrCondition = false;
            baseCondition = true;
            // Example: clause 1 And true, clause 2 Or false, clause 3 Or true gives true; drop
            // clause 3 and the result is false, because an existing OR group needs one passing
            // clause.
            for (int i = 0; i < mainCons.Length; i++) {
                if (mainCons[i] == 0) { continue; }
                // Once one Or clause passes, later Or clauses are skipped without being evaluated.
                if (Func.IsSomeValueInMask(Flags[i], (int)EnumCollection.ConditionReFlagEnum.Or)) {
                    isOrCondition = true;
                    if (OrCondition == true) {
                        continue;
                    }
                    OrCondition = Func.IsSomeValueInMask(Flags[i], (int)EnumCollection.ConditionReFlagEnum.Not) ? !_CheckConditionSub(mainCons[i], subCons[i], minValues[i], maxValues[i], texts[i]) : _CheckConditionSub(mainCons[i], subCons[i], minValues[i], maxValues[i], texts[i]);
                } else {//And
                    // A failed And clause returns false before the next And clause is evaluated;
                    // the last And result is folded in at the return.
                    if (baseCondition == false) {
                        return false;
                    }
                    baseCondition = Func.IsSomeValueInMask(Flags[i], (int)EnumCollection.ConditionReFlagEnum.Not) ? !_CheckConditionSub(mainCons[i], subCons[i], minValues[i], maxValues[i], texts[i]) : _CheckConditionSub(mainCons[i], subCons[i], minValues[i], maxValues[i], texts[i]);
                }
            }
            // Without any Or clause the OR side must not veto, so it is forced true.
            if (!isOrCondition) {
                OrCondition = true;
            }

            return baseCondition && OrCondition;
        } else {
            return false;
        }
    }
    /// <summary>
    /// Routes one clause by main type, truncating the min and max to int for every checker except
    /// attributes and sub data. PlayerBuff clauses always fail, while any main type not listed here
    /// passes.
    /// </summary>
    private bool _CheckConditionSub(int MainCon, int SubCon, float MinValue, float MaxValue, string Text1) {
        switch (MainCon) {
            case (int)(EnumCollection.MainTypeEnum.PlayerAttribute):
                return checkAttribute(SubCon, MinValue, MaxValue);

            case (int)(EnumCollection.MainTypeEnum.PlayerBuff):
                // A PlayerBuff clause can never pass, and Not turns it into a clause that always
                // does.
                return false;

            case (int)(EnumCollection.MainTypeEnum.SkillLevel):
                return _CheckSkillLevel(SubCon, (int)MinValue, (int)MaxValue);

            case (int)(EnumCollection.MainTypeEnum.WorldTime):
                return _CheckWorldTime(SubCon, (int)MinValue, (int)MaxValue);

            case (int)(EnumCollection.MainTypeEnum.PlayerSubData):
                return _CheckPlayerSubData(SubCon, MinValue, MaxValue);

            case (int)(EnumCollection.MainTypeEnum.PlayerNowScene):
                return _CheckPlayerNowScene(SubCon, (int)MinValue, (int)MaxValue);

            case (int)(EnumCollection.MainTypeEnum.NowActionInfo):
                return _CheckNowActionInfo(SubCon, (int)MinValue, (int)MaxValue);

            case (int)(EnumCollection.MainTypeEnum.OnBodyItem):
                return _CheckOnBodyItem(SubCon, (int)MinValue, (int)MaxValue, Text1);

            case (int)(EnumCollection.MainTypeEnum.PlayerDataOnAgeStar):
                return _CheckPlayerDataOnAgeStar(SubCon, (int)MinValue, (int)MaxValue);

            // Unknown main types pass, so a row using a type this switch lacks is treated as
            // satisfied.
            default:
                return true;
        }
    }

    /// <summary>
    /// Grade attributes are tested by grade and level attributes by level; any other type, or an
    /// unmapped index, fails.
    /// </summary>
    private bool _CheckSkillLevel(int SubType, int MinLevel, int MaxLevel) {

        AttributeObject att = getAttributeByEnum(SubType);

        if (att is AttributeGradeValue) {
            return Func.CheckConLogic(((AttributeGradeValue)att).grade, MinLevel, MaxLevel, true);
        } else if (att is AttributeLevel) {
            return Func.CheckConLogic(((AttributeLevel)att).level, MinLevel, MaxLevel, true);
        }
        return false;
    }

    /// <summary>
    /// Hours go through Func.CheckTimeLogic; seasons are not a range but two allowed values,
    /// compared 1-based. Example: Min 1, Max 3 and a season index of 2 gives 3 and passes; an index
    /// of 1 gives 2 and fails. Other time types fail.
    /// </summary>
    private bool _CheckWorldTime(int TimeType, int MinValue, int MaxValue) {
        if (TimeType == (int)(EnumCollection.WorldTimeEnum.Hour)) {
            return Func.CheckTimeLogic(GameWorldManager.instance.gameTime.hour, MinValue, MaxValue);
        } else if (TimeType == (int)(EnumCollection.WorldTimeEnum.Season)) {
            // The game time season is 0-based, so 1 is added to match the table's values.
            int season = GameWorldManager.instance.gameTime.season + 1;
            return MinValue == season || MaxValue == season;
        }
        return false;
    }

    /// <summary>
    /// PlayerHead and PlayerAgeStage test faceId and faceAgeType as ranges. HomeState and
    /// SchoolState pass when the id equals either non-zero bound. AddtionMapState needs every
    /// positive bound unlocked. Unknown sub types pass.
    /// </summary>
    private bool _CheckPlayerSubData(int SubType, float MinValue, float MaxValue) {
        if (SubType == (int)EnumCollection.SubTypeEnum.PlayerHead) {
            return Func.CheckConLogic(faceId, MinValue, MaxValue, true);

        } else if (SubType == (int)(EnumCollection.SubTypeEnum.PlayerAgeStage)) {
            return Func.CheckConLogic(faceAgeType, MinValue, MaxValue, true);

        } else if (SubType == (int)(EnumCollection.SubTypeEnum.HomeState)) {
            // Either bound may match: Min 3 and Max 0 accepts only home 3, since a 0 bound never
            // matches.
            return (subInfo.homeId == MinValue && MinValue != 0) || (subInfo.homeId == MaxValue && !(MaxValue == 0));

        } else if (SubType == (int)(EnumCollection.SubTypeEnum.SchoolState)) {
            return (subInfo.schoolId == MinValue && MinValue != 0) || (subInfo.schoolId == MaxValue && !(MaxValue == 0));

        } else if (SubType == (int)(EnumCollection.SubTypeEnum.AddtionMapState)) {
            // Unlike the OR for home and school, both positive bounds must be unlocked here.
            if (MinValue > 0 && !subInfo.sceneList.Contains((int)MinValue)) {
                return false;
            }
            if (MaxValue > 0 && !subInfo.sceneList.Contains((int)MaxValue)) {
                return false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// For any SubType other than SpecificScene, the value is cast to a scene type and passes when
    /// the current scene is the one findScene returns for this player; otherwise the current scene
    /// id is matched against the two non-zero ids.
    /// </summary>
    private bool _CheckPlayerNowScene(int SubType, int SceneId1, int SceneId2) {
        GameSceneManager sm = GameWorldManager.instance.sceneManager;
        // A SubType that matches no scene falls through to the id list below.
        if (SubType != (int)(EnumCollection.SubPlayerNowSceneEnum.SpecificScene) && sm.currentScene == sm.findScene((GameSceneManager.SceneType)SubType, this)) {
            return true;
        }
        int nowScene = sm.currentScene.sceneID;
        List<int> sceneSep = new List<int>() { SceneId1, SceneId2 };
        // Zeros are dropped, so a blank cell never matches a scene id of 0.
        sceneSep = Func.RemoveAllZeroFormIntList(sceneSep);
        for (int i = 0; i < sceneSep.Count; i++) {
            if (sceneSep[i] == nowScene) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fails while idle. ActionLevel tests the running action's level against the raw bounds,
    /// ActionClass matches its class against the non-zero ids, and ActionSceneID or ActionSceneType
    /// match the owning goods' partId or classID, using the goods' manager when it has one. Other
    /// sub types fail.
    /// </summary>
    private bool _CheckNowActionInfo(int SubType, int ListId1, int ListId2) {
        if (actController.currentAct == null) {
            return false;
        }
        List<int> sceneSep = new List<int>() { ListId1, ListId2 };
        sceneSep = Func.RemoveAllZeroFormIntList(sceneSep);

        if (SubType == (int)EnumCollection.SubNowActionInfoEnum.ActionLevel) {
            TBL_Action actdata = actController.currentAct.data;
            // The raw ids are used here, so a 0 bound reaches CheckConLogic unchanged.
            return Func.CheckConLogic(actdata.Level, ListId1, ListId2, true);
        } else if (SubType == (int)EnumCollection.SubNowActionInfoEnum.ActionClass) {
            for (int i = 0; i < sceneSep.Count; i++) {
                TBL_Action actdata = actController.currentAct.data;
                if (actdata.ClassId == sceneSep[i]) {
                    return true;
                }
            }
        } else if (SubType == (int)EnumCollection.SubNowActionInfoEnum.ActionSceneID || SubType == (int)EnumCollection.SubNowActionInfoEnum.ActionSceneType) {
            // The owner is cast with `as`, so these two sub types expect the running action to
            // belong to goods.
            Goods gd = actController.currentAct.ownerPart as Goods;
            Goods gda;
            if (gd.manager == null) {
                gda = gd;
            } else {
                gda = gd.manager;
            }
            if (gda == null) {
                gda = gd;
            }
            if (SubType == (int)EnumCollection.SubNowActionInfoEnum.ActionSceneID) {
                for (int i = 0; i < sceneSep.Count; i++) {
                    if (gda.partId == sceneSep[i]) {
                        return true;
                    }
                }
            } else if (SubType == (int)EnumCollection.SubNowActionInfoEnum.ActionSceneType) {
                for (int i = 0; i < sceneSep.Count; i++) {
                    if (gda.classID == sceneSep[i]) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Text lists item ids or class ids separated by ';'. ItemId and ItemClass pass when any listed
    /// item or class is carried; the durability modes pass when any carried instance has a
    /// durabilityRate inside the bounds. Unknown sub types fail.
    /// </summary>
    private bool _CheckOnBodyItem(int SubType, int MinValue, int MaxValue, string Text) {
        string[] sepList = Text.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        List<string> ItemIdList = new List<string>();
        for (int i = 0; i < sepList.Length; i++) {
            ItemIdList.Add(sepList[i]);
        }

        if (SubType == (int)EnumCollection.ConditionOnBodyItemEnum.ItemId) {
            for (int i = 0; i < ItemIdList.Count; i++) {
                ItemGoods ig = findItem(ItemIdList[i]);
                if (ig != null) {
                    return true;
                }
            }

        } else if (SubType == (int)EnumCollection.ConditionOnBodyItemEnum.ItemClass) {
            for (int i = 0; i < ItemIdList.Count; i++) {
                // Class entries are parsed with int.Parse, so each must be numeric.
                ItemGoods ig = findItemByClass(int.Parse(ItemIdList[i]));
                if (ig != null) {
                    return true;
                }
            }
        } else if (SubType == (int)EnumCollection.ConditionOnBodyItemEnum.ItemDurability) {
            for (int i = 0; i < ItemIdList.Count; i++) {
                List<ItemGoods> igList = findItemList(ItemIdList[i]);
                for (int j = 0; j < igList.Count; j++) {
                    // Checks every carried instance, not just the first found, so one item inside
                    // the range is enough.
                    if (Func.CheckConLogic(igList[j].durabilityRate, MinValue, MaxValue, true)) {
                        return true;
                    }
                }
            }
        } else if (SubType == (int)EnumCollection.ConditionOnBodyItemEnum.ItemDurabilityClass) {
            for (int i = 0; i < ItemIdList.Count; i++) {
                List<ItemGoods> igList = findItemListByClass(int.Parse(ItemIdList[i]));
                for (int j = 0; j < igList.Count; j++) {
                    if (Func.CheckConLogic(igList[j].durabilityRate, MinValue, MaxValue, true)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Tests the star grade of Constitution, Wisdom or Charisma; the grade bands come from the age
    /// table through _updateMainValueGrade. Other sub classes fail.
    /// </summary>
    private bool _CheckPlayerDataOnAgeStar(int Subtype, int MinStar, int MaxStar) {
        if (Subtype == (int)EnumCollection.Subclass.Constitution) {
            return Func.CheckConLogic(info.Constitution.grade, MinStar, MaxStar, false);
        } else if (Subtype == (int)EnumCollection.Subclass.Intellect) {
            return Func.CheckConLogic(info.Wisdom.grade, MinStar, MaxStar, false);
        } else if (Subtype == (int)EnumCollection.Subclass.Beauty) {
            return Func.CheckConLogic(info.Charisma.grade, MinStar, MaxStar, false);
        }
        return false;
    }
    #endregion

    #region event
    //Event=============
    public delegate void onIntoGateDelegate(Gate gt);
    /// <summary>
    /// Fired by OnTriggerEnter2D when the player's collider enters a Gate.
    /// </summary>
    private event onIntoGateDelegate _onIntoGateEvent;
    public void registerGateEvent(onIntoGateDelegate ig) {
        _onIntoGateEvent += ig;
    }
    public void releaseGateEvent(onIntoGateDelegate ig) {
        _onIntoGateEvent -= ig;
    }

    public delegate void onBuffUpdateDelegate();
    /// <summary>
    /// Raised by onBuffUpdate with no arguments.
    /// </summary>
    private event onBuffUpdateDelegate _onBuffUpdate;
    public void registerBuffEvent(onBuffUpdateDelegate del) {
        _onBuffUpdate += del;
    }
    public void releaseBuffEvent(onBuffUpdateDelegate del) {
        _onBuffUpdate -= del;
    }
    #endregion

    /// <summary>
    /// Resets every attribute, replaces subInfo and flagData, resets skills and clears the buff and
    /// objective controllers, then sets home and school to scene 1. subInfo must be replaced before
    /// changeHome and changeSchool, which write into it, and the controllers must exist, so init()
    /// must have run.
    /// </summary>
    protected override void _onResetInfo() {
        foreach (AttributeObject att in attributeDict.Values) {
            att.reset();
        }
        subInfo = new CharacterSubData();
        flagData = new CharacterFlagData();
        skillManager.reset();
        m_buffController.clear();
        m_objectiveController.clear();
        // Also re-points the home and school index nodes to scene 1.
        changeHome(1);
        changeSchool(1);
    }

    #region service
    /// <summary>
    /// A null scene is never permitted; otherwise the scene id must be unlocked in sceneList.
    /// </summary>
    public override bool scenePermission(GameScene gs) {
        if (gs == null) { return false; }
        return subInfo.sceneList.Contains(gs.sceneID);
    }

    /// <summary>
    /// -1 and -2 stand for the home and school scenes: with homeId 4 and the current scene 4,
    /// isInScene(-1) is true.
    /// </summary>
    public bool isInScene(int sceneId) {
        int curSId = GameWorldManager.instance.sceneManager.currentScene.sceneID;
        if (sceneId == -1) {
            return (curSId == subInfo.homeId);
        } else if (sceneId == -2) {
            return (curSId == subInfo.schoolId);
        } else {
            return curSId == sceneId;
        }
    }
    #endregion

    #region event
    //Event=============
    public delegate void onConstitutionChanged(double add);
    /// <summary>
    /// Each event is private and reached only through the register and release methods below, which
    /// forward the handlers' values unchanged.
    /// </summary>
    private event onConstitutionChanged _onConstitutionChangedEvent;
    public delegate void onWisdomChanged(double add);
    private event onWisdomChanged _onWisdomChangedEvent;
    public delegate void onCharismaChanged(double add);
    private event onCharismaChanged _onCharismaChangedEvent;
    public delegate void onHungerChanged(double val, int grade);
    private event onHungerChanged _onHungerChangedEvent;
    public delegate void onSleepChanged(double val, int grade);
    private event onSleepChanged _onSleepChangedEvent;
    public delegate void onCleanChanged(double val, int grade);
    private event onCleanChanged _onCleanChangedEvent;
    public delegate void onAmusementChanged(double val, int grade);
    private event onAmusementChanged _onAmusementChangedEvent;
    public delegate void onFeelingChanged(double val, int grade);
    private event onFeelingChanged _onFeelingChangedEvent;
    public delegate void onSexChanged(double val, int grade);
    private event onSexChanged _onSexChangedEvent;
    public delegate void onSkillLvUp(Skill sk, int oldLv, int newLv);
    private event onSkillLvUp _onSkillLvUpEvent;
    public delegate void onSkillLvDown(Skill sk, int oldLv, int newLv);
    private event onSkillLvDown _onSkillLvDownEvent;
    public delegate void onSkillExpAdded(Skill sk, int add);
    private event onSkillExpAdded _onSkillExpAddedEvent;
    public delegate void onGetItemFormula(ItemFormulaData formula);
    private event onGetItemFormula _onGetItemFormulaEvent;
    public delegate void onBuffVisible(Buff bf);
    private event onBuffVisible _onBuffVisibleEvent;
    public delegate void onNewYearUpdateInfo();
    private event onNewYearUpdateInfo _onNewYearUpdateInfoEvent;
    public delegate void onEnterGoodsDel(Goods goods);
    private event onEnterGoodsDel _onEnterGoodsEvent;
    public delegate void onLeaveGoodsDel(Goods goods);
    private event onLeaveGoodsDel _onLeaveGoodsEvent;

    public delegate void onMoneyChanged(double addMoney);
    private event onMoneyChanged _onMoneyChangedEvent;
    public void registerMoneyChanged(onMoneyChanged del) {
        _onMoneyChangedEvent += del;
    }
    public void releaseMoneyChanged(onMoneyChanged del) {
        _onMoneyChangedEvent -= del;
    }

    /// <summary>
    /// Adds sixteen handlers at once; a null argument leaves that event unchanged, since combining
    /// with null has no effect.
    /// </summary>
    public void registerPlayerInfoChangedEvent(onConstitutionChanged del0, onWisdomChanged del1, onCharismaChanged del2, onHungerChanged del3, onSleepChanged del4, onCleanChanged del5, onAmusementChanged del6, onFeelingChanged del7, onSexChanged del8, onSkillLvUp del9, onSkillExpAdded del10, onGetItemFormula del11, onBuffVisible del12, onNewYearUpdateInfo del13, onEnterGoodsDel del14, onLeaveGoodsDel del15) {
        _onConstitutionChangedEvent += del0;
        _onWisdomChangedEvent += del1;
        _onCharismaChangedEvent += del2;
        _onHungerChangedEvent += del3;
        _onSleepChangedEvent += del4;
        _onCleanChangedEvent += del5;
        _onAmusementChangedEvent += del6;
        _onFeelingChangedEvent += del7;
        _onSexChangedEvent += del8;
        _onSkillLvUpEvent += del9;
        _onSkillExpAddedEvent += del10;
        _onGetItemFormulaEvent += del11;
        _onBuffVisibleEvent += del12;
        _onNewYearUpdateInfoEvent += del13;
        _onEnterGoodsEvent += del14;
        _onLeaveGoodsEvent += del15;
    }
    /// <summary>
    /// Detaches only when given the same delegate instances that were registered.
    /// </summary>
    public void releasePlayerInfoChangedEvent(onConstitutionChanged del0, onWisdomChanged del1, onCharismaChanged del2, onHungerChanged del3, onSleepChanged del4, onCleanChanged del5, onAmusementChanged del6, onFeelingChanged del7, onSexChanged del8, onSkillLvUp del9, onSkillExpAdded del10, onGetItemFormula del11, onBuffVisible del12, onNewYearUpdateInfo del13, onEnterGoodsDel del14, onLeaveGoodsDel del15) {
        _onConstitutionChangedEvent -= del0;
        _onWisdomChangedEvent -= del1;
        _onCharismaChangedEvent -= del2;
        _onHungerChangedEvent -= del3;
        _onSleepChangedEvent -= del4;
        _onCleanChangedEvent -= del5;
        _onAmusementChangedEvent -= del6;
        _onFeelingChangedEvent -= del7;
        _onSexChangedEvent -= del8;
        _onSkillLvUpEvent -= del9;
        _onSkillExpAddedEvent -= del10;
        _onGetItemFormulaEvent -= del11;
        _onBuffVisibleEvent -= del12;
        _onNewYearUpdateInfoEvent -= del13;
        _onEnterGoodsEvent -= del14;
        _onLeaveGoodsEvent -= del15;
    }
    #endregion

    #region main
    /// <summary>
    /// Creates the buff, action and objective controllers and the ontime updater before
    /// base.init(), then registers each attribute with LogicManager and lets it initialise its
    /// logic data, collecting zeal attributes into m_zealList. It binds the info fields by name and
    /// initialises the skill manager last.
    /// </summary>
    public override void init() {
        m_buffController = new PlayerBuffController(this);
        m_actController = new PlayerActionController(this);
        m_objectiveController = new CharacterObjectiveController();
        m_ontimeUpdater = new CharacterOntimeUpdater(this);
        m_ontimeUpdater.init();

        // The controllers above are created before this call.
        base.init();

        LogicManager logicMng = LogicManager.instance;
        // Each attribute is registered before onLogicDataInit is called on it.
        foreach (AttributeObject att in attributeDict.Values) {// 遍历人物属性加载module
            logicMng.registerLogicObject(att);
            att.onLogicDataInit(logicMng);
            if (att is AttributeZeal) {
                m_zealList.Add((AttributeZeal)att);
            }
        }

        // Each lookup uses `as`, so a misnamed or differently typed attribute leaves its field
        // null and fails later where the field is used.
        info.Age = getAttribute("年龄") as AttributeValue;
        info.Money = getAttribute("金钱") as AttributeValue;

        info.EnergyRate = getAttribute("精力系数") as AttributeValue;

        info.Constitution = getAttribute("体质") as AttributeGradeValue;
        info.Wisdom = getAttribute("智慧") as AttributeGradeValue;
        info.Charisma = getAttribute("魅力") as AttributeGradeValue;

        info.Z_Constitution = getAttribute("体质资质") as AttributeGradeValue;
        info.Z_Wisdom = getAttribute("智慧资质") as AttributeGradeValue;
        info.Z_Charisma = getAttribute("魅力资质") as AttributeGradeValue;

        info.IE = getAttribute("内向-外向") as AttributeGradeValue;
        info.SN = getAttribute("现实-理想") as AttributeGradeValue;
        info.FT = getAttribute("感性-理性") as AttributeGradeValue;
        info.PJ = getAttribute("随性-决断") as AttributeGradeValue;

        info.Survival = getAttribute("生命值") as AttributeGradeValue;
        info.Happiness = getAttribute("精神值") as AttributeGradeValue;
        info.Nutrition = getAttribute("营养值") as AttributeGradeValue;
        info.NeedNutrition = getAttribute("需求营养值") as AttributeGradeValue;
        info.Exercise = getAttribute("运动值") as AttributeGradeValue;

        info.HomeSalary = getAttribute("家庭收入") as AttributeGradeValue;
        info.HomeRelationship = getAttribute("家庭关系") as AttributeGradeValue;

        info.Hunger = getAttribute("饱食度") as AttributeGradeValue;
        info.HungerCost = getAttribute("饱食度消耗") as AttributeGradeValue;
        info.HungerExCost = getAttribute("饱食度特殊消耗") as AttributeValue;

        info.Sleep = getAttribute("睡眠值") as AttributeGradeValue;
        info.SleepCost = getAttribute("睡眠值消耗") as AttributeGradeValue;
        info.SleepExCost = getAttribute("睡眠值特殊消耗") as AttributeValue;

        info.Clean = getAttribute("清洁值") as AttributeGradeValue;
        info.CleanCost = getAttribute("清洁值消耗") as AttributeGradeValue;
        info.CleanExCost = getAttribute("清洁值特殊消耗") as AttributeValue;

        info.Amusement = getAttribute("娱乐值") as AttributeGradeValue;
        info.AmusementCost = getAttribute("娱乐值消耗") as AttributeGradeValue;
        info.AmusementExCost = getAttribute("娱乐值特殊消耗") as AttributeValue;
        info.AmusementLock = getAttribute("娱乐值消耗解锁") as AttributeBool;

        info.Feeling = getAttribute("心情值") as AttributeGradeValue;
        info.FeelingCost = getAttribute("心情值消耗") as AttributeGradeValue;
        info.FeelingExCost = getAttribute("心情值特殊消耗") as AttributeValue;
        info.FeelingLock = getAttribute("心情值消耗解锁") as AttributeBool;

        info.Sexuality = getAttribute("嘿嘿值") as AttributeGradeValue;
        info.SexualityCost = getAttribute("嘿嘿值消耗") as AttributeGradeValue;
        info.SexualityExCost = getAttribute("嘿嘿值特殊消耗") as AttributeValue;
        info.SexualityLock = getAttribute("嘿嘿值消耗解锁") as AttributeBool;

        //controller
        skillManager.init(this);
    }

    /// <summary>
    /// Attaches handlers to the info attributes, so init() must have bound them; base.onGameStart
    /// runs first and skills are started last.
    /// </summary>
    public override void onGameStart(bool isNewGame) {
        base.onGameStart(isNewGame);

        #region event
        info.Charisma.onValueChangedEvent += _onCharismaUpdated;
        info.Wisdom.onValueChangedEvent += _onWisdomUpdated;
        info.Constitution.onValueChangedEvent += _onConstitutionUpdated;
        info.Hunger.onGradeChangedEvent += _onHungerGradeUpdated;
        info.Sleep.onGradeChangedEvent += _onSleepGradeUpdated;
        info.Clean.onGradeChangedEvent += _onCleanGradeUpdated;
        info.Amusement.onGradeChangedEvent += _onAmusementGradeUpdated;
        info.Feeling.onGradeChangedEvent += _onFeelingGradeUpdated;
        info.Sexuality.onGradeChangedEvent += _onSexualityGradeUpdated;
        info.Money.onValueChangedEvent += _onMoneyChanged;
        #endregion

        skillManager.onGameStart(isNewGame);
    }

    /// <summary>
    /// Detaches the need-grade and money handlers added in onGameStart, after the base method runs.
    /// </summary>
    public override void onGameEnded() {
        base.onGameEnded();

        #region event
        info.Hunger.onGradeChangedEvent -= _onHungerGradeUpdated;
        info.Sleep.onGradeChangedEvent -= _onSleepGradeUpdated;
        info.Clean.onGradeChangedEvent -= _onCleanGradeUpdated;
        info.Amusement.onGradeChangedEvent -= _onAmusementGradeUpdated;
        info.Feeling.onGradeChangedEvent -= _onFeelingGradeUpdated;
        info.Sexuality.onGradeChangedEvent -= _onSexualityGradeUpdated;
        info.Money.onValueChangedEvent -= _onMoneyChanged;
        #endregion

        skillManager.onGameEnded();
    }

    /// <summary>
    /// These forwarders pass the change amount from the attribute event to the matching private
    /// event when it has subscribers.
    /// </summary>
    void _onConstitutionUpdated(double add) {
        if (_onConstitutionChangedEvent != null) {
            _onConstitutionChangedEvent(add);
        }
    }

    void _onWisdomUpdated(double add) {
        if (_onWisdomChangedEvent != null) {
            _onWisdomChangedEvent(add);
        }
    }

    void _onCharismaUpdated(double add) {
        if (_onCharismaChangedEvent != null) {
            _onCharismaChangedEvent(add);
        }
    }

    /// <summary>
    /// Swaps the old grade's coefficient out of EnergyRate's dynamic part and the new one in.
    /// Example: coefficients -10 for the old grade and 0 for the new add +10. The coefficients come
    /// from the arrays bound with bindCoeff in initAttributes; subscribers then receive the value
    /// and the new grade.
    /// </summary>
    void _onHungerGradeUpdated(double val, int oldGrade, int newGrade) {
        info.EnergyRate.addDynamicValue(-info.Hunger.getCoeff(oldGrade) + info.Hunger.getCoeff(newGrade));
        if (_onHungerChangedEvent != null) {
            _onHungerChangedEvent(val, newGrade);
        }
    }

    void _onSleepGradeUpdated(double val, int oldGrade, int newGrade) {
        info.EnergyRate.addDynamicValue(-info.Sleep.getCoeff(oldGrade) + info.Sleep.getCoeff(newGrade));
        if (_onSleepChangedEvent != null) {
            _onSleepChangedEvent(val, newGrade);
        }
    }

    void _onCleanGradeUpdated(double val, int oldGrade, int newGrade) {
        info.EnergyRate.addDynamicValue(-info.Clean.getCoeff(oldGrade) + info.Clean.getCoeff(newGrade));
        if (_onCleanChangedEvent != null) {
            _onCleanChangedEvent(val, newGrade);
        }
    }

    void _onAmusementGradeUpdated(double val, int oldGrade, int newGrade) {
        info.EnergyRate.addDynamicValue(-info.Amusement.getCoeff(oldGrade) + info.Amusement.getCoeff(newGrade));
        if (_onAmusementChangedEvent != null) {
            _onAmusementChangedEvent(val, newGrade);
        }
    }

    void _onFeelingGradeUpdated(double val, int oldGrade, int newGrade) {
        info.EnergyRate.addDynamicValue(-info.Feeling.getCoeff(oldGrade) + info.Feeling.getCoeff(newGrade));
        if (_onFeelingChangedEvent != null) {
            _onFeelingChangedEvent(val, newGrade);
        }
    }

    void _onSexualityGradeUpdated(double val, int oldGrade, int newGrade) {
        info.EnergyRate.addDynamicValue(-info.Sexuality.getCoeff(oldGrade) + info.Sexuality.getCoeff(newGrade));
        if (_onSexChangedEvent != null) {
            _onSexChangedEvent(val, newGrade);
        }
    }

    /// <summary>
    /// Public so other objects can raise the skill events through the player.
    /// </summary>
    public void _onSkillLevelUpgraded(Skill sk, int oldLv, int newLv) {
        if (_onSkillLvUpEvent != null) {
            _onSkillLvUpEvent(sk, oldLv, newLv);
        }
    }

    public void _onSkillLevelDown(Skill sk, int oldLv, int newLv) {
        if (_onSkillLvDownEvent != null) {
            _onSkillLvDownEvent(sk, oldLv, newLv);
        }
    }

    public void _onSkillExpAdded(Skill sk, int add) {
        if (_onSkillExpAddedEvent != null) {
            _onSkillExpAddedEvent(sk, add);
        }
    }

    /// <summary>
    /// Forwards Money's change amount to the money subscribers.
    /// </summary>
    void _onMoneyChanged(double add) {
        if (_onMoneyChangedEvent != null) {
            _onMoneyChangedEvent(add);
        }
    }
    #endregion

    #region update

    protected override void _onUpdate(float deltaTime) {
    }

    /// <summary>
    /// Runs the buff controller, ontime updater and objective controller in that order, then
    /// recomputes the carrying limit.
    /// </summary>
    protected override void _onGameTimeUpdate(float gameDeltaTime) {

        m_buffController.onGameTimeUpdate(gameDeltaTime);

        m_ontimeUpdater.update(gameDeltaTime);

        m_objectiveController.onGameTimeUpdate(gameDeltaTime);

        // Runs every tick, so changes to Constitution or pack weight take effect on the next
        // game-time update.
        _updateWeightLimit();
    }

    /// <summary>
    /// On any scene change, cancels a booking, stops the action with the System end type, idles,
    /// and points the current-scene index node at the new scene.
    /// </summary>
    protected override void _onSceneChanged(GameScene scene) {
        cancelBook();
        actController.stopAction(ActionController.ActionEndType.System, true);
        idle();

        m_currentSceneNode.obj = scene;
    }
    #endregion

    #region input
    /// <summary>
    /// Uses the ActEnd end type, unlike the System end type used on scene change.
    /// </summary>
    public void cancelAllAct() {
        cancelBook();
        actController.stopAction(ActionController.ActionEndType.ActEnd, true);
    }

    /// <summary>
    /// Converts the mouse screen position to world space; assigning to Vector2 drops z.
    /// </summary>
    public void move() {
        Vector2 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        moveTo(vec);
    }

    /// <summary>
    /// Does nothing unless the current stage is a GameSceneStage and the scene id is found.
    /// </summary>
    public void goToScene(int sceneId) {
        GameSceneStage st = MainGame.instance.currentStage as GameSceneStage;
        if (st == null)
            return;
        GameSceneManager sceneMng = GameWorldManager.instance.sceneManager;
        GameScene scene = sceneMng.findScene(sceneId);
        if (scene != null)
            st.suddenChangeScene(scene);
    }

    public void goToSceneByType(int type) {
        GameSceneStage st = MainGame.instance.currentStage as GameSceneStage;
        if (st == null)
            return;
        GameSceneManager sceneMng = GameWorldManager.instance.sceneManager;
        GameScene scene = sceneMng.findScene((GameSceneManager.SceneType)type, this);
        if (scene != null)
            st.suddenChangeScene(scene);
    }

    /// <summary>
    /// Any mouse press cancels the booking and the current action.
    /// </summary>
    protected override void _onMouseDown(Vector3 pos) {
        cancelAllAct();
    }
    #endregion

    #region state
    #region event
    //碰撞检测
    void OnTriggerEnter2D(Collider2D other) {
        // Only colliders carrying a Gate component are forwarded.
        Gate gt = other.GetComponent<Gate>();
        if (gt != null) {
            if (_onIntoGateEvent != null) {
                _onIntoGateEvent(gt);
            }
        }
    }
    #endregion
    #endregion

    #region feature
    protected override void onMoveStart() {
    }

    protected override void onMoving() {
    }

    protected override void onMoveEnd() {
    }
    #endregion

    #region attribute
    /// <summary>
    /// Ignores both arguments and only notifies the buff subscribers.
    /// </summary>
    public void onBuffUpdate(Buff buff, bool isAdd) {
        if (_onBuffUpdate != null) {
            _onBuffUpdate();
        }
    }
    #endregion

    #region Item Formula
    /// <summary>
    /// Walks the owned formula ids and compares their class names through the formula manager.
    /// </summary>
    public bool haveItemFormulaClass(string className) {
        GameItemFormulaManager mng = GameItemFormulaManager.instance;
        foreach (string fid in subInfo.itemFormulaList) {
            string classN = mng.getItemFormulaClassName(fid);
            if (classN == className) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns false for an unknown formula and for one already owned; the event fires only on a
    /// first, successful add.
    /// </summary>
    public bool addItemFormula(string itemFormulaId) {
        ItemFormulaData data = GameItemFormulaManager.instance.getItemFormulaData(itemFormulaId);
        if (data == null) {
            return false;
        }

        if (!subInfo.itemFormulaList.Contains(itemFormulaId)) {
            subInfo.itemFormulaList.Add(itemFormulaId);
            if (_onGetItemFormulaEvent != null) {
                _onGetItemFormulaEvent(data);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds every known formula without firing _onGetItemFormulaEvent, and always returns true.
    /// </summary>
    public bool addAllItemFormula() {
        foreach (KeyValuePair<string, ItemFormulaData> kvp in GameItemFormulaManager.instance.itemFormulaDict) {
            if (!subInfo.itemFormulaList.Contains(kvp.Key)) {
                subInfo.itemFormulaList.Add(kvp.Key);
            }
        }
        return true;
    }
    #endregion

    #region effect
    /// <summary>
    /// These wrappers forward to the buff controller; 999999 and -1 are the defaults used
    /// throughout this class for any level and every count.
    /// </summary>
    public bool addBuff(string buffId, int count = 1) {
        return m_buffController.create(buffId, count);
    }

    public bool removeBuff(string buffId, int level = 999999, int count = -1) {
        return m_buffController.removeBuff(buffId, level, count);
    }

    public bool removeBuffsWithClass(int classId, int level = 999999, int count = -1) {
        return m_buffController.removeBuffWithClass(classId, level, count);
    }

    /// <summary>
    /// Sums offsets per action id and drops an entry once its sum returns to 0: +2 followed by the
    /// recorded -2 leaves no entry.
    /// </summary>
    public void addActLevelBuff(string actId, int addLv, FunctionEntry buf) {
        if (!m_actLevelBuffDict.ContainsKey(actId)) {
            m_actLevelBuffDict[actId] = addLv;
        } else {
            m_actLevelBuffDict[actId] += addLv;
            if (m_actLevelBuffDict[actId] == 0) {
                m_actLevelBuffDict.Remove(actId);
            }
        }


        // The recorded entry uses AddActionLevel with str and a negated value, matching the fields
        // its handler reads.
        if (buf != null) {
            ValueArgs valus = new ValueArgs();
            valus.str = actId;
            valus.value = -addLv;
            buf.set(this.createIndexNode(), _funcDict[NAME_FUNC_AddActionLevel], valus);
        }
    }

    /// <summary>
    /// Same as addActLevelBuff, keyed by class id and recorded through index.
    /// </summary>
    public void addActClassLevelBuff(int classId, int addLv, FunctionEntry buf) {
        if (!m_actClassLevelBuffDict.ContainsKey(classId)) {
            m_actClassLevelBuffDict[classId] = addLv;
        } else {
            m_actClassLevelBuffDict[classId] += addLv;
            if (m_actClassLevelBuffDict[classId] == 0) {
                m_actClassLevelBuffDict.Remove(classId);
            }
        }

        if (buf != null) {
            ValueArgs valus = new ValueArgs();
            valus.index = classId;
            valus.value = -addLv;
            buf.set(this.createIndexNode(), _funcDict[NAME_FUNC_AddActionClassLevel], valus);
        }
    }

    /// <summary>
    /// Stores the id and re-points the home index node at the scene found for it; always returns
    /// true.
    /// </summary>
    public bool changeHome(int sceneId) {
        subInfo.homeId = sceneId;
        m_homeNode.obj = GameWorldManager.instance.sceneManager.findScene(sceneId);
        return true;
    }

    public bool changeSchool(int sceneId) {
        subInfo.schoolId = sceneId;
        m_schoolNode.obj = GameWorldManager.instance.sceneManager.findScene(sceneId);
        return true;
    }

    /// <summary>
    /// Counts nested locks, starting from 0 on the first lock of a class.
    /// </summary>
    public bool lockActClass(int classId) {
        if (!flagData.actClassLockDict.ContainsKey(classId)) {
            flagData.actClassLockDict[classId] = 0;
        }
        flagData.actClassLockDict[classId]++;

        return true;
    }

    /// <summary>
    /// Returns false when the class has no lock entry; otherwise decrements it and removes the
    /// entry at 0, so two locks need two unlocks.
    /// </summary>
    public bool unlockActClass(int classId) {
        if (!flagData.actClassLockDict.ContainsKey(classId)) {
            return false;
        }
        flagData.actClassLockDict[classId]--;
        if (flagData.actClassLockDict[classId] == 0) {
            flagData.actClassLockDict.Remove(classId);
        }

        return true;
    }


    /// <summary>
    /// Returns false rather than adding a duplicate.
    /// </summary>
    public bool addScene(int scene) {
        if (subInfo.sceneList.Contains(scene))
            return false;
        subInfo.sceneList.Add(scene);
        return true;
    }

    /// <summary>
    /// Unlocks every scene the scene manager holds; addScene skips those already present.
    /// </summary>
    public bool addAllScenes() {
        foreach (GameScene gs in GameWorldManager.instance.sceneManager.scenes.Values) {
            addScene(gs.sceneID);
        }
        return true;
    }

    public bool removeScene(int scene) {
        if (!subInfo.sceneList.Contains(scene))
            return false;
        subInfo.sceneList.Remove(scene);
        return true;
    }

    /// <summary>
    /// Action ids of 8 and above clear speedUpLock before the action controller starts the action.
    /// </summary>
    public bool doAction(Action act) {
        if (act.data.ActionId >= 8) {
            GameWorldManager.instance.system.speedUpLock = false;
        }
        return m_actController.doAction(act, true);
    }

    /// <summary>
    /// Adds the buffs named by the item's features, except while loading a save.
    /// </summary>
    protected override void _onAddItem(ItemGoods ig, bool isLoadData) {
        if (!isLoadData) {
            foreach (Feature feature in ig.features) {
                if (feature.itemFeature.addBuffId != string.Empty) {
                    m_buffController.addItemBuff(feature.itemFeature.addBuffId);
                }
            }
        }
    }

    /// <summary>
    /// Removes the item's feature buffs, then stops the running action with Compel if this item
    /// owns it.
    /// </summary>
    protected override void _onRemoveItem(ItemGoods ig) {

        foreach (Feature feature in ig.features) {
            if (feature.itemFeature.addBuffId != string.Empty) {
                m_buffController.removeItemBuff(feature.itemFeature.addBuffId);
            }
        }

        // Compares the owning object by reference.
        if (actController.currentAct != null && actController.currentAct.ownerPart == ig) {
            actController.stopAction(ActionController.ActionEndType.Compel, true);
        }

    }

    /// <summary>
    /// Removes the buffs of the old features before adding those of the new, so a buff id present
    /// in both lists is added again after its removal.
    /// </summary>
    protected override void _onItemStateChanged(ItemGoods ig, List<Feature> oldFeatures, List<Feature> newFeatures) {
        if (oldFeatures != null) {
            foreach (Feature feature in oldFeatures) {
                if (feature.itemFeature.addBuffId != string.Empty) {
                    m_buffController.removeItemBuff(feature.itemFeature.addBuffId);
                }
            }
        }
        if (newFeatures != null) {
            foreach (Feature feature in newFeatures) {
                if (feature.itemFeature.addBuffId != string.Empty) {
                    m_buffController.addItemBuff(feature.itemFeature.addBuffId);
                }
            }
        }
    }

    #endregion

    #region Goods
    /// <summary>
    /// Only item-make actions can match; any other running action, or none, gives false.
    /// </summary>
    public bool isMaking(string itemFormulaId) {
        if (actController.currentAct != null) {
            GameItemMakeAction makeAct = actController.currentAct.checker as GameItemMakeAction;
            if (makeAct != null && makeAct.formulaData.id == itemFormulaId) {
                return true;
            }
        }
        return false;
    }

    public bool isMakingClass(string itemMakeClass) {
        if (actController.currentAct != null) {
            GameItemMakeAction makeAct = actController.currentAct.checker as GameItemMakeAction;
            if (makeAct != null && makeAct.formulaData.className == itemMakeClass) {
                return true;
            }
        }
        return false;
    }

    public bool haveItemFormula(string itemFormulaId) {
        return subInfo.itemFormulaList.Contains(itemFormulaId);
    }

    /// <summary>
    /// Checks each make class on the goods that the formula manager knows. When the goods list
    /// formula ids for a class, one of those must be owned; otherwise any owned formula of that
    /// class is enough. Classes the manager does not know are skipped.
    /// </summary>
    public bool haveMakeAct(Goods gd) { // 是否能制作该系列私制品
        if (gd.itemMakeClassList.Count == 0) {
            return false;
        }

        GameItemFormulaManager mng = GameItemFormulaManager.instance;
        Dictionary<string, List<ItemFormulaData>> dic = mng.itemFormulaClassDict;

        foreach (Goods.ItemMakeFormulaMask fm in gd.itemMakeClassList) {
            if (dic.ContainsKey(fm.makeClassName)) {
                // A non-empty id list narrows the check to those formulas only.
                if (fm.itemFormulaIdList.Count > 0) {
                    foreach (string fid in fm.itemFormulaIdList) {
                        ItemFormulaData data = mng.getItemFormulaData(fid);
                        if (data != null && subInfo.itemFormulaList.Contains(data.id)) {
                            return true;
                        }
                    }
                } else {
                    foreach (ItemFormulaData b in dic[fm.makeClassName]) {
                        if (subInfo.itemFormulaList.Contains(b.id)) {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    protected override void _onClearPack() {
    }
    #endregion

    #region main
    /// <summary>
    /// A pending immediate action takes over entry: it runs and returns before speedUpLock is set
    /// and before the enter event fires.
    /// </summary>
    public override void onEnterGoods(Goods goods) {
        if (m_immediatelyAct != null) {
            m_actController.doAction(m_immediatelyAct, true);
            m_immediatelyAct = null;
            return;
        }

        //change speed
        GameWorldManager.instance.system.speedUpLock = true;
        if (_onEnterGoodsEvent != null) {
            // Subscribers receive the managing goods when there is one, otherwise the goods
            // itself.
            _onEnterGoodsEvent(goods.manager == null ? goods : goods.manager);
        }
    }
    /// <summary>
    /// Clears speedUpLock and reports the goods as passed in, without switching to its manager.
    /// </summary>
    public override void onLeaveGoods(Goods goods) {
        //restore speed
        GameWorldManager.instance.system.speedUpLock = false;
        if (_onLeaveGoodsEvent != null) {
            _onLeaveGoodsEvent(goods);
        }
    }
    /// <summary>
    /// Cancels the booking and shows a short line for 1.
    /// </summary>
    public override void onGoodsEngaged(Goods goods) {
        cancelBook();
        say("没位置了...", 1);
    }

    /// <summary>
    /// While acting, stops the action if the goods no longer offers its id as a string. While idle,
    /// rechecks the goods' use condition and, when it fails, says a random line from
    /// useConditionWord if there is one and leaves.
    /// </summary>
    public override void onUsedGoodsActUpdate(Goods goods) {
        if (actController.currentAct != null) {
            TBL_Action curAct = actController.currentAct.data;
            if (!goods.haveAction(curAct.ActionId.ToString())) {
                actController.stopAction(ActionController.ActionEndType.Compel, true);
            }
        } else {
            // A useCondition of 0 always passes in CheckCondition.
            if (!CheckCondition(goods.useCondition)) {
                if (goods.useConditionWord != string.Empty) {
                    sayRandomWord(goods.useConditionWord, 6);
                }
                leaveGoods();
            }
        }
    }

    protected override void _onPackItemActChanged(ItemGoods ig) {
    }

    #region move and do action
    /// <summary>
    /// Only stores the action; onEnterGoods runs it.
    /// </summary>
    protected override void _onImmediatelyMoveAndAct(Action act) {
        m_immediatelyAct = act;
    }
    #endregion
    #endregion

    #region update
    /// <summary>
    /// Ages the player first, because _updateMainValueGrade reads the new age to pick the grade
    /// bands; skills, buffs and the ontime updater follow, then subscribers are notified.
    /// </summary>
    protected override void _onYearChanged(int addYear) {
        info.Age.addValue(addYear);

        _updateMainValueGrade();

        //skill
        skillManager.onTimeNodeChanged(addYear);

        m_buffController.onYearUpdate(addYear);
        m_ontimeUpdater.onYearUpdate(addYear);

        if (_onNewYearUpdateInfoEvent != null) {
            _onNewYearUpdateInfoEvent();
        }
    }

    /// <summary>
    /// Every season change triggers an XML save through MainGame, then unloads unused Unity assets.
    /// </summary>
    protected override void _onSeasonChanged(int addSeason) {

        m_ontimeUpdater.onSeasonUpdate(addSeason);

        //xml
        MainGame.instance.xml_saveGameData();
        // Unity's UnloadUnusedAssets runs asynchronously.
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// Forwards the day count to the buff controller and the ontime updater.
    /// </summary>
    protected override void _onDayChanged(int addDay) {
        m_buffController.onDayUpdate(addDay);
        m_ontimeUpdater.onDayUpdate(addDay);
    }

    protected override void _onHourChanged(int addHour) {
        m_ontimeUpdater.onHourUpdate(addHour);
    }

    /// <summary>
    /// Every minute also moves zeal: active zeal goes down, inactive zeal goes up until it reaches
    /// maxValue.
    /// </summary>
    protected override void _onMinuteChanged(int addMinute) {
        m_buffController.onMinuteUpdate(addMinute);
        m_ontimeUpdater.onMinuteUpdate(addMinute);
        m_objectiveController.onMinuteUpdate(addMinute);
        
        // Zeal at or above maxValue stays put while inactive.
        foreach (AttributeZeal zeal in m_zealList) {
            if (zeal.active) {
                zeal.down();
            } else {
                if (zeal.value < zeal.maxValue)
                    zeal.up();
            }
        }
    }
    #endregion

    /// <summary>
    /// Maps effect and condition table indexes to attribute names. Indexes outside the list fall
    /// back to a skill with that id; if none exists, a warning is logged and null is returned to
    /// the caller.
    /// </summary>
    public AttributeObject getAttributeByEnum(int idx) {
        switch (idx) {
            case (int)EnumCollection.AttributeIndex.NameID: return getAttribute("姓名");

            case (int)EnumCollection.AttributeIndex.SexualityID: return getAttribute("性别");
            case (int)EnumCollection.AttributeIndex.AgeID: return getAttribute("年龄");
            case (int)EnumCollection.AttributeIndex.MoneyID: return getAttribute("金钱");

            case (int)EnumCollection.AttributeIndex.EnergyRateID: return getAttribute("精力系数");

            case (int)EnumCollection.AttributeIndex.MBTI_1ID: return getAttribute("EI");
            case (int)EnumCollection.AttributeIndex.MBTI_2ID: return getAttribute("SN");
            case (int)EnumCollection.AttributeIndex.MBTI_3ID: return getAttribute("FT");
            case (int)EnumCollection.AttributeIndex.MBTI_4ID: return getAttribute("PJ");

            case (int)EnumCollection.AttributeIndex.ConstitutionID: return getAttribute("体质");
            case (int)EnumCollection.AttributeIndex.WisdomID: return getAttribute("智慧");
            case (int)EnumCollection.AttributeIndex.CharismaID: return getAttribute("魅力");

            case (int)EnumCollection.AttributeIndex.Zealous_MaleID: return getAttribute("男性性取向");
            case (int)EnumCollection.AttributeIndex.Zealous_FemaleID: return getAttribute("女性性取向");

            case (int)EnumCollection.AttributeIndex.NutritionID: return getAttribute("营养值");
            case (int)EnumCollection.AttributeIndex.ExerciseID: return getAttribute("运动值");

            case (int)EnumCollection.AttributeIndex.InterestClassID: return getAttribute("培训班计数");
            case (int)EnumCollection.AttributeIndex.NeedNutritionID: return getAttribute("需求营养值");

            case (int)EnumCollection.AttributeIndex.SurvivalID: return getAttribute("生命值");
            case (int)EnumCollection.AttributeIndex.HungerID: return getAttribute("饱食度");
            case (int)EnumCollection.AttributeIndex.HungerCostID: return getAttribute("饱食度消耗");
            case (int)EnumCollection.AttributeIndex.HungerCoefficientID: return getAttribute("饱食效率系数");
            case (int)EnumCollection.AttributeIndex.SleepID: return getAttribute("睡眠值");
            case (int)EnumCollection.AttributeIndex.SleepCostID: return getAttribute("睡眠值消耗");
            case (int)EnumCollection.AttributeIndex.SleepCoefficientID: return getAttribute("睡眠效率系数");
            case (int)EnumCollection.AttributeIndex.CleanID: return getAttribute("清洁值");
            case (int)EnumCollection.AttributeIndex.CleanCostID: return getAttribute("清洁值消耗");
            case (int)EnumCollection.AttributeIndex.CleanCoefficientID: return getAttribute("清洁效率系数");

            case (int)EnumCollection.AttributeIndex.HappinessID: return getAttribute("精神值");
            case (int)EnumCollection.AttributeIndex.AmusementID: return getAttribute("娱乐值");
            case (int)EnumCollection.AttributeIndex.AmusementCostID: return getAttribute("娱乐值消耗");
            case (int)EnumCollection.AttributeIndex.AmusementCoefficientID: return getAttribute("娱乐效率系数");
            case (int)EnumCollection.AttributeIndex.FeelingID: return getAttribute("心情值");
            case (int)EnumCollection.AttributeIndex.FeelingCostID: return getAttribute("心情值消耗");
            case (int)EnumCollection.AttributeIndex.FeelingCoefficientID: return getAttribute("心情效率系数");
            case (int)EnumCollection.AttributeIndex.SexualityID_: return getAttribute("嘿嘿值");
            case (int)EnumCollection.AttributeIndex.SexualityCostID: return getAttribute("嘿嘿值消耗");
            case (int)EnumCollection.AttributeIndex.SexualityCoefficientID: return getAttribute("嘿嘿效率系数");
            case (int)EnumCollection.AttributeIndex.HungerExCost: return getAttribute("饱食度特殊消耗");
            case (int)EnumCollection.AttributeIndex.SleepExCost: return getAttribute("睡眠值特殊消耗");
            case (int)EnumCollection.AttributeIndex.CleanExCost: return getAttribute("清洁值特殊消耗");
            case (int)EnumCollection.AttributeIndex.AmusementExCost: return getAttribute("娱乐值特殊消耗");
            case (int)EnumCollection.AttributeIndex.FeelingExCost: return getAttribute("心情值特殊消耗");
            case (int)EnumCollection.AttributeIndex.SexualityExCost: return getAttribute("嘿嘿值特殊消耗");

            case (int)EnumCollection.AttributeIndex.HomeSalaryID: return getAttribute("家庭收入");
            case (int)EnumCollection.AttributeIndex.HomeRelationshipID: return getAttribute("家庭关系");
            case (int)EnumCollection.AttributeIndex.CompanyID: return getAttribute("岗位等级");
            // This index and InterestClassID resolve to the same attribute.
            case (int)EnumCollection.AttributeIndex.InterestClassRankID: return getAttribute("培训班计数");

            case (int)EnumCollection.AttributeIndex.ConstitutionAptitudeID: return getAttribute("体质资质");
            case (int)EnumCollection.AttributeIndex.WisdomAptitudeID: return getAttribute("智慧资质");
            case (int)EnumCollection.AttributeIndex.CharismaAptitudeID: return getAttribute("魅力资质");

            case (int)EnumCollection.AttributeIndex.TextAptitudeID: return getAttribute("文字资质");
            case (int)EnumCollection.AttributeIndex.LanguageAptitudeID: return getAttribute("外语资质");
            case (int)EnumCollection.AttributeIndex.CookAptitudeID: return getAttribute("烹饪资质");
            case (int)EnumCollection.AttributeIndex.MusicAptitudeID: return getAttribute("音乐资质");
            case (int)EnumCollection.AttributeIndex.FightAptitudeID: return getAttribute("格斗资质");
            case (int)EnumCollection.AttributeIndex.ArtAptitudeID: return getAttribute("艺术资质");
            case (int)EnumCollection.AttributeIndex.MathAptitudeID: return getAttribute("数学资质");
            case (int)EnumCollection.AttributeIndex.ProgrammingAptitudeID: return getAttribute("编程资质");
            case (int)EnumCollection.AttributeIndex.CraftsAptitudeID: return getAttribute("手工资质");
            case (int)EnumCollection.AttributeIndex.GameAptitudeID: return getAttribute("游戏资质");

            // Skill ids share the index space with the named attributes, so a skill id must not
            // equal any case above.
            default:
                Skill sk = skillManager.getSkill(idx);
                if (sk != null)
                    return sk.levelObj;

                Debug.LogWarning("未找到该枚举对应的属性:" + idx);
                return null;
        }
    }

    #region 效果表
    /// <summary>
    /// Starts at 100 percent and adds args.value of every entry whose target is this attribute or
    /// an AttributeSwitch containing it, then converts to a factor. Entries of +20 and -5 give 115,
    /// a factor of 1.15; a null set gives 1.
    /// </summary>
    public static double GetExtraRate(AttributeObject Att, IEnumerable<FunctionSet> FuncReviseSet) {
        if (FuncReviseSet == null) {
            return 1;
        }
        double PacentReviseValue = 100;
        foreach (FunctionSet fs in FuncReviseSet) {
            foreach (FunctionEntry fe in fs.funcList) {
                // An attribute covered both directly and through a switch is counted once for each
                // matching entry.
                if (fe.target.obj == Att || (fe.target.obj is AttributeSwitch && ((AttributeSwitch)(fe.target.obj)).attributeObjs.Contains(Att))) {
                    PacentReviseValue += fe.args.value;
                }
            }
        }
        return PacentReviseValue / 100;
    }

    /// <summary>
    /// Returns ValueRevise * DivisionRate * FixPercent/100 * Rate. Example: change 10, related
    /// value 50 against a reference of 100 gives 0.5; EnergyRate 80 gives 0.8; Rate 1.15 gives
    /// 10*0.5*0.8*1.15 = 4.6.
    /// </summary>
    double CalcReviseValue(double PlayerValue, float ValueRevise, int RelatedType, float RelatedValue, string PercentMinMax, int Flag, double Rate) {

        double FixPercent;
        // Without the EnergyImpact flag the energy factor is a neutral 100 percent.
        if (Func.IsSomeValueInMask(Flag, (int)EnumCollection.AttributeReFlagEnum.EnergyImpact)) {
            FixPercent = info.EnergyRate.value;
        } else {
            FixPercent = 100;
        }

        double DivisionRate;
        if (RelatedType == (int)EnumCollection.AttributeIndex.NoneID) {
            DivisionRate = 1;
        } else {
            double RelatedVal = getAttributeByEnum(RelatedType).value;
            // An empty PercentMinMax uses the plain ratio of the related attribute to
            // RelatedValue; otherwise the string is split into a min and max and Func computes the
            // rate between the two borders.
            if (PercentMinMax == string.Empty) {
                DivisionRate = RelatedVal / RelatedValue;
            } else {
                double PercentMin;
                double PercentMax;
                Func.SplitNumToMinAndMax(PercentMinMax, out PercentMin, out PercentMax);
                DivisionRate = Func.GetRateBetweenTwoBorder(RelatedVal, RelatedValue, PercentMin, PercentMax);
            }
        }

        // The scaled change is returned, not the new value; callers apply limits and add it.
        return (ValueRevise * DivisionRate * (FixPercent / 100) * Rate);
    }

    /// <summary>
    /// Zeal attributes are tested by grade, all others by value, and a bound of 0 is open: with min
    /// 0 and max 50, a value of 70 fails and -3 passes.
    /// </summary>
    public bool checkAttribute(int idx, double min, double max) {
        AttributeObject att = getAttributeByEnum(idx);

        // Needs an index that getAttributeByEnum can resolve.
        double val = att is AttributeZeal ? ((AttributeZeal)att).grade : att.value;

        if (min != 0 && val < min) {
            return false;
        }

        if (max != 0 && val > max) {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// Picks the age table row by the integer part of the age, so the table needs a row for every
    /// reachable age, since the dictionary indexer throws KeyNotFoundException otherwise. Each main
    /// value gets six thresholds starting at 0.
    /// </summary>
    void _updateMainValueGrade() {
        TBL_HumanAgeRate ageRate = TableDataManager<TBL_HumanAgeRate>.instance.getTbls(0)[(int)info.Age.value];
        info.Constitution.setRange(new double[] { 0, ageRate.ConstitutionStar1, ageRate.ConstitutionStar2, ageRate.ConstitutionStar3, ageRate.ConstitutionStar4, ageRate.ConstitutionStar5 });
        info.Wisdom.setRange(new double[] { 0, ageRate.WisdomStar1, ageRate.WisdomStar2, ageRate.WisdomStar3, ageRate.WisdomStar4, ageRate.WisdomStar5 });
        info.Charisma.setRange(new double[] { 0, ageRate.CharismaStar1, ageRate.CharismaStar2, ageRate.CharismaStar3, ageRate.CharismaStar4, ageRate.CharismaStar5 });
    }

    /// <summary>
    /// rate is the pack's weight ratio. Below 1 moves at full speed and removes the overweight buff
    /// once; from 1 up to 1.1 gives 0.5, up to 1.2 gives 0.2, and higher gives 0.1. Example: 1.15
    /// gives 0.2. The same speed goes to the character's movement and to the map.
    /// </summary>
    public void setMoveSpeedRate(float rate) {
        float SpeedRate = 1.0f;
        if (rate < 1.0f) {
            SpeedRate = 1.0f;

            if (m_weightBuff) {
                m_weightBuff = false;
                removeBuff("mvp132", 999999, -1);
            }
        } else {
            // Reached only for ratios of 1 and above, so these bands are checked in rising order.
            if (rate < 1.1f) {
                SpeedRate = 0.5f;
            } else if (rate < 1.2f) {
                SpeedRate = 0.2f;
            } else {
                SpeedRate = 0.1f;
            }

            if (!m_weightBuff) {
                m_weightBuff = true;
                addBuff("mvp132", 1);
            }
        }

        m_movement.speedRate = SpeedRate;
        GameMap.instance.moveSpeedRate = SpeedRate;
    }

    /// <summary>
    /// The limit is 100 times the square root of Constitution, floored at 1000: Constitution 400
    /// gives 2000, and anything below 100 gives 1000.
    /// </summary>
    void _updateWeightLimit() {
        double limit = Math.Sqrt(info.Constitution.value) * 100;

        if (limit < 1000) {
            limit = 1000;
        }
        goodsPack.weightLimit = limit;
        setMoveSpeedRate((float)goodsPack.weightRate);
    }

    #region 测试
    /// <summary>
    /// Rolls a new character at age 3: random gender and face, main values, aptitudes, starting
    /// needs, personality values, orientation flags and zeal caps. It also binds each need's
    /// coefficient array, which the grade handlers read through getCoeff.
    /// </summary>
    public void initAttributes() {
        AttributeBool genderAtt = getAttribute("性别") as AttributeBool;
        AttributeValue ageAtt = getAttribute("年龄") as AttributeValue;
        AttributeValue curParameterAtt = getAttribute("精力系数") as AttributeValue;
        AttributeGradeValue consAtt = getAttribute("体质") as AttributeGradeValue;
        AttributeGradeValue wisAtt = getAttribute("智慧") as AttributeGradeValue;
        AttributeGradeValue chaAtt = getAttribute("魅力") as AttributeGradeValue;
        AttributeBool zealousMaleAtt = getAttribute("男性性取向") as AttributeBool;
        AttributeBool zealousFemaleAtt = getAttribute("女性性取向") as AttributeBool;
        AttributeGradeValue nutritionAtt = getAttribute("营养值") as AttributeGradeValue;
        AttributeGradeValue needNutritionAtt = getAttribute("需求营养值") as AttributeGradeValue;
        AttributeGradeValue constitutionAptitude = getAttribute("体质资质") as AttributeGradeValue;
        AttributeGradeValue wisdomAptitude = getAttribute("智慧资质") as AttributeGradeValue;
        AttributeGradeValue charismaAptitude = getAttribute("魅力资质") as AttributeGradeValue;
        AttributeGradeValue wordAptitude = getAttribute("文字资质") as AttributeGradeValue;
        AttributeGradeValue languageAptitude = getAttribute("外语资质") as AttributeGradeValue;
        AttributeGradeValue cookAptitude = getAttribute("烹饪资质") as AttributeGradeValue;
        AttributeGradeValue musicAptitude = getAttribute("音乐资质") as AttributeGradeValue;
        AttributeGradeValue FightAptitude = getAttribute("格斗资质") as AttributeGradeValue;
        AttributeGradeValue ArtAptitude = getAttribute("艺术资质") as AttributeGradeValue;
        AttributeGradeValue MathAptitude = getAttribute("数学资质") as AttributeGradeValue;
        AttributeGradeValue ProgrammingAptitude = getAttribute("编程资质") as AttributeGradeValue;
        AttributeGradeValue CraftsAptitude = getAttribute("手工资质") as AttributeGradeValue;
        AttributeGradeValue GameAptitude = getAttribute("游戏资质") as AttributeGradeValue;
        AttributeGradeValue survivalAtt = getAttribute("生命值") as AttributeGradeValue;
        AttributeGradeValue hungerAtt = getAttribute("饱食度") as AttributeGradeValue;
        AttributeValue hungerCostAtt = getAttribute("饱食度消耗") as AttributeValue;
        AttributeGradeValue sleepAtt = getAttribute("睡眠值") as AttributeGradeValue;
        AttributeValue sleepCostAtt = getAttribute("睡眠值消耗") as AttributeValue;
        AttributeGradeValue cleanAtt = getAttribute("清洁值") as AttributeGradeValue;
        AttributeValue cleanCostAtt = getAttribute("清洁值消耗") as AttributeValue;
        AttributeGradeValue happinessAtt = getAttribute("精神值") as AttributeGradeValue;

        AttributeGradeValue amusementAtt = getAttribute("娱乐值") as AttributeGradeValue;
        AttributeValue amusementCostAtt = getAttribute("娱乐值消耗") as AttributeValue;
        AttributeBool amusementLockAtt = getAttribute("娱乐值消耗解锁") as AttributeBool;

        AttributeGradeValue feelingAtt = getAttribute("心情值") as AttributeGradeValue;
        AttributeValue feelingCostAtt = getAttribute("心情值消耗") as AttributeValue;
        AttributeBool feelingLockAtt = getAttribute("心情值消耗解锁") as AttributeBool;

        AttributeGradeValue sexualityAtt = getAttribute("嘿嘿值") as AttributeGradeValue;
        AttributeValue sexualityCostAtt = getAttribute("嘿嘿值消耗") as AttributeValue;
        AttributeBool sexualityLockAtt = getAttribute("嘿嘿值消耗解锁") as AttributeBool;


        AttributeGradeValue IE = getAttribute("内向-外向") as AttributeGradeValue;
        AttributeGradeValue SN = getAttribute("现实-理想") as AttributeGradeValue;
        AttributeGradeValue FT = getAttribute("感性-理性") as AttributeGradeValue;
        AttributeGradeValue PJ = getAttribute("随性-决断") as AttributeGradeValue;

        // Without these bindings the grade handlers would have no coefficients to read.
        hungerAtt.bindCoeff(getAttribute("饱食效率系数") as AttributeValueArray);
        sleepAtt.bindCoeff(getAttribute("睡眠效率系数") as AttributeValueArray);
        cleanAtt.bindCoeff(getAttribute("清洁效率系数") as AttributeValueArray);
        amusementAtt.bindCoeff(getAttribute("娱乐效率系数") as AttributeValueArray);
        feelingAtt.bindCoeff(getAttribute("心情效率系数") as AttributeValueArray);
        sexualityAtt.bindCoeff(getAttribute("嘿嘿效率系数") as AttributeValueArray);

        // faceId follows the gender flag: 101 for a value of 1, 202 otherwise.
        genderAtt.set(UnityEngine.Random.Range(0, 2) == 1 ? true : false);
        faceId = genderAtt.value == 1 ? 101 : 202;
        ageAtt.value = 3;
        curParameterAtt.value = 100;
        // The grade bands are set from the age-3 row before the values are assigned.
        _updateMainValueGrade();

        System.Random rd = new System.Random();
        double Rate = rd.NextDouble();
        // Constitution and Wisdom split one budget through Rate and 1 - Rate. Example: Rate 0.25
        // and a bonus draw of 20 give an upper bound of 2600*0.25*1.2 = 780, so the roll falls
        // between 0 and 779.
        consAtt.value = rd.Next(0, (int)(2600 * Rate * ((rd.Next(0, 40) / 100.0) + 1)));
        wisAtt.value = rd.Next(0, (int)(2600 * (1 - Rate) * ((rd.Next(0, 40) / 100.0) + 1)));
        // Unity's integer Range excludes the top, so Charisma falls between 1000 and 10999.
        chaAtt.value = UnityEngine.Random.Range(1000, 11000);

        needNutritionAtt.value = 100;

        constitutionAptitude.value = Func.RandomAptitude();
        wisdomAptitude.value = Func.RandomAptitude();
        charismaAptitude.value = Func.RandomAptitude();

        wordAptitude.value = Func.RandomAptitude();
        languageAptitude.value = Func.RandomAptitude();
        cookAptitude.value = Func.RandomAptitude();
        musicAptitude.value = Func.RandomAptitude();
        FightAptitude.value = Func.RandomAptitude();
        ArtAptitude.value = Func.RandomAptitude();
        MathAptitude.value = Func.RandomAptitude();
        ProgrammingAptitude.value = Func.RandomAptitude();
        CraftsAptitude.value = Func.RandomAptitude();
        GameAptitude.value = Func.RandomAptitude();

        survivalAtt.value = MaxSurvival;
        hungerAtt.value = 500;
        hungerCostAtt.value = 1;
        sleepAtt.value = 1000;
        sleepCostAtt.value = 1;
        cleanAtt.value = 1000;
        cleanCostAtt.value = 0.2f;
        happinessAtt.value = MaxHappiness;
        amusementAtt.value = 1000;
        amusementCostAtt.value = 1;
        amusementLockAtt.set(false);
        feelingAtt.value = 500;
        feelingCostAtt.value = 0.2f;
        feelingLockAtt.set(false);
        sexualityAtt.value = 1000;
        sexualityCostAtt.value = 0.2f;
        sexualityLockAtt.set(false);

        // Each personality value is drawn by Func.RandomNumberExclusiveZero with 100.
        IE.value = Func.RandomNumberExclusiveZero(100);
        SN.value = Func.RandomNumberExclusiveZero(100);
        FT.value = Func.RandomNumberExclusiveZero(100);
        PJ.value = Func.RandomNumberExclusiveZero(100);

        // A draw from 0 to 99: below 90 (90 percent) sets the flag opposite to the gender value
        // (female for gender 1), 90 to 95 (6 percent) the same as it, 96 to 98 (3 percent) both,
        // and 99 (1 percent) neither.
        int RandomZealous = UnityEngine.Random.Range(0, 100);
        if (RandomZealous < 90) {
            if (genderAtt.value == 1) {
                zealousMaleAtt.set(false);
                zealousFemaleAtt.set(true);
            } else {
                zealousMaleAtt.set(true);
                zealousFemaleAtt.set(false);
            }
        } else if (RandomZealous >= 90 && RandomZealous < 96) {
            if (genderAtt.value == 1) {
                zealousMaleAtt.set(true);
                zealousFemaleAtt.set(false);
            } else {
                zealousMaleAtt.set(false);
                zealousFemaleAtt.set(true);
            }
        } else if (RandomZealous >= 96 && RandomZealous < 99) {
            zealousMaleAtt.set(true);
            zealousFemaleAtt.set(true);
        } else if (RandomZealous == 99) {
            zealousMaleAtt.set(false);
            zealousFemaleAtt.set(false);
        }

        // Each zeal gets a maximum grade from 1 to 10, since the integer Range excludes 11.
        foreach (AttributeZeal atz in m_zealList) {

            atz.initMaxGrade(UnityEngine.Random.Range(1, 11));
        }

    }
    #endregion

    #region load and save

    #region PC端的原有存档
    protected override void _onLoad(BinaryReader reader) {
    }

    protected override void _onSave(BinaryWriter writer) {
    }
    #endregion

    #region Ai的移动位置保存
    /// <summary>
    /// Writes every attribute in dictionary order, then the home, school and company ids.
    /// </summary>
    protected override void binary_onSave(BinaryWriter bw) {
        foreach (KeyValuePair<string, AttributeObject> kvp in attributeDict) {
            kvp.Value.binary_save(bw);
        }

        bw.Write(subInfo.homeId);
        bw.Write(subInfo.schoolId);
        bw.Write(subInfo.companyId);
    }

    protected override void binary_onLoad(BinaryReader br) {
    }
    #endregion

    #region XML存储
    /// <summary>
    /// Element order here must match xml_onLoad, which reads elements by position: attributes,
    /// subInfo, skills, eventCount, objetiveFlag, actLock, flag, buffs, actBuff, actClassBuff,
    /// objectives. Each repeated group writes its count in num first, so the loader knows how many
    /// children to read.
    /// </summary>
    protected override void xml_onSave(XmlTextWriter xWriter) {
        foreach (AttributeObject att in attributeDict.Values) {
            att.xml_save(xWriter);
        }

        xWriter.WriteStartElement("subInfo");
        xWriter.WriteAttributeString("homeId", subInfo.homeId.ToString());
        xWriter.WriteAttributeString("schoolId", subInfo.schoolId.ToString());
        xWriter.WriteAttributeString("companyId", subInfo.companyId.ToString());

        //mapList
        string str = string.Empty;
        // Lists are written with a trailing comma, for example scenes 1 and 4 as "1,4,"; the
        // loader drops the empty last piece.
        foreach (int sceneId in subInfo.sceneList) {
            str += sceneId.ToString() + ",";
        }
        xWriter.WriteAttributeString("sceneList", str);

        //formula
        str = string.Empty;
        foreach (string str1 in subInfo.itemFormulaList) {
            str += str1 + ",";
        }

        xWriter.WriteAttributeString("formulaList", str);
        xWriter.WriteEndElement();

        skillManager.xml_save(xWriter);

        //ConditionTriggerCount
        xWriter.WriteStartElement("eventCount");
        // The event counts include nested result counts, each group prefixed by its own num.
        xWriter.WriteAttributeString("num", flagData.eventCount.Count.ToString());
        foreach (KeyValuePair<string, CharacterFlagData.EventTriggerCount> kvp in flagData.eventCount) {
            xWriter.WriteStartElement("event");
            xWriter.WriteAttributeString("id", kvp.Key);
            xWriter.WriteAttributeString("count", kvp.Value.count.ToString());
            xWriter.WriteAttributeString("num", kvp.Value.resultCount.Count.ToString());
            foreach (KeyValuePair<int, int> kvp1 in kvp.Value.resultCount) {
                xWriter.WriteStartElement("result");
                xWriter.WriteAttributeString("idx", kvp1.Key.ToString());
                xWriter.WriteAttributeString("count", kvp1.Value.ToString());
                xWriter.WriteEndElement();
            }
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        //Objective flag
        xWriter.WriteStartElement("objetiveFlag");
        xWriter.WriteAttributeString("num", flagData.objectiveFlag.Count.ToString());
        foreach (KeyValuePair<string, int> kvp in flagData.objectiveFlag) {
            xWriter.WriteStartElement("objective");
            xWriter.WriteAttributeString("id", kvp.Key);
            xWriter.WriteAttributeString("flag", kvp.Value.ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        //Action Class lock
        xWriter.WriteStartElement("actLock");
        xWriter.WriteAttributeString("num", flagData.actClassLockDict.Count.ToString());
        // Lock counts are saved as they stand, so nested locks survive a save and load.
        foreach (int actId in flagData.actClassLockDict.Keys) {
            xWriter.WriteStartElement("act");
            xWriter.WriteAttributeString("id", actId.ToString());
            xWriter.WriteAttributeString("count", flagData.actClassLockDict[actId].ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        // The two lock counters are saved so a load restores any scene or action lock still in
        // force.
        xWriter.WriteStartElement("flag");
        xWriter.WriteAttributeString("canNotChangeScene", flagData.canNotChangeScene.ToString());
        xWriter.WriteAttributeString("canNotAct", flagData.canNotDoAct.ToString());
        xWriter.WriteEndElement();

        //buffs
        m_buffController.xml_save(xWriter);

        //temp buff
        xWriter.WriteStartElement("actBuff");
        xWriter.WriteAttributeString("num", m_actLevelBuffDict.Count.ToString());
        foreach (KeyValuePair<string, int> kvp in m_actLevelBuffDict) {
            xWriter.WriteStartElement("act");
            xWriter.WriteAttributeString("id", kvp.Key);
            xWriter.WriteAttributeString("add", kvp.Value.ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        xWriter.WriteStartElement("actClassBuff");
        xWriter.WriteAttributeString("num", m_actClassLevelBuffDict.Count.ToString());
        foreach (KeyValuePair<int, int> kvp in m_actClassLevelBuffDict) {
            xWriter.WriteStartElement("actClass");
            xWriter.WriteAttributeString("id", kvp.Key.ToString());
            xWriter.WriteAttributeString("add", kvp.Value.ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();


        m_objectiveController.xml_save(xWriter);
    }

    /// <summary>
    /// Reads the sections in the order xml_onSave wrote them, moving to the next element node
    /// before each read. subInfo is replaced, and home and school are refreshed so their index
    /// nodes point at the loaded scenes. flagData is not replaced, so loaded entries are written
    /// into the existing dictionaries, while the two level-offset dictionaries are cleared first.
    /// </summary>
    protected override void xml_onLoad(XmlReader xReader) {
        foreach (AttributeObject att in attributeDict.Values) {
            att.xml_load(xReader);
        }

        subInfo = new CharacterSubData();
        // The do-while always advances at least one node, then stops on the next element.
        do {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        subInfo.homeId = int.Parse(xReader.GetAttribute("homeId"));
        subInfo.schoolId = int.Parse(xReader.GetAttribute("schoolId"));
        subInfo.companyId = int.Parse(xReader.GetAttribute("companyId"));

        //scene
        string[] s = xReader.GetAttribute("sceneList").Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        // The split drops empty pieces, so the trailing comma adds nothing.
        if (s != null) {
            foreach (string s1 in s) {
                subInfo.sceneList.Add(int.Parse(s1));
            }
        }

        //formula
        s = xReader.GetAttribute("formulaList").Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (s != null) {
            foreach (string s1 in s) {
                subInfo.itemFormulaList.Add(s1);
            }
        }

        // These calls re-point the home and school index nodes at the loaded scene ids.
        changeHome(subInfo.homeId);

        changeSchool(subInfo.schoolId);

        //skill
        skillManager.xml_load(xReader);

        //Event
        do {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        int num = Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < num; i++) {
            do {
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);
            // The trigger count is stored before its results are read, and the results fill the
            // same object.
            CharacterFlagData.EventTriggerCount etc = new CharacterFlagData.EventTriggerCount(Convert.ToInt32(xReader.GetAttribute("count")));
            flagData.eventCount[xReader.GetAttribute("id")] = etc;
            int num1 = Convert.ToInt32(xReader.GetAttribute("num"));
            for (int j = 0; j < num1; j++) {
                do {
                    xReader.Read();
                } while (xReader.NodeType != XmlNodeType.Element);
                etc.resultCount[int.Parse(xReader.GetAttribute("idx"))] = int.Parse(xReader.GetAttribute("count"));
            }
        }

        //Objective Flags
        do {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        num = Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < num; i++) {
            do {
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);
            flagData.objectiveFlag[xReader.GetAttribute("id")] = int.Parse(xReader.GetAttribute("flag"));
        }

        //action class lock
        do {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        num = Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < num; i++) {
            do {
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);
            flagData.actClassLockDict[Convert.ToInt32(xReader.GetAttribute("id"))] = Convert.ToInt32(xReader.GetAttribute("count"));
        }

        // Restores both lock counters from the flag element.
        do {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        flagData.canNotChangeScene = Convert.ToInt32(xReader.GetAttribute("canNotChangeScene"));
        flagData.canNotDoAct = Convert.ToInt32(xReader.GetAttribute("canNotAct"));

        m_buffController.xml_load(xReader);

        //temp Buff
        Func.xmlReadToNextElement(xReader);
        // Add is used after Clear, and the saved keys come from a dictionary, so each id appears
        // once.
        num = Convert.ToInt32(xReader.GetAttribute("num"));
        m_actLevelBuffDict.Clear();
        for (int i = 0; i < num; i++) {
            Func.xmlReadToNextElement(xReader);
            // Values are parsed with int.Parse, matching how xml_onSave wrote them with ToString.
            m_actLevelBuffDict.Add(xReader.GetAttribute("id"), int.Parse(xReader.GetAttribute("add")));
        }
        Func.xmlReadToNextElement(xReader);
        num = Convert.ToInt32(xReader.GetAttribute("num"));
        m_actClassLevelBuffDict.Clear();
        for (int i = 0; i < num; i++) {
            Func.xmlReadToNextElement(xReader);
            m_actClassLevelBuffDict.Add(int.Parse(xReader.GetAttribute("id")), int.Parse(xReader.GetAttribute("add")));
        }


        m_objectiveController.xml_load(xReader);
    }
    #endregion
    #endregion
}
