/*
 * Restocks shop goods containers from the shop table, keeping one ShopInfo per table row; each
 * ShopInfo finds its container in the scene by scene id, class id and index. The manager's
 * lifecycle methods pass each call on to every ShopInfo in list order. A restock clears the
 * container and queues one creation for each fixed item plus a random-size share of the random
 * list. onUpdate then drains that queue one item per ten calls. Saving and loading keep only each
 * shop's restock timer, matched by position, so loading relies on init having built the same list
 * in the same order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

public class ShopCommodityManager
{
    /// <summary>
    /// Restock state for one shop. Static fields come from the shop table in init. randomTimer is
    /// the only field saved; the creation queue and its cooldown live in memory only.
    /// </summary>
    public class ShopInfo
    {
        // 静态数据
        public int sceneId;                                     // 场景id
        public int classId;                                     // 建筑id
        public int index;                                       // 建筑物品列表id
        public int randomComNumMin;                             // 商品数量的随机范围
        public int randomComNumMax;
        public int randomComUpdateTimeMin;                      // 商品更新数据的随机时间，单位：秒
        public int randomComUpdateTimeMax;
        /// <summary>
        /// onHourChanged restocks when the current season and hour match any pair in this list.
        /// </summary>
        public List<CommodityUpdateTime> randomComInnateUpdateTimeList = new List<CommodityUpdateTime>();     // 更新商品的游戏内时间
        public List<ItemGoods.ItemLevelData> innateCommodityList = new List<ItemGoods.ItemLevelData>();       // 固定商品
        public List<ItemGoods.ItemLevelData> randomCommodityList = new List<ItemGoods.ItemLevelData>();       // 行商品配置
        // 动态数据
        public float randomTimer;                               // 行商品随机计时器
        private int m_createFlagCount;                          // 创建物品情况标记，防止瞬间创建过多带来的gc问题
        // 临时变量
        struct CreateEntry
        {
            public bool innate;
            public ItemData data;
            public int level;
            public Goods target;
            public CreateEntry(Goods target, ItemData data, int lv, bool innate)
            {
                this.target = target;
                this.data = data;
                level = lv;
                this.innate = innate;
            }
            /// <summary>
            /// Marks the created item through innateCommodity, which keeps fixed items apart from
            /// random ones.
            /// </summary>
            public void create()
            {
                target.goodsPack.create(data, level, true).innateCommodity = innate;
            }
        }
        private Queue<CreateEntry> m_createQueue = new Queue<CreateEntry>();
        // 成员方法
        public void onGameStart(bool isNewGame)
        {
            if (isNewGame)
                updateRandomComList();
        }
        /// <summary>
        /// Creates at most one queued item per ten calls. A creation sets the cooldown to 10 and
        /// the same call lowers it to 9, so the next creation comes on the eleventh call.
        /// </summary>
        public void onUpdate(float deltaTime)
        {
            if (m_createFlagCount == 0 && m_createQueue.Count > 0)
            {
                m_createFlagCount = 10;
                m_createQueue.Dequeue().create();
            }
            if (m_createFlagCount > 0)
                m_createFlagCount--;
        }
        /// <summary>
        /// Compares only the current season and hour. The break keeps it to at most one restock per
        /// call, even when several entries match.
        /// </summary>
        public void onHourChanged(int addHour)
        {
            if (randomComInnateUpdateTimeList.Count > 0 && randomCommodityList.Count > 0)
            {
                var wMgr = GameWorldManager.instance;
                foreach (var e in randomComInnateUpdateTimeList)
                {
                    if (wMgr.gameTime.season == e.season && wMgr.gameTime.hour == e.hour)
                    {
                        updateRandomComList();
                        break;
                    }
                }
            }
        }
        public void onGameTimeUpdate(float gameDeltaTime)
        {
            // A zero maximum time or an empty random list turns timed restocking off. When the
            // timer reaches zero, updateRandomComList rolls a new timer.
            if (randomComUpdateTimeMax > 0 && randomCommodityList.Count > 0)
            {
                if ((randomTimer -= gameDeltaTime) <= 0)
                    updateRandomComList();
            }
        }
        /// <summary>
        /// Clears the container and any pending creations, then queues every fixed item. After that
        /// it queues the first count entries of the list returned by RandomList. When the container
        /// isn't found it returns before resetting the timer, so a timed shop tries again on each
        /// later game-time update.
        /// </summary>
        public void updateRandomComList()
        {
            var sMgr = GameWorldManager.instance.sceneManager;
            var goods = sMgr.findGoods(sceneId, classId, index);
            if (goods == null) return;

            // The int overload of Random.Range excludes the maximum, so 300 and 600 yield 300 to
            // 599.
            randomTimer = UnityEngine.Random.Range(randomComUpdateTimeMin, randomComUpdateTimeMax);

            goods.goodsPack.clear();        // 商品列表清除
            m_createQueue.Clear();

            foreach (var d in innateCommodityList)
                m_createQueue.Enqueue(new CreateEntry(goods, d.data, d.level, true));
            var lst = randomCommodityList.RandomList<ItemGoods.ItemLevelData>();
            // Adding 1 makes the maximum reachable: min 2 and max 4 yield 2, 3 or 4 items.
            int count = UnityEngine.Random.Range(randomComNumMin, randomComNumMax + 1);
            for (int i = 0; i < count; ++i)
            {
                var d = lst[i];
                m_createQueue.Enqueue(new CreateEntry(goods, d.data, d.level, false));
            }

            // Starts the cooldown, so the first queued item is created ten onUpdate calls later
            // rather than in the same frame.
            m_createFlagCount = 10;
        }
        // 存档读档
        public void xml_save(XmlTextWriter xWriter)
        {
            xWriter.WriteAttributeString("timer", randomTimer.ToString());
        }
        public void xml_load(XmlReader xReader)
        {
            randomTimer = float.Parse(xReader.GetAttribute("timer"));
        }
    }
    public class CommodityUpdateTime
    {
        public int season;
        public int hour;
        public CommodityUpdateTime(int season, int hour)
        {
            this.season = season;
            this.hour = hour;
        }
    }
    /// <summary>
    /// Lazily created singleton; the private constructor stops other code from making a second
    /// instance.
    /// </summary>
    private static ShopCommodityManager m_instance;
    List<ShopInfo> m_shopInfoList = new List<ShopInfo>();
    private ShopCommodityManager() { }
    public static ShopCommodityManager instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new ShopCommodityManager();
            return m_instance;
        }
    }
    /// <summary>
    /// Builds one ShopInfo per shop table row and returns with no shops if the table isn't loaded.
    /// Update times are parsed only when the row has random items, because restocks by time only
    /// matter for the random part.
    /// </summary>
    public void init()
    {
        var dic = TableDataManager<TBL_Shop>.instance.getTbls();
        if (dic == null) return;
        var sMgr = GameWorldManager.instance.sceneManager;
        foreach (var tbl in dic.Values)
        {
            var info = new ShopInfo();

            info.sceneId = tbl.SceneId;
            info.classId = tbl.GoodsClass;
            info.index = tbl.Index;
            info.randomComNumMin = tbl.MinClassNum;
            info.randomComNumMax = tbl.MaxClassNum;
            // Table values are multiplied by 60 to give the seconds that the field comments
            // describe.
            info.randomComUpdateTimeMin = tbl.RandomTimeMin * 60;
            info.randomComUpdateTimeMax = tbl.RandomTimeMax * 60;

            var factory = ItemFactory.instance;
            if (tbl.CertainItem != string.Empty)
                _buildCommodityList(tbl.CertainItem, ref info.innateCommodityList);
            if (tbl.RandomItem != string.Empty)
            {
                _buildCommodityList(tbl.RandomItem, ref info.randomCommodityList);
                if (tbl.CertainTime != string.Empty)
                    _buildUpdateTimeList(tbl.CertainTime, ref info.randomComInnateUpdateTimeList);
            }
            m_shopInfoList.Add(info);
        }
    }
    public void onGameStart(bool isNewGame)
    {
        foreach (var sh in m_shopInfoList)
            sh.onGameStart(isNewGame);
    }
    public void onUpdate(float deltaTime)
    {
        for (int i = 0; i < m_shopInfoList.Count; ++i)
            m_shopInfoList[i].onUpdate(deltaTime);
    }
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        for (int i = 0; i < m_shopInfoList.Count; ++i)
            m_shopInfoList[i].onGameTimeUpdate(gameDeltaTime);
    }
    public void onHourChanged(int addHour)
    {
        for (int i = 0; i < m_shopInfoList.Count; ++i)
            m_shopInfoList[i].onHourChanged(addHour);
    }
    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteAttributeString("num", m_shopInfoList.Count.ToString());
        foreach (var sInfo in m_shopInfoList)
        {
            xWriter.WriteStartElement("shopInfo");

            sInfo.xml_save(xWriter);

            xWriter.WriteEndElement();
        }
    }
    /// <summary>
    /// Loads timers by position, so the saved num must not exceed the number of shops init built,
    /// and the rows must be in the order they were saved in.
    /// </summary>
    public void xml_load(XmlReader xReader)
    {
        int count = int.Parse(xReader.GetAttribute("num"));
        for (int i = 0; i < count; ++i)
        {
            xReader.xmlReadToNextElement();
            m_shopInfoList[i].xml_load(xReader);
        }
    }
    /// <summary>
    /// Parses entries separated by ';', each an item id optionally followed by bracketed level
    /// indexes. For example "A[1,3];B" gives A at levels 2 and 6, then B at level 0, because each
    /// index is doubled. An unknown id skips its whole entry, and an unparsable index is logged and
    /// skipped.
    /// </summary>
    void _buildCommodityList(string tblComData, ref List<ItemGoods.ItemLevelData> res)
    {
        res.Clear();
        var factory = ItemFactory.instance;
        var arr = tblComData.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var str in arr)
        {
            var args = str.Split(new char[] { '[', ']', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var data = factory.getItemData(args[0]);
            if (data == null)
            {
                Debug.LogWarning("Not found ItemData !ID:" + args[0] + "/Shop.tbl/" + tblComData);
                continue;
            }
            if (args.Length == 1)
                res.Add(new ItemGoods.ItemLevelData(data, 0));
            else
            {
                for (int i = 1; i < args.Length; ++i)
                {
                    int lvIdx;
                    if (int.TryParse(args[i], out lvIdx))
                        res.Add(new ItemGoods.ItemLevelData(data, lvIdx * 2));
                    else
                        Debug.LogWarning("商店商品配置错误!:" + tblComData);
                }
            }
        }
    }
    /// <summary>
    /// Parses pairs such as "[2,8][3,20]" into season 1 hour 8 and season 2 hour 20; the table's
    /// season is one-based and is stored zero-based. A malformed pair makes Int32.Parse throw.
    /// </summary>
    void _buildUpdateTimeList(string tblTimeData, ref List<CommodityUpdateTime> res)
    {
        res.Clear();
        var arr = tblTimeData.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var s in arr)
        {
            var a = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            res.Add(new CommodityUpdateTime((Int32.Parse(a[0]) - 1), Int32.Parse(a[1])));
        }
    }
}
