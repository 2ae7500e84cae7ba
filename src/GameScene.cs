/*
 * Keeps one game scene's parts, the goods in them and their saved runtime state, and exposes the
 * scene to the logic system. The scene's parts are read in one of two ways. In the editor,
 * loadLocalData scans the child parts and snapshots them into m_partsConfigData, which
 * saveConfigData writes to a .scene file. At runtime, loadConfigData reads that file back into the
 * same list. Saved game state lands in m_scenePackSaveData and m_goodsExSaveData through
 * binary_load or xml_load, and buildScene then creates every part and applies that state, so
 * loading must come first. Time events go to every goods, while lighting only updates in the
 * current scene. The static _condDict and _funcDict map expression names to lambdas that call the
 * query and edit methods here.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

//场景类 
[AddComponentMenu("场景/场景")]
public class GameScene : MonoBehaviour, GameLogic.ILogicObject, IGoodsPackOwner
{
    //场景添加自定义功能方法用的可用ID 起始值
    public const int actIdFlag = 1000000;

    //场景属性相关 条件表达式字符常量 开始
    public const string NAME_COND_ID = "ID";//场景ID=?
    /// <summary>
    /// Each of these strings is both the key of its entry in _condDict and the name given to that
    /// entry's ConditionData, so the key and the displayed name always match.
    /// </summary>
    public const string NAME_COND_NotID = "ID不为";//场景ID不等于?
    public const string NAME_COND_HaveGoods = "拥有物品";//存在BaseID?的物件
    public const string NAME_COND_HaveGoodsClass = "拥有某类物品";//存在UseType?的物件
    public const string NAME_COND_HaveAction = "拥有行为";//有物件具有某行为
    public const string NAME_COND_HaveActionClass = "拥有某类行为";//有物件具有某类型行为
    //场景属性相关 条件表达式字符常量 结束

    //场景属性相关 功能表达式字符常量 开始
    public const string NAME_FUNC_AddGoods = "添加物品";//场景物件1在场景物件2处添加物品Item3
    public const string NAME_FUNC_RemoveGoods = "移除物品";//场景物件1在场景物件2处移除物品Item3
    public const string NAME_FUNC_AddGoodsCondition = "增加物品使用条件";//场景物件1增加物件2的条件为3
    public const string NAME_FUNC_RemoveGoodsCondition = "移除物品使用条件";//场景物件1移除物件2的条件为3
    public const string NAME_FUNC_AddGoodsAction = "增加物品行为";//场景物件1增加物件2的行为3
    public const string NAME_FUNC_RemoveGoodsAction = "移除物品行为";//场景物件1移除物件2的行为3
    public const string NAME_FUNC_AddGoodsFeature = "增加物品特性";//场景物件1增加物件2的特性3,特性等级4
    public const string NAME_FUNC_RemoveGoodsFeature = "移除物品特性";//场景物件1移除物件2的特性3
    //场景属性相关 功能表达式字符常量 结束


    public class GoodsExSaveData//存档时用到的数据
    {
        /// <summary>
        /// A value of 0 means no condition. _buildGoodsExSaveData stores a condition only when it
        /// is non-zero, and buildScene applies one only when it is non-zero.
        /// </summary>
        public int condition = 0;//物品使用条件
        /// <summary>
        /// Each of the four collections below stays null when the goods had nothing of that kind.
        /// The save formats and buildScene treat null as "nothing to restore", not as an empty
        /// list.
        /// </summary>
        public List<string>		            removeActList;//物品去掉的行为列表
        public List<Goods.ActPart>	            addActPartList;//物品添加的行为列表
        public List<ItemGoods.ItemSaveData>		itemDatas;//物品里道具的存档数据
        public Dictionary<string,int> featureDict;//物品的特性及等级
        /// <summary>
        /// Starts as string.Empty rather than null, so binary_save can always write it. xml_save
        /// leaves the element out while it is empty.
        /// </summary>
        public string condWord = string.Empty;

        //二进制格式存储
        public void binary_save(BinaryWriter bw)
        {
            // The binary layout is: condition, condWord, then four sections in a fixed order
            // (removed actions, added actions, items, features). Each section is a presence flag
            // followed, when true, by a count and the entries. binary_load must read in exactly
            // this order.
            bw.Write(condition);
            bw.Write(condWord);

            // A null list is written as a single false flag, so loading leaves the field null. A
            // non-null empty list is written as true and a count of 0, and it loads as an empty
            // list.
            bw.Write(null != removeActList);
            if (null != removeActList)
            {
                bw.Write(removeActList.Count);
                foreach (string itemStr in removeActList)
                {
                    bw.Write(itemStr);
                }
            }

            bw.Write(null != addActPartList);
            if (null != addActPartList)
            {
                bw.Write(addActPartList.Count);
                foreach (Goods.ActPart actPart in addActPartList)
                {
                    actPart.binary_save(bw);
                }
            }
            bw.Write(null != itemDatas);
            if (null != itemDatas)
            {
                bw.Write(itemDatas.Count);
                foreach (ItemGoods.ItemSaveData itemData in itemDatas)
                {
                     itemData.binary_save(bw);
                }
            }

            bw.Write(null != featureDict);
            if (null != featureDict)
            {
                bw.Write(featureDict.Count);
                // Dictionary enumeration order is not fixed, but each key appears once, which is
                // what the Add call in binary_load needs.
                foreach (var kvp in featureDict)
                {
                    bw.Write(kvp.Key);
                    bw.Write(kvp.Value);
                }
            }
        }

        //二进制格式读取
        public GoodsExSaveData binary_load(BinaryReader br)
        {
            // The reads mirror binary_save field by field. Any change to one side needs the same
            // change on the other, or every later field in the stream shifts.
            condition = br.ReadInt32();
            condWord = br.ReadString();
            bool notNull = br.ReadBoolean();
            if (notNull)
            {
                int removeActNum = br.ReadInt32();
                removeActList = new List<string>();
                for (int i = 0; i < removeActNum;i++ )
                {
                    removeActList.Add(br.ReadString());
                }
            }
            notNull = br.ReadBoolean();
            if (notNull)
            {
                addActPartList = new List<Goods.ActPart>();
                int addActNum = br.ReadInt32();
                for (int i = 0; i < addActNum; i++)
                {
                    // ActPart.binary_load is used as a chained call, so it hands back the instance
                    // it filled.
                    addActPartList.Add(new Goods.ActPart().binary_load(br));
                }
            }
            notNull = br.ReadBoolean();
            if (notNull)
            {
                itemDatas = new List<ItemGoods.ItemSaveData>();
                int itemNum = br.ReadInt32();
                for (int i = 0; i < itemNum; i++)
                {
                    itemDatas.Add(new ItemGoods.ItemSaveData().binary_load(br));
                }
            }

            notNull = br.ReadBoolean();
            if (notNull)
            {
                featureDict = new Dictionary<string, int>();
                int num = br.ReadInt32();
                for (int i = 0; i < num; i++)
                {
                    // Add would throw on a repeated key. The keys come from a dictionary on the
                    // save side, so each one is unique.
                    featureDict.Add(br.ReadString(), br.ReadInt32());
                }
            }
            // Returns this so the caller can create, load and store an entry in one expression, as
            // the scene's binary_load does.
            return this;
        }
    }

    /// <summary>
    /// Holds one item lying in the scene's own pack plus its local position. binary_load and
    /// xml_load fill these, and buildScene turns them back into items.
    /// </summary>
    public class ScenePackSaveData
    {
        public ItemGoods.ItemSaveData itemSaveData = new ItemGoods.ItemSaveData();
        public Vector3 pos = new Vector3();
    }

    /// <summary>
    /// Used only while buildScene links goods that share a groupId: one optional manager and the
    /// other members.
    /// </summary>
    public class GoodsGroup
    {
        public Goods manager;
        public List<Goods> members = new List<Goods>();
    }

    /// <summary>
    /// Pairs an Npc with an action id. Both fields are private and set only through the
    /// constructor.
    /// </summary>
    public class WaitEvent
    {
        private Npc npc;
        private int actId;

        public WaitEvent(Npc n, int act)
        {
            npc = n;
            actId = act;
        }
    }

    /// <summary>
    /// Compared with the logic argument by the ID and "ID is not" conditions. It is set when the
    /// config data is loaded.
    /// </summary>
    public int sceneID = 0;
    public string sceneName;
    /// <summary>
    /// Bound to this scene in Awake, so this class receives the pack's add, remove and clear
    /// callbacks through IGoodsPackOwner.
    /// </summary>
    public GoodsPack goodsPack = new GoodsPack();
    public List<string> nameList = null;//名称列表 临时用的
    private string m_extTag;//拓展数据映射用
    private BoxCollider2D m_bc;
    private Gateway m_gateway;
    /// <summary>
    /// Filled by buildConfigData in the editor or by _loadConfigData at runtime. buildScene creates
    /// one part per entry. clearAllData does not empty this list, so a released scene can be
    /// rebuilt from it.
    /// </summary>
    private List<Part.BaseData> m_partsConfigData = new List<Part.BaseData>();//零件配置数据列表
    private List<WaitEvent> m_waitEventList = new List<WaitEvent>();//等待中的事件
    private List<Road> m_roads = new List<Road>();
    private List<Door> m_doors = new List<Door>();
    private List<Stair> m_stairs = new List<Stair>();
    private List<Goods> m_goods = new List<Goods>();
    private List<Place> m_places = new List<Place>();
    private List<Player> m_characters = new List<Player>();
    private List<Gate> m_gates = new List<Gate>();//门户列表(通向其他场景的门户)
    private List<Background> m_bkgs = new List<Background>();//背景列表
    /// <summary>
    /// Every part registered by _onPartLoad except the Gateway, which returns before reaching this
    /// list. clearAllData destroys the GameObjects listed here.
    /// </summary>
    private List<Part> m_allParts = new List<Part>();
    private List<ScenePackSaveData> m_scenePackSaveData = new List<ScenePackSaveData>();//背包内的道具存档数据
    /// <summary>
    /// Keyed by goods uId. _buildGoodsExSaveData fills it before a save, and the load methods fill
    /// it before buildScene reads it.
    /// </summary>
    private Dictionary<int, GoodsExSaveData> m_goodsExSaveData = new Dictionary<int, GoodsExSaveData>();
    private LightManager m_lightManager;//光照管理
    /// <summary>
    /// Comes from the save data. onGameStart hands it to the light manager only when a saved game
    /// is resumed.
    /// </summary>
    private string m_powerOnLightData;//当有电且没修改过任何灯的开关状态时的灯状态

    public Gateway gateway { get { return m_gateway; } }
    public List<Road> roads { get { return m_roads; } }
    public List<Door> doors { get { return m_doors; } }
    public List<Stair> stairs { get { return m_stairs; } }
    public List<Goods> goods { get { return m_goods; } }
    public List<Place> places { get { return m_places; } }
    public List<Player> characters { get { return m_characters; } }
    public List<Gate> gates { get { return m_gates; } }
    public List<Background> bkgs { get { return m_bkgs; } }
    public List<Part> parts { get { return m_allParts; } }
    /// <summary>
    /// Both values come from the BoxCollider2D cached in Awake, so they are only usable after Awake
    /// has run.
    /// </summary>
    public Vector2 offset { get { return m_bc.offset; } }
    public Vector2 size { get { return m_bc.size; } }
    public LightManager lightManager { get { return m_lightManager; } }

    /// <summary>
    /// loadLocalData also calls this directly, so the collider, pack binding and light manager are
    /// set up even when Unity has not yet called Awake.
    /// </summary>
    void Awake()
    {
        m_bc = transform.GetComponent<BoxCollider2D>();

        goodsPack.bind(this);
        // The pack name is copied from sceneName at this moment. A sceneName assigned later by
        // _loadConfigData does not reach the pack unless Awake runs again.
        goodsPack.packName = sceneName;
        goodsPack.weightLimit = 0;
        m_lightManager = GetComponent<LightManager>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// delete时调用
    /// </summary>
    void OnDestroy()
    {
    }

    /// <summary>
    /// Forwards the per-frame delta to each goods. Other parts and the lights are not updated from
    /// here.
    /// </summary>
    public void update(float deltaTime)
    {
        foreach (Goods goods in m_goods)
        {
            goods.update(deltaTime);
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void init()
    {
        // Scene setup only delegates to the light manager, so m_lightManager must exist, which
        // Awake ensures.
        m_lightManager.init();
    }


    /// <summary>
    /// 游戏开始时调用，用于初始化必要数据等
    /// </summary>
    public void onGameStart(bool isNewGame)
    {
        // Goods are started first, then the lights. For a loaded game, the saved light state is
        // assigned after lightManager.onGameStart, so the saved value is the one left in place.
        foreach (Goods goods in m_goods)
        {
            goods.onGameStart(isNewGame);
        }
        m_lightManager.onGameStart();
        if (!isNewGame)
        {
            m_lightManager.powerOnLightData = m_powerOnLightData;
        }
    }

    /// <summary>
    /// 游戏结束时调用，当退出游戏时重置所有值
    /// </summary>
    public void onGameEnded()
    {
        // Resets the goods before the lights, in the same order that onGameStart uses.
        foreach (Goods goods in m_goods)
        {
            goods.onGameEnded();
        }
        m_lightManager.onGameEnded();
    }

    /// <summary>
    /// 游戏时间更新
    /// </summary>
    /// <param name="gameDeltaTime">游戏时间增量</param>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        // Only the scene the player is in advances its lighting. Goods and the scene pack below
        // keep advancing in every scene that receives this call.
        if (GameWorldManager.instance.sceneManager.currentScene == this)//正在场景内
        {
            m_lightManager.onGameTimeUpdate(gameDeltaTime);
        }

        // Iterating backwards lets a goods callback remove itself from m_goods without skipping
        // the next goods or invalidating an enumerator.
        for (int i = m_goods.Count - 1; i >= 0; --i)
        {
            m_goods[i].onGameTimeUpdate(gameDeltaTime);
        }

        goodsPack.onGameTimeUpdate(gameDeltaTime);
    }

    /// <summary>
    /// 游戏内分钟被更新后触发
    /// </summary>
    /// <param name="addMinute">距上次更新增加了多少分钟</param>
    public void onMinuteChanged(int addMinute)
    {
        // Iterates backwards for the same reason as onGameTimeUpdate: a callback may shrink
        // m_goods.
        for (int i = m_goods.Count - 1; i >= 0; --i)
        {
            m_goods[i].onMinuteChanged(addMinute);
        }
    }

    /// <summary>
    /// 游戏内小时被更新后触发
    /// </summary>
    /// <param name="addHour">距上次更新增加了多少小时</param>
    public void onHourChanged(int addHour)
    {
        // Iterates backwards so removals made during a callback do not skip goods.
        for (int i = m_goods.Count - 1; i >= 0; --i)
        {
            m_goods[i].onHourChanged(addHour);
        }
    }

    /// <summary>
    /// 场景中是否有某个baseId存在的物件  默认忽略非ID关联对象
    /// </summary>
    /// <param name="id">物件BaseId</param>
    /// <returns>是否存在</returns>
    public bool haveGodds(int id)
    {
        // Compares the argument with each goods' partId and stops at the first match. An empty
        // scene returns false.
        foreach (Goods goods in m_goods)
        {
            if (goods.partId == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 场景中是否有某个类型存在的物件  默认忽略非ID关联对象
    /// </summary>
    /// <param name="id">物件类型</param>
    /// <returns>是否存在</returns>
    public bool haveGoddsWithClass(int classId)
    {
        // Matches on classID and returns at the first hit, or false when none match.
        foreach (Goods goods in m_goods)
        {
            if (goods.classID == classId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 场景中是否有符合ID的别动（已拥有的行为）
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool haveAction(string id)
    {
        // Asks each goods whether it holds the action and stops at the first goods that reports
        // it.
        foreach (Goods goods in m_goods)
        {
            if (goods.haveAction(id, false))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 场景中是否有某类别动（已拥有的行为）
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool haveActionWithClass(int classId)
    {
        // True as soon as any goods reports an action of the given class.
        foreach (Goods goods in m_goods)
        {
            if (goods.haveActionClass(classId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 查找场景中的物件
    /// </summary>
    /// <param name="classId">物件类型ID</param>
    /// <param name="index">物件index</param>
    /// <returns>返回物件</returns>
    public Goods findGoods(int classId, int index)
    {
        // Returns only the first goods in m_goods order that has both this classId and this index.
        // Use findGoodsList when several goods may share the pair.
        foreach (Goods goods in m_goods)
        {
            if (goods.classID == classId && goods.index == index)
            {
                return goods;
            }
        }
        return null;
    }

    /// <summary>
    /// 查找场景中的物件列表
    /// </summary>
    /// <param name="classId">物件类型ID</param>
    /// <param name="index">物件index</param>
    /// <returns>返回物件列表</returns>
    public List<Goods> findGoodsList(int classId, int index)
    {
        // Never returns null. When nothing matches, callers get an empty list, which the action
        // and condition methods check with Count.
        List<Goods> goodsList = new List<Goods>();
        foreach (Goods goods in m_goods)
        {
            if (goods.classID == classId && goods.index == index)
            {
                goodsList.Add(goods);
            }
        }
        return goodsList;
    }

    /// <summary>
    /// 查找场景中的唯一物件 （物件的uId是恒定不变的）
    /// </summary>
    /// <param name="uId">物件uId</param>
    /// <returns>返回物件</returns>
    public Goods findGoods(int uId)
    {
        // The uId is the goods' numbering from loadLocalData and is the key of m_goodsExSaveData,
        // so lookups by uId hit at most the first goods carrying it.
        foreach (Goods goods in m_goods)
        {
            if (goods.uId == uId)
            {
                return goods;
            }
        }
        return null;
    }

    /// <summary>
    /// 直属场景 就是自己  主要是接口实现用的
    /// </summary>
    public GameScene locatedScene { get { return this; } }

    /// <summary>
    /// Makes the item visible and pushes its depth back by 0.00001 per item in the pack at the time
    /// of the call. For example, with 4 items listed, z decreases by 0.00004, so stacked items do
    /// not share one depth. isLoadData is not read.
    /// </summary>
    public void onAddItem(ItemGoods ig, bool isLoadData)
    {
        ig.visible = true;
        //叠加的道具z轴递增0.00001 使其排列方便查看
        Vector3 v3 = ig.transform.localPosition;
        v3.z -= goodsPack.itemList.Count * 1E-05f;
        ig.transform.localPosition = v3;
    }

    /// <summary>
    /// Hides the item instead of destroying it. Destruction only happens in onClearPack.
    /// </summary>
    public void onRemoveItem(ItemGoods ig)
    {
        ig.visible = false;
    }

    public void onItemStateChanged(ItemGoods ig, List<Feature> oldFeatures, List<Feature> newFeatures)
    {
    }

    /// <summary>
    /// Destroys the GameObject of each item in the pack. The pack's own list is not changed here.
    /// </summary>
    public void onClearPack()
    {
        foreach (ItemGoods itemGoods in goodsPack.itemList)
        {
            GameObject.Destroy(itemGoods.gameObject);
        }
    }

    /// <summary>
    /// 功能表达式 在物件上添加特性  强制添加  不管是否存在或激活状态
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="featureId">添加的特性ID</param>
    /// <param name="lv">添加的等级</param>
    /// <returns>返回是否执行成功</returns>
    public bool addFeature(int classId, int index, string featureId, int lv)
    {
        // Acts only on the first goods matching classId and index. It returns false with a warning
        // when none match; otherwise it returns the goods' own addFeature result.
        Goods goods = findGoods(classId, index);
        if (goods == null)
        {
            Debug.LogWarning("Not found goods! classId:" + classId + ",index:" + index);
            return false;
        }
        return goods.addFeature(featureId, lv);
    }

    /// <summary>
    /// 功能表达式 在物件上移除特性
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="featureId">移除的特性ID</param>
    /// <returns>返回是否执行成功</returns>
    public bool removeFeature(int classId, int index, string featureId)
    {
        // Same lookup rule as addFeature: only the first matching goods loses the feature.
        Goods goods = findGoods(classId, index);
        if (goods == null)
        {
            Debug.LogWarning("Not found goods! classId:" + classId + ",index:" + index);
            return false;
        }
        return goods.removeFeature(featureId);
    }

    /// <summary>
    /// 功能表达式 在物件上添加行为  强制添加 不管是否已拥有，不管是否激活  
    /// 强制添加的行为无法被移除 只能被置换
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="actId">行为ID</param>
    /// <param name="cond">行为触发条件</param>
    /// <param name="hardAct">强制生效 当为true时 该行为不可被抹除只可转变</param>
    /// <param name="word">文本行为独有的参数</param>
    /// <param name="consume">消耗道具的条件</param>
    /// <param name="consumeWord">消耗相关的文本</param>
    /// <param name="delayTime">行为开场的延时</param>
    /// <returns>返回是否执行成功</returns>
    public bool addAction(int classId, int index, string actId, int cond = 0, bool hardAct = false, string word = "", string consume = "", string consumeWord = "", double delayTime = 0)
    {
        // Unlike addFeature, this applies the action to every goods with this classId and index.
        // It returns true as soon as at least one match exists, whatever each goods.addAction
        // does.
        List<Goods> goodsList = findGoodsList(classId, index);
        if (goodsList.Count == 0)
        {
            Debug.LogWarning("Not found goods! classId:" + classId + ",index:" + index);
            return false;
        }
        foreach (Goods goods in goodsList)
        {
            goods.addAction(actId, cond, hardAct, word, consume, consumeWord, delayTime);
        }
        return true;
    }

    /// <summary>
    /// 功能表达式 在物件上去除行为 无论是否已拥有 均有效
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="actId">行为ID</param>
    public void removeAction(int classId, int index, string actId)
    {
        // Removes the action from every matching goods. When nothing matches it only logs a
        // warning, since there is no return value.
        List<Goods> goodsList = findGoodsList(classId, index);
        if (goodsList.Count == 0)
        {
            Debug.LogWarning("Not found goods! classId:" + classId + ",index:" + index);
            return;
        }
        foreach (Goods goods in goodsList)
        {
            goods.removeAction(actId);
        }
    }

    /// <summary>
    /// 功能表达式 在物件上添加使用条件 无论能否使用 均有效
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="conditionId">条件ID</param>
    public void addTempCondition(int classId, int index, int conditionId, string word = "")
    {
        // Calls setUseCondition on every matching goods, so each one's condition and word are set
        // to these values.
        List<Goods> goodsList = findGoodsList(classId, index);
        if (goodsList.Count == 0)
        {
            Debug.LogWarning("Not found goods! classId:" + classId + ",index:" + index);
            return;
        }
        foreach (Goods goods in goodsList)
        {
            goods.setUseCondition(conditionId, word);
        }
    }

    /// <summary>
    /// 功能表达式 在物件上去除使用条件 无论是否原本已拥有条件 均有效
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="conditionId">条件ID</param>
    public void removeTempCondition(int classId, int index, int conditionId)
    {
        // Resets every matching goods to condition 0 and an empty word, the same pair that
        // _buildGoodsExSaveData and buildScene treat as "no condition".
        List<Goods> goodsList = findGoodsList(classId, index);
        if (goodsList.Count == 0)
        {
            Debug.LogWarning("Not found goods! classId:" + classId + ",index:" + index);
            return;
        }
        foreach (Goods goods in goodsList)
        {
            goods.setUseCondition(0, string.Empty);
        }
    }

    /// <summary>
    /// 功能表达式 在物件里放入临时道具
    /// </summary>
    /// <param name="uId">物件唯一ID</param>
    /// <param name="itemId">道具ID</param>
    /// <returns>返回创建成功的道具</returns>
    public ItemGoods createTempGoods(int uId, string itemId)
    {
        // Returns null with a warning when either the uId or the item id is unknown. Otherwise the
        // new item goes into that goods' own pack.
        Goods goods = findGoods(uId);
        if (goods == null)
        {
            Debug.LogWarning("Not found goods! uId:" + uId);
            return null;
        }

        ItemData itemData;
        if (!ItemFactory.instance.itemDict.TryGetValue(itemId, out itemData))
        {
            Debug.LogWarning("Not found ItemData data! itemId:" + itemId);
            return null;
        }
        return goods.goodsPack.create(itemData, null, true);
    }

    /// <summary>
    /// 功能表达式 在物件里放入临时道具
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="itemId">道具ID</param>
    /// <param name="lv">道具等级</param>
    /// <returns>返回创建成功的道具</returns>
    public ItemGoods createTempGoods(int classId, int index, string itemId, int lv = 0)
    {
        // Finds the goods by class and index, which means the first match only, then creates the
        // item and sets its level.
        Goods goods = findGoods(classId, index);
        if (goods == null)
        {
            Debug.LogWarning("Not found goods! classId:" + classId + ",index:" + index);
            return null;
        }
        ItemData itemData;
        if (!ItemFactory.instance.itemDict.TryGetValue(itemId, out itemData))
        {
            Debug.LogWarning("Not found item! itemId:" + itemId);
            return null;
        }
        ItemGoods ig = goods.goodsPack.create(itemData, null, true);
        // Sets the level to lv after creation. The other three arguments are -1, as they are in
        // buildScene's new-game path.
        ig.set(lv, -1d, -1d, -1d);
        return ig;
    }

    /// <summary>
    /// 功能表达式 在物件里清除临时道具
    /// </summary>
    /// <param name="classId">物件类型</param>
    /// <param name="index">物件index</param>
    /// <param name="itemId">道具ID</param>
    public void destroyTempGoods(int classId, int index, string itemId)
    {
        // When no goods matches, this returns silently, without the warning the other expression
        // methods log.
        Goods goods = findGoods(classId, index);
        if (goods != null)
        {
            goods.goodsPack.destroyItem(itemId, false);
        }
    }

    /// <summary>
    /// 清除场景所有数据
    /// </summary>
    public void clearAllData()
    {
        // Map.instance is shared, so releasing this scene also empties the path graph whatever
        // scene built it.
        clearMap();
        m_roads.Clear();
        m_doors.Clear();
        m_stairs.Clear();
        m_characters.Clear();
        m_goods.Clear();
        m_places.Clear();
        m_gates.Clear();
        m_bkgs.Clear();
        // The typed lists above are cleared first; they point at the same parts destroyed here.
        // m_partsConfigData and m_gateway are left as they are.
        foreach (Part part in m_allParts)
        {
            DestroyImmediate(part.gameObject);
        }
        m_allParts.Clear();
        m_scenePackSaveData.Clear();
        m_goodsExSaveData.Clear();
        goodsPack.clear();
    }

    /// <summary>
    /// 构建场景
    /// </summary>
    /// <param name="newGame">是否是新的游戏</param>
    /// <returns>构建成功是否</returns>
    public bool buildScene(bool newGame = false)
    {
        // With no config data nothing is created and false is returned, so loadConfigData or
        // loadLocalData must have run first.
        if (m_partsConfigData.Count == 0)
        {
            return false;
        }

        PrefabFactory pf = PrefabFactory.instance;
        foreach (Part.BaseData data in m_partsConfigData)
        {
            // A missing prefab stops the build at once. Parts created before it stay registered
            // until clearAllData removes them.
            Part loadPart = pf.createPart(data.partId);
            if (loadPart == null)
            {
                Debug.LogWarning("Build Scene Parts failed! :" + this.name + "/partID:" + data.partId);
                return false;
            }
            _onPartLoad(loadPart, data);
        }

        //建立链接
        //有上级且被管理的成为群体内的成员 无上级只被管理的成为管理者 采用中转构建
        Dictionary<int, GoodsGroup> groupDict = new Dictionary<int, GoodsGroup>();
        // Example: goods A, B and C all have groupId 5, and only A is a manager. Then A.memberList
        // becomes [B, C] and B.manager = C.manager = A. Goods with groupId 0 are skipped. If two
        // managers share a group, the later one in m_goods wins.
        foreach (Goods goods in m_goods)
        {
            if (goods.groupId == 0)
            {
                continue;
            }
            if (!groupDict.ContainsKey(goods.groupId))
            {
                groupDict[goods.groupId] = new GoodsGroup();
            }
            if (goods.isManager)
            {
                groupDict[goods.groupId].manager = goods;
            }
            else
            {
                groupDict[goods.groupId].members.Add(goods);
            }
        }

        foreach (GoodsGroup group in groupDict.Values)
        {
            if (group.manager == null)
            {
                continue;
            }
            // The member list is cleared before refilling so that rebuilding a scene does not add
            // the same members twice. Groups with no manager are skipped, and their members stay
            // unlinked.
            group.manager.memberList.Clear();
            foreach (Goods goods in group.members)
            {
                goods.manager = group.manager;
                group.manager.memberList.Add(goods);
            }
        }

        if (newGame)//新游戏
        {
            //生成所有Storage类的物品收纳
            foreach (Goods goods in m_goods)
            {
                // Only Null and Storage store types receive their initial items on a new game. The
                // other store types start empty.
                if (goods.storeType == Goods.StoreType.Null || goods.storeType == Goods.StoreType.Storage)
                {
                    foreach (Goods.ItemInitData initData in goods.itemInitList)
                    {
                        Goods.ItemInitData item = initData;
                        ItemData itemData;
                        if (!ItemFactory.instance.itemDict.TryGetValue(item.itemId, out itemData))
                        {
                            Debug.LogWarning("Not found ItemData data. ID:" + item.itemId);
                            continue;
                        }
                        // Each init entry becomes a new item in the goods' pack, and its level is
                        // set from the entry. Unknown item ids are skipped with a warning, not
                        // treated as a failure.
                        goods.goodsPack.create(itemData, null, true).set(initData.level, -1d, -1d, -1d);
                    }
                }
            }
        }
        else //读档 保存的条件和行为信息 不在编辑器时构建的部分同步到游戏 而是记录的状态数据
        {
            // Only goods whose uId has a saved entry are touched. The rest keep the state their
            // config data gave them.
            foreach (Goods goods in m_goods)
            {
                if (m_goodsExSaveData.ContainsKey(goods.uId))
                {
                    GoodsExSaveData goodsData = m_goodsExSaveData[goods.uId];
                    //设置物件使用条件
                    if (goodsData.condition != 0)
                    {
                        // Only a non-zero condition is reapplied, matching the rule
                        // _buildGoodsExSaveData used when recording it.
                        goods.setUseCondition(goodsData.condition, goodsData.condWord);
                    }

                    //临时添加行为
                    if (goodsData.addActPartList != null)
                    {
                        foreach (Goods.ActPart actPart in goodsData.addActPartList)
                        {
                            // Each saved action is re-added with every field it was saved with, so
                            // the action behaves as it did before the save.
                            goods.addAction(actPart.actionId, actPart.condition, actPart.hardAct, actPart.word, actPart.consume, actPart.consumeWord, actPart.delayTime);
                        }
                    }
                    //临时去除行为
                    if (goodsData.removeActList != null)
                    {
                        foreach (string actionId in goodsData.removeActList)
                        {
                            // Removals are applied after the additions, in the same order the save
                            // lists were built.
                            goods.removeAction(actionId);
                        }
                    }
                    if (goodsData.itemDatas != null)
                    {
                        foreach (ItemGoods.ItemSaveData itemData in goodsData.itemDatas)
                        {
                            // Items of goods packs are recreated from their saved data. On a load,
                            // itemInitList is not used at all.
                            goods.goodsPack.load(itemData);
                        }
                    }

                    if (goodsData.featureDict != null)
                    {
                        // Features are restored last, from the id-to-level dictionary.
                        goods.reloadFeatureData(goodsData.featureDict);
                    }
                }
            }
        }

        //生成场景内背包里的道具
        foreach (ScenePackSaveData scenePackData in m_scenePackSaveData)
        {
            // Items of the scene's own pack are loaded after all goods exist. A null result is
            // skipped; otherwise the saved local position overwrites whatever position the item
            // has after loading.
            ItemGoods itemGoods = goodsPack.load(scenePackData.itemSaveData);
            if (itemGoods != null)
            {
                itemGoods.transform.localPosition = scenePackData.pos;
            }
        }

        // m_scenePackSaveData is not emptied here. It stays until clearAllData, so a second
        // buildScene without a release would load the same items again.
        return true;
    }

    /// <summary>
    /// 释放场景
    /// </summary>
    public void releaseScene()
    {
        // Releasing is a full clear: parts are destroyed, the map is emptied and the pending save
        // data is dropped, while the config data stays for the next buildScene.
        clearAllData();
    }

    /// <summary>
    /// 创建场景中的行为
    /// </summary>
    public void buildActions()
    {
    }


    /// <summary>
    /// 生成场景内的路径图
    /// </summary>
    public void buildMap()
    {
        // Must run after buildScene has filled the roads, stairs and doors, because the path graph
        // is built only from those lists.
        Map map = Map.instance;

        foreach (Road road in m_roads)
        {
            // Each road's left and right points and each stair's top and bottom points become a
            // main path line in the shared map.
            map.addMainPathByLine(road.left, road.right);
        }
        foreach (Stair stair in m_stairs)
        {
            map.addMainPathByLine(stair.top, stair.buttom);
        }
        foreach (Door door in m_doors)
        {
            // Example: a door at (10, 5) with width 2 and posOffset.y 1 gives rPos (9, 4) and lPos
            // (11, 4). rPos, the point to the left, becomes leftNode, and lPos becomes rightNode.
            Vector2 rPos = door.transform.position;
            rPos.y -= door.posOffset.y;
            rPos.x -= door.width * 0.5f;
            Vector2 lPos = door.transform.position;
            lPos.y -= door.posOffset.y;
            lPos.x += door.width * 0.5f;
            Vector2 intPos = new Vector2();
            // A node is added only where getVerticalLineIntersectionEx reports a hit for the
            // point. The door's closed state is passed into the node, and a null node leaves the
            // door's link unset.
            if (map.getVerticalLineIntersectionEx(rPos, ref intPos))
            {
                Map.Node node = map.addSingleNode(intPos, door.isClosed);
                if (node != null)
                {
                    door.leftNode = node;
                }
            }
            // intPos is reused; the second call overwrites it by ref before it is read.
            if (map.getVerticalLineIntersectionEx(lPos, ref intPos))
            {
                Map.Node node = map.addSingleNode(intPos, door.isClosed);
                if (node != null)
                {
                    door.rightNode = node;
                }
            }
        }
    }

    /// <summary>
    /// 清除场景内的路径图
    /// </summary>
    public void clearMap()
    {
        Map.instance.clear();
    }

    /// <summary>
    /// 从编辑器保存中读取本地数据，主要是gameobject信息
    /// </summary>
    public bool loadLocalData()
    {
        // Runs in the editor on a scene made of child GameObjects. Calling Awake here caches the
        // collider and the light manager that later steps use.
        Awake();

        bool ret = true;
        Transform tfrm = transform;

        // Parts are numbered 1, 2, 3 … in GetComponentsInChildren order. These uIds are what saves
        // use to find goods again, so reordering children changes which saved state lands on which
        // goods.
        int idTag = 1;
        //根据场景中的物件构建场景    建立对应关系容器
        Part[] parts = gameObject.GetComponentsInChildren<Part>();
        foreach (Part part in parts)
        {
            part.uId = idTag;
            ++idTag;
            _onPartLoad(part);
        }

        // A missing Gateway makes the result false, but config data is still built and the scene
        // still released.
        if (m_gateway == null)
        {
            ret = false;
            Debug.Log("No Gateway! :" + this.name);
        }

        // The parts are snapshotted into config data and then destroyed by releaseScene, so
        // afterwards the scene holds only data, apart from the Gateway, which is outside
        // m_allParts.
        buildConfigData();
        releaseScene();
        return ret;
    }

    public void buildTempData(MainGame.TempData tempData)
    {
        PrefabFactory pf = PrefabFactory.instance;
        // Creates one default instance of each part's temp-data type, keyed by resource path.
        // Parts sharing a resource path share one key, and the later entry overwrites the earlier
        // one.
        foreach (Part.BaseData data in m_partsConfigData)
        {
            string resPath;
            Type tempType;
            pf.getPartInfo(data.partId, out resPath,out tempType);
            if (tempType != null)
            {
                tempData.datas[resPath] = Activator.CreateInstance(tempType);
            }
        }
    }

    public void loadTempData(MainGame.TempData tempData)
    {
        // Only parts that already have a non-null tempData get replaced. The lookup uses the
        // part's GameObject name, and a missing key throws KeyNotFoundException.
        foreach (Part part in m_allParts)
        {
            if(part.tempData != null)
            {
                part.tempData = tempData.datas[part.name];
            }
        }
    }

    /// <summary>
    /// 生成配置数据
    /// </summary>
    public void buildConfigData()
    {
        // Appends without clearing, so calling this twice on the same parts stores each part
        // twice.
        foreach (Part part in m_allParts)
        {
            Part.BaseData partData = new Part.BaseData();
            part.saveData(ref partData);
            m_partsConfigData.Add(partData);
        }
    }

    /// <summary>
    /// 保存除固有数据外的额外数据
    /// </summary>
    /// <returns>额外数据</returns>
    string _saveExtData()
    {
        // Builds a string that both opens and closes with '{', with one
        // "group,hour,minute,turnOn;" record per switch. Two switches give
        // "{3,18,30,True;3,6,0,False;{".
        string data = string.Empty;
        data = "{";
        foreach (LightManager.LightSwitch light in m_lightManager.lightSwitches)
        {
            data += light.groupId.ToString() + ",";
            data += light.hour.ToString() + ",";
            data += light.minute.ToString() + ",";
            data += light.turnOn.ToString() + ";";
        }
        data += "{";
        return data;
    }

    /// <summary>
    /// 载入除固有数据外的额外数据
    /// </summary>
    /// <param name="br">数据流</param>
    void _loadExtData(System.IO.BinaryReader br)
    {
        // The text between the first '{' and the last '{' is taken. For "{3,18,30,True;{" that is
        // "3,18,30,True;". A string with no switches, "{{", gives end equal to start, so the
        // existing switches are left uncleared.
        string data = br.ReadString();
        int start = data.IndexOf('{'); start = start > -1 ? start + 1 : start;
        int end = data.LastIndexOf('{');
        if (start > -1 && end > start)
        {
            string sData = data.Substring(start, end - start);
            m_lightManager.lightSwitches.Clear();
            string[] subDats = sData.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string sd in subDats)
            {
                // Records without exactly four fields are skipped with a warning. Non-numeric
                // fields make Convert throw, and _loadConfigData's catch turns that into a failed
                // load.
                string[] ssub = sd.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                if (ssub.Length != 4)
                {
                    Debug.LogWarning("Bad Ext data. SceneId:" + this.sceneID);
                    continue;
                }
                LightManager.LightSwitch ls = new LightManager.LightSwitch();
                ls.groupId = Convert.ToInt32(ssub[0]);
                ls.hour = Convert.ToInt32(ssub[1]);
                ls.minute = Convert.ToInt32(ssub[2]);
                // Convert.ToBoolean accepts the "True"/"False" text that bool.ToString writes in
                // _saveExtData.
                ls.turnOn = Convert.ToBoolean(ssub[3]);
                m_lightManager.lightSwitches.Add(ls);
            }
        }
    }

    /// <summary>
    /// 通过字节流读取已保存的场景配置数据
    /// </summary>
    /// <param name="name">文件名</param>
    /// <param name="data"> 场景数据</param>
    /// <returns>数据是否完整的载入</returns>
    public bool loadConfigData(string name,byte[] data)
    {
        BinaryReader br = new BinaryReader(new MemoryStream(data));
        // The "[SCEN]" tag written first by saveConfigData is checked before anything else is
        // read. Data with another tag logs a warning and loads nothing.
        string tag = br.ReadString();
        bool ret = false;
        if (tag == "[SCEN]")
        {
            ret = _loadConfigData(br);
        }
        else
        {
            ret = false;
            Debug.LogWarning("Bad SceneData! :" + name);
        }
        br.Close();

        return ret;
    }

    /// <summary>
    /// 保存场景配置信息
    /// </summary>
    /// <param name="path">文件夹路径</param>
    public void saveConfigData(string path)
    {
        // The folder path is joined directly to the object name, so it must end with a separator.
        // FileMode.Create replaces any existing file.
        FileStream fs = new FileStream(path + this.name + ".scene", FileMode.Create);
        BinaryWriter bw = new BinaryWriter(fs);
        // Write order: tag, name, id, display name, extra light data, collider size x/y, offset
        // x/y, gateway, part count, parts. _loadConfigData reads the same sequence after the tag.
        bw.Write("[SCEN]");
        bw.Write(this.name);//场景名字与对象名字相同
        bw.Write(this.sceneID);//场景id
        bw.Write(this.sceneName);//场景显示名称
        bw.Write(_saveExtData());//留作他用的额外数据
        bw.Write(m_bc.size.x);
        bw.Write(m_bc.size.y);
        bw.Write(m_bc.offset.x);
        bw.Write(m_bc.offset.y);
        // _loadConfigData reads an int partId before calling the gateway's loadData, so what
        // Gateway.saveData writes has to begin with that int.
        m_gateway.saveData(bw);

        bw.Write(m_partsConfigData.Count);
        foreach (Part.BaseData part in m_partsConfigData)
        {
            part.save(bw);
        }

        bw.Close();
        fs.Close();
        fs.Dispose();
    }

    /// <summary>
    /// 载入场景配置信息
    /// </summary>
    /// <param name="br">载入的数据流</param>
    bool _loadConfigData(BinaryReader br)
    {
        // Any exception while reading logs an error and returns false. Fields already read, the
        // created gateway and any parts already appended stay as they are.
        try
        {
            //场景名称 就是GameObjet的名字
            this.name = br.ReadString();
            //场景ID
            this.sceneID = br.ReadInt32();
            this.sceneName = br.ReadString();
            _loadExtData(br);
            //碰撞体积
            Vector2 v2 = new Vector2();
            v2.x = br.ReadSingle();
            v2.y = br.ReadSingle();
            m_bc.size = v2;
            v2.x = br.ReadSingle();
            v2.y = br.ReadSingle();
            m_bc.offset = v2;
            //门户
            m_gateway = (PrefabFactory.instance.createPart(-1) as Gateway);
            m_gateway.partId = br.ReadInt32();
            m_gateway.loadData(br);
            m_gateway.transform.parent = this.transform;
            //零件数量
            int partNum = br.ReadInt32();
            //零件基础数据
            for (int i = 0; i < partNum; ++i)
            {
                // Config entries are appended, so loading into a scene that still holds earlier
                // config data adds to it.
                Part.BaseData partData = new Part.BaseData();
                partData.load(br);
                m_partsConfigData.Add(partData);
            }
        }
        catch
        {
            Debug.LogError("Bad PartsConfigData! :" + this.name);
            return false;
        }
        return true;
    }

    /// <summary>
    /// load场景内创建Part的方法
    /// </summary>
    /// <param name="part">创建的part</param>
    /// <param name="bd">有效的配置数据</param>
    void _onPartLoad(Part part, Part.BaseData bd = null)
    {
        // Parenting comes first so every part sits under the scene. With bd given, the saved
        // config is applied; with bd null (editor scan), the part keeps its current state.
        part.transform.parent = this.transform;
        switch (part.type)
        {
            case Part.Type.ROAD:
                {
                    Road road = part as Road;
                    if (bd != null)
                    {
                        road.loadData(bd);
                    }
                    m_roads.Add(road);
                }
                break;
            case Part.Type.STAIR:
                {
                    Stair stair = part as Stair;
                    if (bd != null)
                    {
                        stair.loadData(bd);
                    }
                    m_stairs.Add(stair);
                }
                break;
            case Part.Type.DOOR:
                {
                    Door door = part as Door;
                    if (bd != null)
                    {
                        door.loadData(bd);
                    }
                    m_doors.Add(door);
                }
                break;
            case Part.Type.CHARACTER:
                {
                    Player character = part as Player;
                    if (bd != null)
                    {
                        character.loadData(bd);
                    }
                    m_characters.Add(character);
                }
                break;
            case Part.Type.GOODS:
                {
                    Goods goods = part as Goods;
                    if (bd != null)
                    {
                        goods.loadData(bd);
                    }
                    m_goods.Add(goods);
                }
                break;
            case Part.Type.PLACE:
                {
                    Place place = part as Place;
                    if (bd != null)
                    {
                        place.loadData(bd);
                    }
                    m_places.Add(place);
                }
                break;
            case Part.Type.GATE:
                {
                    Gate gate = part as Gate;
                    if (bd != null)
                    {
                        gate.loadData(bd);
                    }
                    m_gates.Add(gate);
                }
                break;

            // The gateway is stored but returns before the m_allParts.Add below, so clearAllData
            // does not destroy it.
            case Part.Type.GATEWAY:
                {
                    m_gateway = part as Gateway;
                    if (bd != null)
                    {
                        m_gateway.loadData(bd);
                    }
                    return;
                }
            case Part.Type.BACKGROUND:
                {
                    Background bkg = part as Background;
                    if (bd != null)
                    {
                        bkg.loadData(bd);
                    }
                    m_bkgs.Add(bkg);
                }
                break;
        }
        // Part types outside the cases above still end up here, but in no typed list.
        m_allParts.Add(part);
    }

    void _buildGoodsExSaveData()
    {
        // Rebuilt from scratch before each save, so a goods whose state has returned to its
        // defaults gets no entry.
        m_goodsExSaveData.Clear();
        GoodsExSaveData goodsSaveData = null;
        foreach (Goods goods in m_goods)
        {
            // Within one goods, the first check that fires creates the entry and sets
            // goodsSaveData. Later checks find the key present and write through the same
            // goodsSaveData.
            if (goods.useCondition != 0)
            {
                if (!m_goodsExSaveData.ContainsKey(goods.uId))
                {
                    m_goodsExSaveData[goods.uId] = new GoodsExSaveData();
                    goodsSaveData = m_goodsExSaveData[goods.uId];
                }
                goodsSaveData.condition = goods.useCondition;
            }
            if (goods.useConditionWord != string.Empty)
            {
                if (!m_goodsExSaveData.ContainsKey(goods.uId))
                {
                    m_goodsExSaveData[goods.uId] = new GoodsExSaveData();
                    goodsSaveData = m_goodsExSaveData[goods.uId];
                }
                goodsSaveData.condWord = goods.useConditionWord;
            }
            if (goods.tempAddActPartList.Count > 0)
            {
                if (!m_goodsExSaveData.ContainsKey(goods.uId))
                {
                    m_goodsExSaveData[goods.uId] = new GoodsExSaveData();
                    goodsSaveData = m_goodsExSaveData[goods.uId];
                }
                // The lists are copied into new lists, so later changes to the goods' temporary
                // lists do not alter what is saved.
                goodsSaveData.addActPartList = new List<Goods.ActPart>();
                goodsSaveData.addActPartList.AddRange(goods.tempAddActPartList);
            }
            if (goods.tempRemoveActList.Count > 0)
            {
                if (!m_goodsExSaveData.ContainsKey(goods.uId))
                {
                    m_goodsExSaveData[goods.uId] = new GoodsExSaveData();
                    goodsSaveData = m_goodsExSaveData[goods.uId];
                }
                goodsSaveData.removeActList = new List<string>();
                goodsSaveData.removeActList.AddRange(goods.tempRemoveActList);
            }

            if (goods.goodsPack.itemList.Count > 0)
            {
                if (!m_goodsExSaveData.ContainsKey(goods.uId))
                {
                    m_goodsExSaveData[goods.uId] = new GoodsExSaveData();
                    goodsSaveData = m_goodsExSaveData[goods.uId];
                }
                // The pack is turned into save records through the pack's own createSaveData.
                goodsSaveData.itemDatas = goods.goodsPack.createSaveData();
            }

            if (goods.features.Count> 0)
            {
                if (!m_goodsExSaveData.ContainsKey(goods.uId))
                {
                    m_goodsExSaveData[goods.uId] = new GoodsExSaveData();
                    goodsSaveData = m_goodsExSaveData[goods.uId];
                }
                goodsSaveData.featureDict = new Dictionary<string, int>();
                foreach (Feature f in goods.features)
                {
                    // The dictionary indexer keeps one level per feature id; if ids repeat, the
                    // last level wins.
                    goodsSaveData.featureDict[f.id] = f.level;
                }
            }
        }
    }

    public void binary_save(BinaryWriter bw)
    {
        // Layout: light state string, item count, then for each scene item its x/y/z and its item
        // data, then the goods-state count and (uId, GoodsExSaveData) pairs. binary_load reads the
        // same order.
        bw.Write(m_lightManager.powerOnLightData);
        bw.Write(goodsPack.itemList.Count);
        foreach (ItemGoods ig in goodsPack.itemList)
        {
            Vector3 vec = ig.transform.localPosition;
            bw.Write(vec.x);
            bw.Write(vec.y);
            bw.Write(vec.z);
            ItemGoods.ItemSaveData data = new ItemGoods.ItemSaveData(ig);
            data.binary_save(bw);
        }
        // The goods state is rebuilt from the live goods just before writing, so the saved entries
        // match the scene at save time.
        _buildGoodsExSaveData();
        bw.Write(m_goodsExSaveData.Count);
        foreach (var kvp in m_goodsExSaveData)
        {
            bw.Write(kvp.Key);
            kvp.Value.binary_save(bw);
        }
    }//存档
    public void binary_load(BinaryReader br)
    {
        // Only fills the pending save data; buildScene and onGameStart apply it later. Both
        // collections are appended to, and Dictionary.Add throws on a repeated uId, so
        // clearAllData must run between two loads into the same scene.
        m_powerOnLightData = br.ReadString();
        int itemNum = br.ReadInt32();
        for (int i = 0; i < itemNum;i++ )
        {
            ScenePackSaveData scenePackSaveData = new ScenePackSaveData();
            scenePackSaveData.pos.x = br.ReadSingle();
            scenePackSaveData.pos.y = br.ReadSingle();
            scenePackSaveData.pos.z = br.ReadSingle();
            scenePackSaveData.itemSaveData.binary_load(br);
            m_scenePackSaveData.Add(scenePackSaveData);
        }
        int goodsCount = br.ReadInt32();
        for (int i = 0; i < goodsCount;i++ )
        {
            m_goodsExSaveData.Add(br.ReadInt32(), new GoodsExSaveData().binary_load(br));
        }
    }//读档

    public void xml_save(XmlTextWriter xWriter)
    {
        // Element order: sceneLightData, then scenePackData with its items, then goodsExData with
        // one goods element per uId. xml_load walks the elements in exactly this order.
        xWriter.WriteStartElement("sceneLightData");
        xWriter.WriteAttributeString("groups", m_lightManager.powerOnLightData);
        xWriter.WriteEndElement();

        xWriter.WriteStartElement("scenePackData");
        xWriter.WriteAttributeString("num", goodsPack.itemList.Count.ToString());
        foreach (ItemGoods ig in goodsPack.itemList)
        {

            // Each item element carries its position as x/y/z attributes, and ItemSaveData then
            // writes its own content inside the same element.
            xWriter.WriteStartElement("item");
            Vector3 vec = ig.transform.localPosition;
            xWriter.WriteAttributeString("x", vec.x.ToString());
            xWriter.WriteAttributeString("y", vec.y.ToString());
            xWriter.WriteAttributeString("z", vec.z.ToString());
            ItemGoods.ItemSaveData data = new ItemGoods.ItemSaveData(ig);
            data.xml_save(xWriter);
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        // Rebuilt here too, so xml_save and binary_save each capture the current goods state on
        // their own.
        _buildGoodsExSaveData();
        xWriter.WriteStartElement("goodsExData");
        xWriter.WriteAttributeString("num", m_goodsExSaveData.Count.ToString());
        foreach (int uId in m_goodsExSaveData.Keys)
        {
            xWriter.WriteStartElement("goods");
            xWriter.WriteAttributeString("uId", uId.ToString());
            GoodsExSaveData goodsSaveData = m_goodsExSaveData[uId];
            // Each part of a goods entry is written only when set: non-zero condition, non-empty
            // word, non-null lists. xml_load then leaves the missing parts at their defaults.
            if (goodsSaveData.condition != 0)
            {
                xWriter.WriteStartElement("condition");
                xWriter.WriteAttributeString("id", goodsSaveData.condition.ToString());
                xWriter.WriteEndElement();
            }

            if (goodsSaveData.condWord != string.Empty)
            {
                xWriter.WriteStartElement("condWord");
                xWriter.WriteAttributeString("word", goodsSaveData.condWord);
                xWriter.WriteEndElement();
            }

            if (goodsSaveData.addActPartList != null)
            {
                xWriter.WriteStartElement("addActList");
                xWriter.WriteAttributeString("num", goodsSaveData.addActPartList.Count.ToString());
                foreach (Goods.ActPart actPart in goodsSaveData.addActPartList)
                {
                    xWriter.WriteStartElement("action");
                    xWriter.WriteAttributeString("id", actPart.actionId);
                    xWriter.WriteAttributeString("cond", actPart.condition.ToString());
                    xWriter.WriteAttributeString("hard", actPart.hardAct.ToString());
                    xWriter.WriteAttributeString("word", actPart.word);
                    xWriter.WriteAttributeString("consume", actPart.consume);
                    xWriter.WriteAttributeString("consumeWord", actPart.consumeWord);
                    xWriter.WriteAttributeString("delayTime", actPart.delayTime.ToString());
                    xWriter.WriteEndElement();
                }
                xWriter.WriteEndElement();
            }
            if (goodsSaveData.removeActList != null)
            {
                xWriter.WriteStartElement("removeActList");
                xWriter.WriteAttributeString("num", goodsSaveData.removeActList.Count.ToString());
                foreach (string actId in goodsSaveData.removeActList)
                {
                    xWriter.WriteStartElement("action");
                    xWriter.WriteAttributeString("id", actId);
                    xWriter.WriteEndElement();
                }
                xWriter.WriteEndElement();
            }

            if (goodsSaveData.itemDatas != null)
            {
                xWriter.WriteStartElement("itemData");
                xWriter.WriteAttributeString("num", goodsSaveData.itemDatas.Count.ToString());
                foreach (var itemData in goodsSaveData.itemDatas)
                {
                    xWriter.WriteStartElement("item");
                    itemData.xml_save(xWriter);
                    xWriter.WriteEndElement();
                }
                xWriter.WriteEndElement();
            }
            if (goodsSaveData.featureDict != null)
            {
                xWriter.WriteStartElement("featureList");
                xWriter.WriteAttributeString("num",goodsSaveData.featureDict.Count.ToString());
                foreach (var kvp in goodsSaveData.featureDict)
                {
                    xWriter.WriteStartElement("feature");
                    xWriter.WriteAttributeString("id", kvp.Key);
                    xWriter.WriteAttributeString("lv", kvp.Value.ToString());
                    xWriter.WriteEndElement();
                }
                xWriter.WriteEndElement();
            }
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();
    }

    public void xml_load(XmlReader xReader)
    {
        // Skips ahead to the next element, which here is sceneLightData with its groups attribute.
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        m_powerOnLightData = xReader.GetAttribute("groups");
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        // The num attribute of scenePackData sets how many item elements follow.
        int itemNum = Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < itemNum; i++)
        {
            do
            {
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);
            // The item element's x/y/z become the stored position before ItemSaveData reads the
            // rest of the element from the same reader.
            ScenePackSaveData scenePackSaveData = new ScenePackSaveData();
            scenePackSaveData.pos.x = Convert.ToSingle(xReader.GetAttribute("x"));
            scenePackSaveData.pos.y = Convert.ToSingle(xReader.GetAttribute("y"));
            scenePackSaveData.pos.z = Convert.ToSingle(xReader.GetAttribute("z"));
            scenePackSaveData.itemSaveData.xml_load(xReader);
            m_scenePackSaveData.Add(scenePackSaveData);
        }

        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);
        // Reuses itemNum as the number of goods entries in goodsExData.
        itemNum = Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < itemNum; i++)
        {
            do
            {
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);
            int uId = Convert.ToInt32(xReader.GetAttribute("uId"));
            // Unlike binary_load's Add, the indexer here replaces an entry with the same uId
            // instead of throwing.
            m_goodsExSaveData[uId] = new GoodsExSaveData();
            GoodsExSaveData goodsSaveData = m_goodsExSaveData[uId];
            // Reads the children of one goods element until its own end tag. End tags of nested
            // lists such as addActList are passed over with continue.
            while (true)
            {
                do
                {
                    xReader.Read();
                } while (xReader.NodeType != XmlNodeType.Element && xReader.NodeType != XmlNodeType.EndElement);
                if (xReader.NodeType == XmlNodeType.EndElement)
                {
                    if (xReader.Name == "goods")
                    {
                        break;
                    }
                    continue;
                }
                switch (xReader.Name)
                {
                    case "condition":
                        {
                            goodsSaveData.condition = Convert.ToInt32(xReader.GetAttribute("id"));
                        }
                        break;
                    case "condWord":
                        {
                            goodsSaveData.condWord = xReader.GetAttribute("word");
                        }
                        break;
                    case "addActList":
                        {
                            goodsSaveData.addActPartList = new List<Goods.ActPart>();
                            int len = Convert.ToInt32(xReader.GetAttribute("num"));
                            // Each list reads exactly num following elements, so the num attribute
                            // must match the number of children written.
                            for (int j = 0; j < len; ++j)
                            {
                                do
                                {
                                    xReader.Read();
                                } while (xReader.NodeType != XmlNodeType.Element);
                                string actId = xReader.GetAttribute("id");
                                // int.Parse, Boolean.Parse and double.Parse throw on missing or
                                // malformed attributes, and nothing here catches them.
                                int cond = int.Parse(xReader.GetAttribute("cond"));
                                bool hard = Boolean.Parse(xReader.GetAttribute("hard"));
                                string word = xReader.GetAttribute("word");
                                string consume = xReader.GetAttribute("consume");
                                string consumeWord = xReader.GetAttribute("consumeWord");
                                double delayTime = double.Parse(xReader.GetAttribute("delayTime"));
                                goodsSaveData.addActPartList.Add(new Goods.ActPart(actId, cond, hard, word, consume, consumeWord, delayTime));
                            }
                        }
                        break;
                    case "removeActList":
                        {
                            goodsSaveData.removeActList = new List<string>();
                            int len = Convert.ToInt32(xReader.GetAttribute("num"));
                            for (int j = 0; j < len; ++j)
                            {
                                do
                                {
                                    xReader.Read();
                                } while (xReader.NodeType != XmlNodeType.Element);
                                string actId = xReader.GetAttribute("id");
                                goodsSaveData.removeActList.Add(actId);
                            }
                        }
                        break;
                    case "itemData":
                        {
                            goodsSaveData.itemDatas = new List<ItemGoods.ItemSaveData>();
                            int len = Convert.ToInt32(xReader.GetAttribute("num"));
                            for (int j = 0; j < len; ++j)
                            {
                                do
                                {
                                    xReader.Read();
                                } while (xReader.NodeType != XmlNodeType.Element);
                                ItemGoods.ItemSaveData itemData = new ItemGoods.ItemSaveData();
                                itemData.xml_load(xReader);
                                goodsSaveData.itemDatas.Add(itemData);
                            }
                        }
                        break;
                    case "featureList":
                        {
                            goodsSaveData.featureDict = new Dictionary<string, int>();
                            int len = int.Parse(xReader.GetAttribute("num"));
                            for (int j = 0; j < len; ++j)
                            {
                                do
                                {
                                    xReader.Read();
                                } while (xReader.NodeType != XmlNodeType.Element);
                                // The indexer keeps the last level for a repeated feature id.
                                goodsSaveData.featureDict[xReader.GetAttribute("id")] = int.Parse(xReader.GetAttribute("lv")); 
                            }
                        }
                        break;
                }
            }
        }
    }


    #region Implement ILogicObject

    /// <summary>
    /// Shown as the title of the index node that createIndexNode builds.
    /// </summary>
    public string titleName { get { return "场景"; } }

    /// <summary>
    /// 创建并返回节点
    /// </summary>
    /// <returns></returns>
    public GameLogic.IndexNode<GameLogic.ILogicObject> createIndexNode()
    {
        return new GameLogic.IndexNode<GameLogic.ILogicObject>(titleName, this);
    }

    /// <summary>
    /// Both properties return the static dictionaries, so every scene shares one set of conditions
    /// and functions. Each lambda reaches its scene by casting the target.
    /// </summary>
    public Dictionary<string, GameLogic.ConditionData> conditionDict { get { return _condDict; } }
    public Dictionary<string, GameLogic.FunctionData> functionDict { get { return _funcDict; } }

    #endregion

    //条件表达式字典 静态实例化
    public static Dictionary<string, GameLogic.ConditionData> _condDict = new Dictionary<string, GameLogic.ConditionData>()
    {
        {NAME_COND_ID,new GameLogic.ConditionData(NAME_COND_ID,GameLogic.ValueArgs.Type.BOOL,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.Scene },
            (target,args)=>
            {
                // True when the scene's id equals the index argument.
                return ((target as GameScene).sceneID == args.index);
            })},
        {NAME_COND_NotID,new GameLogic.ConditionData(NAME_COND_NotID,GameLogic.ValueArgs.Type.BOOL,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.Scene },
            (target,args)=>
            {
                // The exact negation of the ID condition above.
                return !((target as GameScene).sceneID == args.index);
            })},
        {NAME_COND_HaveGoods,new GameLogic.ConditionData(NAME_COND_HaveGoods,GameLogic.ValueArgs.Type.BOOL,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.Goods },
            (target,args)=>
            {
                // The index argument is matched against goods partId through haveGodds.
                return (target as GameScene).haveGodds(args.index);
            })},
        {NAME_COND_HaveGoodsClass,new GameLogic.ConditionData(NAME_COND_HaveGoodsClass,GameLogic.ValueArgs.Type.BOOL,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass },
            (target,args)=>
            {
                return (target as GameScene).haveGoddsWithClass(args.index);
            },"拥有[0]类物品")},
        {NAME_COND_HaveAction,new GameLogic.ConditionData(NAME_COND_HaveAction,GameLogic.ValueArgs.Type.BOOL,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.Action },
            (target,args)=>
            {
                // The integer argument is turned into a string because action ids are strings.
                return (target as GameScene).haveAction(args.index.ToString());
            })},
        {NAME_COND_HaveActionClass,new GameLogic.ConditionData(NAME_COND_HaveActionClass,GameLogic.ValueArgs.Type.BOOL,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.ActionClass },
            (target,args)=>
            {
                // The class id goes to each goods' haveActionClass.
                return (target as GameScene).haveActionWithClass(args.index);
            },"拥有[0]类行为")}
    };

    //功能表达式字典 静态实例化
    public static Dictionary<string, GameLogic.FunctionData> _funcDict = new Dictionary<string, GameLogic.FunctionData>()
    {
        {NAME_FUNC_AddGoods,new GameLogic.FunctionData(NAME_FUNC_AddGoods,GameLogic.ValueArgs.Type.HANDLE,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Item },
            (target,args,count,buf)=>
            {
                (target as GameScene).createTempGoods(args.index, (int)args.valueList[0],args.valueList[1].ToString());
                // Returns true even when the call above found no goods or no item. args.index is
                // the class, valueList[0] the goods index, valueList[1] the item id, and the level
                // defaults to 0.
                return true;
            },"物件([0])([1])添加道具[2]")},
        {NAME_FUNC_RemoveGoods,new GameLogic.FunctionData(NAME_FUNC_RemoveGoods,GameLogic.ValueArgs.Type.HANDLE,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Item },
            (target,args,count,buf)=>
            {
                (target as GameScene).destroyTempGoods(args.index, (int)args.valueList[0],args.valueList[1].ToString());
                // Reports success whether or not a goods matched; destroyTempGoods affects only
                // the first match.
                return true;
            },"物件([0])([1])移除道具[2]")},
        {NAME_FUNC_AddGoodsCondition,new GameLogic.FunctionData(NAME_FUNC_AddGoodsCondition,GameLogic.ValueArgs.Type.HANDLE,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Condition },
            (target,args,count,buf)=>
            {
                (target as GameScene).addTempCondition(args.index, (int)args.valueList[0],(int)args.valueList[1],string.Empty);
                // Applies the condition from valueList[1] with an empty word to every matching
                // goods and always returns true.
                return true;
            },"物件([0])([1])添加条件[2]")},
        {NAME_FUNC_RemoveGoodsCondition,new GameLogic.FunctionData(NAME_FUNC_RemoveGoodsCondition,GameLogic.ValueArgs.Type.HANDLE,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Condition },
            (target,args,count,buf)=>
            {
                (target as GameScene).removeTempCondition(args.index, (int)args.valueList[0],(int)args.valueList[1]);
                // valueList[1] is passed along, but the goods end up with condition 0 and an empty
                // word whatever it holds.
                return true;
            },"物件([0])([1])移除条件[2]")},
        {NAME_FUNC_AddGoodsAction,new GameLogic.FunctionData(NAME_FUNC_AddGoodsAction,GameLogic.ValueArgs.Type.HANDLE,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Action },
            (target,args,count,buf)=>
            {
                (target as GameScene).addAction(args.index, (int)args.valueList[0],args.valueList[1].ToString());
                // Adds the action with addAction's defaults (condition 0, not hard, empty texts,
                // no delay) and returns true whether or not any goods matched.
                return true;
            },"物件([0])([1])添加行为[2]")},
        {NAME_FUNC_RemoveGoodsAction,new GameLogic.FunctionData(NAME_FUNC_RemoveGoodsAction,GameLogic.ValueArgs.Type.HANDLE,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Action },
            (target,args,count,buf)=>
            {
                (target as GameScene).removeAction(args.index, (int)args.valueList[0],args.valueList[1].ToString());
                // Removes the action from every matching goods and always reports success.
                return true;
            },"物件([0])([1])移除行为[2]")},
        {NAME_FUNC_AddGoodsFeature,new GameLogic.FunctionData(NAME_FUNC_AddGoodsFeature,GameLogic.ValueArgs.Type.StringArray,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Feature,GameLogic.ArgsInputType.Int},
            (target, args, count, buf) =>
            {
                // Unlike the HANDLE entries, the arguments arrive as strings and are parsed here,
                // and the result is addFeature's own. Non-numeric class, index or level text makes
                // int.Parse throw.
                return (target as GameScene).addFeature(int.Parse(args.strList[0]), int.Parse(args.strList[1]), args.strList[2], int.Parse(args.strList[3]));
            },"物件([0])([1])增加[3]级特性[2]")},
        {NAME_FUNC_RemoveGoodsFeature,new GameLogic.FunctionData(NAME_FUNC_RemoveGoodsFeature,GameLogic.ValueArgs.Type.StringArray,new List<GameLogic.ArgsInputType>(){GameLogic.ArgsInputType.GoodsClass,GameLogic.ArgsInputType.GoodsIndex,GameLogic.ArgsInputType.Feature},
            (target, args, count, buf) =>
            {
                // Parses class and index from strings and returns whether removeFeature succeeded
                // on the first matching goods.
                return (target as GameScene).removeFeature(int.Parse(args.strList[0]),int.Parse(args.strList[1]),args.strList[2]);
            },"物件([0])([1])移除特性[2]")}
    };
}
