/*
 * Models one in-game item that tracks usage rate, durability and remaining life time, and moves
 * between named states as those values cross thresholds defined in its ItemData. One of the init
 * overloads sets up the item, from a fresh template, from another item or from a save. That builds
 * the per-state feature lists and enters a state, which fills the action tables players use. Time
 * updates, action callbacks, feature edits and the value setters all end in updateState, which can
 * switch the state (recomputing extra cost and firing feature events) or destroy the item through
 * its owner pack. ItemSaveData snapshots the item and writes or reads it as binary or XML, field
 * order matching exactly between each pair.
 */
using GameLogic;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Acts as a scene part and as a usable target for characters. Most members assume one of the init
/// overloads has already run, since nearly everything reads m_itemData.
/// </summary>
public class ItemGoods : Part, ICharacterUseable
{
    public delegate void onDestroy(ItemGoods ig);
    public delegate void onUsageRateChanged(double val);
    public delegate void onDurabilityChanged(double val);
    public delegate void onLifeTimeChanged(double val);
    public delegate void onUseCountChanged(int val);
    public delegate void onActChanged(ItemGoods ig);
    public delegate void onFeatureChanged(ItemGoods ig, List<Feature> oldFeatures, List<Feature> newFeatures);

    /// <summary>
    /// Of these events, the shown code raises destroy (before the owner pack removes the item), the
    /// three value events (from the property setters, only when the stored value actually changes)
    /// and the feature event (from _onStateChangedUpdateFeatures).
    /// </summary>
    public event onDestroy onDestroyEvent;
    public event onUsageRateChanged onUsageRateChangedEvent;
    public event onDurabilityChanged onDurabilityChangedEvent;
    public event onLifeTimeChanged onLifeTimeChangedEvent;
    public event onUseCountChanged onUseCountChangedEvent;
    public event onActChanged onActChangedEvent;
    public event onFeatureChanged onFeatureChangedEvent;

    /// <summary>
    /// Threshold used by the usageRate and durability setters: any incoming value below it is
    /// stored as exactly 0, so tiny float leftovers such as 0.0004 count as empty.
    /// </summary>
    public const double ERROR_VALUE = 0.001;

    /// <summary>
    /// Plain snapshot of an item's persistent values. It is filled either from a live item via the
    /// constructor or from a stream via binary_load or xml_load, and then passed to ItemGoods.init
    /// to rebuild the item.
    /// </summary>
    public class ItemSaveData
    {
        public string itemId;
        public string state;
        public int level;
        public bool innate;
        public double durability;
        public double lifeTime;
        public double usageRate;
        public double extCost;
        public string extDesc;
        public bool complete;
        public bool maked;
        public GameItemMakeInfo makeInfo;
        /// <summary>
        /// Keyed by state index name ("default" or a state name); each entry lists the features of
        /// that state in order.
        /// </summary>
        public Dictionary<string, List<FeatureInfo>> featureDict = new Dictionary<string, List<FeatureInfo>>();

        /// <summary>
        /// Set only by the snapshot constructor; the save and load methods never read it.
        /// </summary>
        private ItemGoods m_ig;

        /// <summary>
        /// Minimal copy of one Feature (id, level, innate flag), enough for init to rebuild it with
        /// new Feature(id, level, innate).
        /// </summary>
        public class FeatureInfo
        {
            public string id;
            public int level;
            public bool innate;

            public FeatureInfo(string id, int lv, bool innate)
            {
                this.id = id;
                this.level = lv;
                this.innate = innate;
            }
        }

        /// <summary>
        /// Empty snapshot for the load path, used as new ItemSaveData().binary_load(br) or followed
        /// by xml_load.
        /// </summary>
        public ItemSaveData()
        {

        }

        /// <summary>
        /// Copies the item's current values. state comes from stateIndexName, so a stateless item
        /// saves an empty string, which init later turns back into a null state.
        /// </summary>
        public ItemSaveData(ItemGoods ig)
        {
            m_ig = ig;

            itemId = ig.itemId;
            state = ig.stateIndexName;
            level = ig.uLevel;
            innate = ig.innateCommodity;

            durability = ig.durability;
            lifeTime = ig.lifeTime;
            usageRate = ig.usageRate;

            extCost = ig.extCost;
            extDesc = ig.extDesc;

            complete = ig.complete;

            maked = ig.isMade;
            makeInfo = ig.makeInfo;

            // Each feature is copied into a new FeatureInfo, so later changes to the live item's
            // features do not alter this snapshot.
            foreach (var featurePair in ig.featureDict)
            {
                List<FeatureInfo> featureInfoList = new List<FeatureInfo>();
                featureDict[featurePair.Key] = featureInfoList;

                foreach (var f in featurePair.Value)
                {
                    featureInfoList.Add(new FeatureInfo(f.id, f.level, f.innate));
                }
            }
        }

        /// <summary>
        /// Writes the fixed fields in a set order, then an optional makeInfo, then the feature
        /// dictionary as counts followed by entries. binary_load must read in exactly this order.
        /// BinaryWriter.Write(string) throws on null, so itemId, state and extDesc must be non-null
        /// here.
        /// </summary>
        public void binary_save(BinaryWriter bw)
        {
            bw.Write(itemId);
            bw.Write(state);
            bw.Write(level);
            bw.Write(innate);

            bw.Write(durability);
            bw.Write(lifeTime);
            bw.Write(usageRate);

            bw.Write(extCost);
            bw.Write(extDesc);

            bw.Write(complete);

            bw.Write(maked);

            // A bool prefix marks whether makeInfo follows, so the reader knows whether to call
            // GameItemMakeInfo.binary_load.
            if (makeInfo != null)
            {
                bw.Write(true);
                makeInfo.binary_save(bw);
            }
            else
                bw.Write(false);

            // featureData
            bw.Write(featureDict.Count);
            // Layout per state: name, feature count, then id/level/innate for each feature.
            // Example: one "default" state with two features writes 1, "default", 2, then two
            // triples.
            foreach (var featurePair in featureDict)
            {
                bw.Write(featurePair.Key);
                bw.Write(featurePair.Value.Count);
                foreach (FeatureInfo fi in featurePair.Value)
                {
                    bw.Write(fi.id);
                    bw.Write(fi.level);
                    bw.Write(fi.innate);
                }
            }
        }

        /// <summary>
        /// Reverse of binary_save, returning this so it can be chained after the constructor. A
        /// stream written in another order or cut short will misread fields or throw at the end of
        /// the stream.
        /// </summary>
        public ItemSaveData binary_load(BinaryReader br)
        {
            itemId = br.ReadString();
            state = br.ReadString();
            level = br.ReadInt32();
            innate = br.ReadBoolean();

            durability = br.ReadDouble();
            lifeTime = br.ReadDouble();
            usageRate = br.ReadDouble();

            extCost = br.ReadDouble();
            extDesc = br.ReadString();

            complete = br.ReadBoolean();

            maked = br.ReadBoolean();

            // When the flag is false, makeInfo keeps whatever it held before, null on a fresh
            // instance.
            if (br.ReadBoolean())
            {
                makeInfo = new GameItemMakeInfo().binary_load(br);
            }

            // featureData
            int featureDictNum = br.ReadInt32();
            // The loop-local state holds the dictionary key and hides the state field inside this
            // loop; the field keeps the value read above.
            for (int i = 0; i < featureDictNum; i++)
            {
                string state = br.ReadString();
                List<FeatureInfo> featureInfoList = new List<FeatureInfo>();
                featureDict[state] = featureInfoList;

                int featureNum = br.ReadInt32();
                for (int j = 0; j < featureNum; j++)
                {
                    // C# evaluates arguments left to right, so the three reads consume id, level
                    // and innate in the order binary_save wrote them.
                    featureInfoList.Add(new FeatureInfo(br.ReadString(), br.ReadInt32(), br.ReadBoolean()));
                }
            }

            return this;
        }

        /// <summary>
        /// Writes the scalar fields as attributes of the element the caller already opened, then
        /// lets makeInfo write its part, then adds a nested featureDict element containing state
        /// elements, each holding feature elements. Attributes must go before any child element,
        /// which is why featureDict is started last.
        /// </summary>
        public void xml_save(XmlTextWriter xWriter)
        {
            xWriter.WriteAttributeString("id", itemId);
            xWriter.WriteAttributeString("state", state);
            xWriter.WriteAttributeString("level", level.ToString());
            xWriter.WriteAttributeString("innate", innate.ToString());

            xWriter.WriteAttributeString("durability", durability.ToString());
            xWriter.WriteAttributeString("lifeTime", lifeTime.ToString());
            xWriter.WriteAttributeString("usageRate", usageRate.ToString());

            xWriter.WriteAttributeString("extCost", extCost.ToString());
            xWriter.WriteAttributeString("extDesc", extDesc);

            xWriter.WriteAttributeString("complete", complete.ToString());
            xWriter.WriteAttributeString("maked", maked.ToString());
            // Stored as "True"/"False" via bool.ToString, which bool.Parse in xml_load accepts
            // back.
            xWriter.WriteAttributeString("makeInfo", makeInfo == null ? false.ToString() : true.ToString());
            if (makeInfo != null)
                makeInfo.xml_save(xWriter);

            // featureData
            xWriter.WriteStartElement("featureDict");
            // num and featureNum let xml_load loop a known number of times instead of testing for
            // end tags.
            xWriter.WriteAttributeString("num", featureDict.Count.ToString());
            foreach (var featurePair in featureDict)
            {
                xWriter.WriteStartElement("state");

                xWriter.WriteAttributeString("name", featurePair.Key);
                xWriter.WriteAttributeString("featureNum", featurePair.Value.Count.ToString());

                foreach (FeatureInfo fi in featurePair.Value)
                {
                    xWriter.WriteStartElement("feature");

                    xWriter.WriteAttributeString("id", fi.id);
                    xWriter.WriteAttributeString("lv", fi.level.ToString());
                    xWriter.WriteAttributeString("innate", fi.innate.ToString());

                    xWriter.WriteEndElement();
                }

                xWriter.WriteEndElement();
            }
            xWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads the attributes of the current element in the same names xml_save used; a missing
        /// attribute gives null, and int.Parse, double.Parse or bool.Parse then throw.
        /// </summary>
        public void xml_load(XmlReader xReader)
        {
            itemId = xReader.GetAttribute("id");
            state = xReader.GetAttribute("state");
            level = int.Parse(xReader.GetAttribute("level"));
            innate = bool.Parse(xReader.GetAttribute("innate"));

            durability = double.Parse(xReader.GetAttribute("durability"));
            lifeTime = double.Parse(xReader.GetAttribute("lifeTime"));
            usageRate = double.Parse(xReader.GetAttribute("usageRate"));

            extCost = double.Parse(xReader.GetAttribute("extCost"));
            extDesc = xReader.GetAttribute("extDesc");

            complete = bool.Parse(xReader.GetAttribute("complete"));
            maked = bool.Parse(xReader.GetAttribute("maked"));
            // makeInfo.xml_load runs on the same reader position, before the reader moves on to
            // the feature elements.
            bool haveMakeInfo = bool.Parse(xReader.GetAttribute("makeInfo"));
            if (haveMakeInfo)
            {
                makeInfo = new GameItemMakeInfo();
                makeInfo.xml_load(xReader);
            }

            // featureData
            xReader.xmlReadToNextElement();
            // xmlReadToNextElement is called once here, once per state and once per feature,
            // matching the featureDict, state and feature nesting written by xml_save.
            int featureDictNum = int.Parse(xReader.GetAttribute("num"));
            for (int i = 0; i < featureDictNum; i++)
            {
                xReader.xmlReadToNextElement();
                string state = xReader.GetAttribute("name");
                List<FeatureInfo> featureInfoList = new List<FeatureInfo>();
                featureDict[state] = featureInfoList;

                int featureNum = int.Parse(xReader.GetAttribute("featureNum"));
                for (int j = 0; j < featureNum; j++)
                {
                    xReader.xmlReadToNextElement();
                    featureInfoList.Add(new FeatureInfo(
                        xReader.GetAttribute("id"),
                        int.Parse(xReader.GetAttribute("lv")),
                        bool.Parse(xReader.GetAttribute("innate"))
                    ));
                }
            }
        }
    }

    /// <summary>
    /// Result of the threshold checks. isNull means no condition matched; a destroy result carries
    /// a null state and a changeCond whose stateName is "destroy".
    /// </summary>
    public struct ChangeStateInfo
    {
        public bool isNull;
        public ItemData.ItemState state;
        public ItemData.StateCondition changeCond;

        public ChangeStateInfo(ItemData.ItemState st, ItemData.StateCondition cond, bool isNull = false)
        {
            state = st;
            changeCond = cond;
            this.isNull = isNull;
        }
    }

    /// <summary>
    /// Pairs an ItemData template with a starting level; the single-argument constructor uses level
    /// 1.
    /// </summary>
    [Serializable]
    public class ItemLevelData
    {
        public ItemData data;
        public int level;
        public bool innate;

        public ItemLevelData(ItemData data, int lv)
        {
            this.data = data;
            this.level = lv;
        }

        public ItemLevelData(ItemData data)
        {
            this.data = data;
            this.level = 1;
        }

        /// <summary>
        /// Returns null when initData.itemId is not a key of ItemFactory's itemDict, so callers
        /// must check the result.
        /// </summary>
        public static ItemLevelData build(Goods.ItemInitData initData)
        {
            ItemData itemData;
            if (ItemFactory.instance.itemDict.TryGetValue(initData.itemId, out itemData))
            {
                return new ItemLevelData(itemData, initData.level);
            }
            else
                return null;
        }
    }

    public UnityEngine.UI.Text uiName;

    /// <summary>
    /// Mirrors the last value given to visible, which also toggles the GameObject.
    /// </summary>
    [SerializeField]
    bool m_visible;

    /// <summary>
    /// Must be set before any state change that fills action options, since that code reads
    /// m_ownerPack.owner, and before destruction, which calls m_ownerPack.destroy.
    /// </summary>
    private GoodsPack m_ownerPack; // 物品当前存放的包裹

    private ItemData m_itemData; // 物品基础数据
    /// <summary>
    /// Each init sorts ItemData.stateCondList into these three lists by loss type, so each check
    /// method scans only the conditions for its own value.
    /// </summary>
    private List<ItemData.StateCondition> m_lifeTimeStateCondList = new List<ItemData.StateCondition>();
    private List<ItemData.StateCondition> m_durabilityStateCondList = new List<ItemData.StateCondition>();
    private List<ItemData.StateCondition> m_usageRateStateCondList = new List<ItemData.StateCondition>();

    private int m_level;
    private double m_extCost; // 额外花销
    private string m_extDesc; // 花销描述
    private double m_usageRate;
    private double m_durability;
    private double m_lifeTime;
    private ItemData.ItemState m_state;
    /// <summary>
    /// One feature list per entry of ItemData.stateDict, keyed the same way; features returns the
    /// list for the current state.
    /// </summary>
    private Dictionary<string, List<Feature>> m_featureDict = new Dictionary<string, List<Feature>>();

    /// <summary>
    /// Saved and restored through ItemSaveData.innate.
    /// </summary>
    public bool innateCommodity; // 是否固有的商品

    // 动作相关
    private Dictionary<int, ItemData.ActionPart> m_curActPartDict = new Dictionary<int, ItemData.ActionPart>();
    /// <summary>
    /// m_curActPartDict maps the numeric action id to its ActionPart so action callbacks can find
    /// loss values; m_curActOptList holds the options shown to players. Both are rebuilt on every
    /// state change.
    /// </summary>
    private List<ActionOption> m_curActOptList = new List<ActionOption>();
    private bool m_complete = true;

    // user
    private List<Character> m_userList = new List<Character>();

    // 制作相关
    private bool m_isMade = false;
    /// <summary>
    /// Present while the item is being crafted; _onComplete uses it for level and features and then
    /// clears it.
    /// </summary>
    private GameItemMakeInfo m_makeInfo;

    /// <summary>
    /// Lazily filled by uIcon.
    /// </summary>
    private Sprite m_icon;

    /// <summary>
    /// Unity can call OnGUI several times per frame, so the label tracks uName after any state or
    /// completion change.
    /// </summary>
    private void OnGUI()
    {
        uiName.text = uName;
    }

    // set operation --------------------------
    public void set(int level = -999, double durability = -1, double lifeTime = -1, double usageRate = -1)
    {
        // Negative durability, lifeTime and usageRate mean "leave unchanged"; usageRate is capped
        // at 100 and set directly, so no value events fire. A level at or above -10 rebuilds
        // features instead of re-checking state, so a default call such as set(durability: 40)
        // takes the updateState branch because -999 < -10.
        bool setAttribute = false;
        if(durability >= 0)
        {
            m_durability = durability;
            setAttribute = true;
        }
        if(lifeTime >= 0)
        {
            m_lifeTime = lifeTime;
            setAttribute = true;
        }
        if(usageRate>=0)
        {
            m_usageRate = usageRate;
            if (m_usageRate > 100)
                m_usageRate = 100;
            setAttribute = true;
        }

        if (level >= -10)
        {
            // The old list is captured before rebuildFeatureData clears the dictionary; the list
            // object survives the Clear. An empty current list is passed as null, which makes
            // _onStateChangedUpdateFeatures apply durability and life-time bonuses as for a
            // freshly rolled item.
            List<Feature> oldFeatures = features.Count > 0 ? features : null;
            // 重组特性列表
            m_level = rebuildFeatureData(level);
            // 更新特性
            _onStateChangedUpdateFeatures(oldFeatures, features);
        }
        else if (setAttribute)
        {
            // 更新物品状态
            updateState();
        }
    }

    /// <summary>
    /// Copies another item's template, values, state and feature lists without re-rolling features
    /// or recomputing cost. Each state gets a new List, but the Feature objects inside are shared
    /// with the source.
    /// </summary>
    public void init(ItemGoods clone)
    {
        m_itemData = clone.m_itemData;
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        sr.sprite = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + m_itemData.id);
        // Conditions whose type matches none of the three cases are ignored.
        foreach (ItemData.StateCondition cond in m_itemData.stateCondList)
        {
            switch (cond.valueType)
            {
                case ItemData.LossValueType.Durability:
                    m_durabilityStateCondList.Add(cond);
                    break;
                case ItemData.LossValueType.LifeTime:
                    m_lifeTimeStateCondList.Add(cond);
                    break;
                case ItemData.LossValueType.UsageRate:
                    m_usageRateStateCondList.Add(cond);
                    break;
            }
        }

        m_extCost = clone.m_extCost;
        m_extDesc = clone.m_extDesc;
        m_usageRate = clone.m_usageRate;
        m_durability = clone.m_durability;
        m_lifeTime = clone.m_lifeTime;
        m_complete = clone.m_complete;
        m_isMade = clone.m_isMade;
        m_level = clone.m_level;
        m_state = clone.m_state;
        foreach (var featurePair in clone.m_featureDict)
        {
            m_featureDict[featurePair.Key] = new List<Feature>(featurePair.Value);
        }

        m_curActPartDict.Clear();
        m_curActOptList.Clear();
        var tblActDict = TableDataManager<TBL_Action>.instance.getTbls(0);
        // Dictionary.Add throws on a duplicate key, so two action parts with the same actionId in
        // one state fail here. An actionId that is not an integer makes int.Parse throw.
        foreach (var actPart in m_state.actPartList)
        {
            if (actPart.actionId != string.Empty)
            {
                m_curActPartDict.Add(int.Parse(actPart.actionId), actPart);

                // owner
                Goods ownerGoods = null;
                // Options are offered on behalf of the container's manager when the pack's owner
                // is a Goods that has one, otherwise on behalf of that Goods, and when the pack's
                // owner is not a Goods, on behalf of the item itself.
                if (m_ownerPack.owner is Goods)
                {
                    ownerGoods = m_ownerPack.owner as Goods;
                    if (ownerGoods.manager != null)
                        ownerGoods = ownerGoods.manager;
                }

                m_curActOptList.Add(
                    new ActionOption(actPart.actionId, ownerGoods == null ? this as ICharacterUseable : ownerGoods as ICharacterUseable, this, actPart)
                );
            }
        }
    }

    /// <summary>
    /// Builds a new item at full usage rate and durability, with life time from the template.
    /// Features are rolled from lv and the default state is entered only when complete. An
    /// incomplete item keeps level 0 and no state, so features reads as empty and actOptions offers
    /// only the make action.
    /// </summary>
    public void init(ItemData data, int lv, bool complete = true)
    {
        m_itemData = data;
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        sr.sprite = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + data.id);
        foreach (ItemData.StateCondition cond in data.stateCondList)
        {
            switch (cond.valueType)
            {
                case ItemData.LossValueType.Durability:
                    m_durabilityStateCondList.Add(cond);
                    break;
                case ItemData.LossValueType.LifeTime:
                    m_lifeTimeStateCondList.Add(cond);
                    break;
                case ItemData.LossValueType.UsageRate:
                    m_usageRateStateCondList.Add(cond);
                    break;
            }
        }

        // extCost starts at 0 so the state change below can add the rolled features' cost on top
        // of it.
        m_extCost = 0;
        m_extDesc = string.Empty;
        m_usageRate = 100;
        m_durability = 100;
        m_lifeTime = data.lifeTime;

        m_complete = complete;
        m_level = 0;
        // Entering the default state with no previous state passes a null old list, so feature
        // cost, durability and life-time bonuses are all applied once here.
        if (m_complete)
        {
            m_level = rebuildFeatureData(lv);
            _onStateChanged(data.stateDict["default"]);
        }
    }

    /// <summary>
    /// With saveData, values are restored as saved and the state is entered with onLoad true, so
    /// saved extCost, durability and lifeTime are not adjusted by features a second time. Without
    /// it, the item is built at level 0 like the fresh-item init.
    /// </summary>
    public void init(ItemData data, ItemSaveData saveData = null, bool complete = true)
    {
        m_itemData = data;
        foreach (ItemData.StateCondition cond in data.stateCondList)
        {
            switch (cond.valueType)
            {
                case ItemData.LossValueType.Durability:
                    m_durabilityStateCondList.Add(cond);
                    break;
                case ItemData.LossValueType.LifeTime:
                    m_lifeTimeStateCondList.Add(cond);
                    break;
                case ItemData.LossValueType.UsageRate:
                    m_usageRateStateCondList.Add(cond);
                    break;
            }
        }

        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        sr.sprite = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + data.id);
        // The saved state must be a key of data.stateDict or the lookup below throws.
        if (saveData != null)
        {
            m_level = saveData.level;
            innateCommodity = saveData.innate;

            m_extCost = saveData.extCost;
            m_extDesc = saveData.extDesc;

            m_usageRate = saveData.usageRate;
            m_durability = saveData.durability;
            m_lifeTime = saveData.lifeTime;

            m_complete = saveData.complete;

            m_isMade = saveData.maked;
            m_makeInfo = saveData.makeInfo;
            // Re-links the restored make info to this item.
            if (m_makeInfo != null)
                m_makeInfo.setOwner(this);

            var ff = FeatureFactory.instance;
            foreach (var featurePair in saveData.featureDict)
            {
                List<Feature> lf;
                m_featureDict[featurePair.Key] = lf = new List<Feature>();

                foreach (var f in featurePair.Value)
                {
                    lf.Add(new Feature(f.id, f.level, f.innate));
                }
            }

            // 此语句必须为最后，因为会触发 _onStateChanged
            if (saveData.state == string.Empty)
                m_state = null;
            else
                _onStateChanged(data.stateDict[saveData.state], true);
        }
        else
        {
            // Unlike the other fresh-item init, this branch rolls features and enters the default
            // state even when complete is false.
            m_extCost = 0;
            m_extDesc = string.Empty;

            m_usageRate = 100;
            m_durability = 100;
            m_lifeTime = data.lifeTime;

            m_complete = complete;
            // rebuildFeatureData(0) gives only the level-0 innate features and no random ones, and
            // returns 0.
            m_level = rebuildFeatureData(0);
            _onStateChanged(data.stateDict["default"]);
        }
    }

    /// <summary>
    /// 根据物品lv重设置物品状态，同时计算出核心特性等级，返回该等级
    /// </summary>
    private int rebuildFeatureData(int lv)
    {
        // For each template state, the innate list is chosen by level band: 1–2 uses list 1, 3–4
        // list 2 and so on up to 9–10 list 5, while 0, negative or above 10 uses list 0. Example:
        // lv 4 on a non-noLevel item takes innateFeatureList2 and then random features.
        m_featureDict.Clear();
        // noLevel items always get only innateFeatureList0, no random features, and a returned
        // level of 0.
        if (itemData.noLevel)
            lv = 0;

        int coreFeatureLv = 0;

        FeatureFactory ff = FeatureFactory.instance;
        bool first = true;
        // Every template state gets its own list, replacing all previous lists since the
        // dictionary was cleared.
        foreach(var statePair in m_itemData.stateDict){
            ItemData.FeaturePart fp = statePair.Value.featurePart;
            List<Feature> featureList = new List<Feature>();
            m_featureDict[statePair.Key] = featureList;

            switch (lv)
            {
                default:
                    featureList.AddRange(ff.buildFeatureList(fp.innateFeatureList0, true));
                    break;
                case 1:
                case 2:
                    featureList.AddRange(ff.buildFeatureList(fp.innateFeatureList1, true));
                    break;
                case 3:
                case 4:
                    featureList.AddRange(ff.buildFeatureList(fp.innateFeatureList2, true));
                    break;
                case 5:
                case 6:
                    featureList.AddRange(ff.buildFeatureList(fp.innateFeatureList3, true));
                    break;
                case 7:
                case 8:
                    featureList.AddRange(ff.buildFeatureList(fp.innateFeatureList4, true));
                    break;
                case 9:
                case 10:
                    featureList.AddRange(ff.buildFeatureList(fp.innateFeatureList5, true));
                    break;
            }
            // lv is passed by ref, so any change buildRandomFeatures makes carries into the band
            // choice and random roll of the next state.
            if (lv != 0)
                featureList.AddRange(ff.buildRandomFeatures(ref lv, 3, fp.randomFeatureList));

            // The level reported back is lv as it stood after the first state processed in the
            // dictionary's enumeration.
            if (first)
            {
                first = false;
                coreFeatureLv = lv;
            }
        }

        return coreFeatureLv;
    }

    // attribute operation --------------------

    private bool _checkCurrentState(string stateName)
    {
        // "default" compares the state object itself, because the default state's stateName need
        // not be "default"; "destroy" always yields false since no destroy state is ever stored.
        if (stateName == "default")
        {
            return m_state == m_itemData.stateDict["default"];
        }
        else if (stateName == "destroy")
        {
            return false;
        }

        return m_state.stateName == stateName;
    }

    /// <summary>
    /// Scans conditions in list order for a half-open range [min, max) containing the usage rate. A
    /// destroy match returns at once. Otherwise the first matching state that beats cs's priority
    /// wins, and a lower one lets the scan continue. Example: usage 30 inside [0, 50) mapped to
    /// priority 2 replaces an incoming priority-1 state.
    /// </summary>
    private ChangeStateInfo _checkStateWithUsageRate(ChangeStateInfo cs)
    {
        for (int i = 0; i < m_usageRateStateCondList.Count; i++)
        {
            ItemData.StateCondition cond = m_usageRateStateCondList[i];
            if (m_usageRate >= cond.minValue && m_usageRate < cond.maxValue)
            {
                if (cond.stateName == "destroy")
                    return new ChangeStateInfo(null, cond);
                ItemData.ItemState newState = m_itemData.stateDict[cond.stateName];
                if (cs.isNull || newState.priority > cs.state.priority)
                {
                    return new ChangeStateInfo(newState, cond);
                }
            }
        }
        return cs;
    }
    /// <summary>
    /// Same rule as the usage-rate check, applied to durability.
    /// </summary>
    private ChangeStateInfo _checkStateWithDurability(ChangeStateInfo cs)
    {
        for (int i = 0; i < m_durabilityStateCondList.Count; i++)
        {
            ItemData.StateCondition cond = m_durabilityStateCondList[i];
            if (m_durability >= cond.minValue && m_durability < cond.maxValue)
            {
                if (cond.stateName == "destroy")
                    return new ChangeStateInfo(null, cond);
                ItemData.ItemState newState = m_itemData.stateDict[cond.stateName];
                if (cs.isNull || newState.priority > cs.state.priority)
                {
                    return new ChangeStateInfo(newState, cond);
                }
            }
        }
        return cs;
    }
    private ChangeStateInfo _checkStateWithLifeTime(ChangeStateInfo cs)
    {
        for (int i = 0; i < m_lifeTimeStateCondList.Count; i++)
        {
            ItemData.StateCondition cond = m_lifeTimeStateCondList[i];
            // A minValue at or below -99999 leaves the range unbounded below, so negative life
            // time still matches; the upper bound stays exclusive.
            if (cond.minValue <= -99999 || m_lifeTime >= cond.minValue)
            {
                if (m_lifeTime < cond.maxValue)
                {
                    // destroy状态
                    if (cond.stateName == "destroy")
                        return new ChangeStateInfo(null, cond);
                    ItemData.ItemState newState = m_itemData.stateDict[cond.stateName];
                    if (cs.isNull || newState.priority > cs.state.priority)
                    {
                        return new ChangeStateInfo(newState, cond);
                    }
                }
            }
        }
        return cs;
    }

    /// <summary>
    /// 更新物品状态
    /// </summary>
    /// <returns>物品状态是否改变</returns>
    public bool updateState()
    {
        // Checks run usage rate, then durability, then life time, each receiving the previous
        // result so only a higher-priority state replaces it. A destroy result skips the remaining
        // checks.
        ChangeStateInfo cs = _checkStateWithUsageRate(new ChangeStateInfo(null, null, true));
        if (cs.isNull || cs.changeCond.stateName != "destroy") // 未发生销毁
            cs = _checkStateWithDurability(cs);
        if (cs.isNull || cs.changeCond.stateName != "destroy")
            cs = _checkStateWithLifeTime(cs);

        // Returns false for a destroy and when the chosen state equals the current one.
        return _changeState(cs);
    }

    /// <summary>
    /// 自然损失。以分钟为最小单位
    /// </summary>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        // The delta is divided by 60 to get minutes. Example: delta 120 with naturalLoss 0.5
        // removes 1.0 durability and 2.0 life time through the setters, which fire events and
        // re-check state.
        double gameMinTime = gameDeltaTime / 60d;
        if (m_itemData.naturalLoss > 0)
            durability -= m_itemData.naturalLoss * gameMinTime;
        if(m_itemData.lifeTime>0)
            lifeTime -= gameMinTime;
    }

    // action
    public bool haveAction(string actId)
    {
        // An incomplete item reports no actions, even though actOptions still offers its make
        // action.
        if (m_complete == false)
            return false;

        foreach (var act in m_state.actPartList)
        {
            if (act.actionId == actId)
                return true;
        }

        return false;
    }

    public bool haveAction()
    {
        if (m_complete == false)
            return false;

        return m_state.actPartList.Count > 0;
    }

    /// <summary>
    /// Complete items return the live shared list, so callers see later rebuilds. Incomplete items
    /// get a new one-entry list each call, built from m_makeInfo.
    /// </summary>
    public List<ActionOption> actOptions
    {
        get
        {
            if (m_complete)
            {
                return m_curActOptList;
            }
            else
            {
                return new List<ActionOption>() { new GameItemMakeAction(m_makeInfo).createActOption(this) };
            }
        }
    }

    /// <summary>
    /// Users are tracked so _onDestroy can stop every action still using the item.
    /// </summary>
    public void onActionStart(Character user, Action act)
    {
        m_userList.Add(user);
    }

    /// <summary>
    /// Applies the part's ongoing durability and usage-rate loss each time the action reports
    /// progress; actions without a matching part here leave the item untouched.
    /// </summary>
    public void onActionDoing(Character user, Action act)
    {
        ItemData.ActionPart actPart;

        if (m_curActPartDict.TryGetValue(act.data.ActionId, out actPart))
        {
            _onActAttributeUpdate(actPart.durabilityLoss, actPart.usageRateLoss);
        }
    }

    /// <summary>
    /// End-of-action losses apply only when the action finished normally, but the user is removed
    /// for every end type.
    /// </summary>
    public void onActionEnd(Character user, Action act, ActionController.ActionEndType endType)
    {
        if (endType == ActionController.ActionEndType.ActFinished)
        {
            ItemData.ActionPart actPart;
            if (m_curActPartDict.TryGetValue(act.data.ActionId, out actPart))
            {
                _onActAttributeUpdate(actPart.endDurabilityLoss, actPart.endUsageRateLoss);
            }
        }
        m_userList.Remove(user);
    }

    /// <summary>
    /// A non-empty unusableWord makes the user speak a line chosen from it when an action's
    /// conditions fail.
    /// </summary>
    public void onActionConditionFailed(Character user, Action act)
    {
        ItemData.ActionPart actPart;

        if (m_curActPartDict.TryGetValue(act.data.ActionId, out actPart))
        {
            if (actPart.unusableWord != string.Empty)
                user.sayRandomWord(actPart.unusableWord);
        }
    }

    /// <summary>
    /// Applies the unusable-effect losses and runs each of its action effects, only when the part
    /// allows forced use.
    /// </summary>
    public void onActionHardDoing(Character user, Action act)
    {
        ItemData.ActionPart actPart;

        if (m_curActPartDict.TryGetValue(act.data.ActionId, out actPart))
        {
            if (actPart.unusableHardAct)
            {
                _onActAttributeUpdate(actPart.unusableEffect.durabilityLoss, actPart.unusableEffect.usageRateLoss);
                foreach (var act_entry in actPart.unusableEffect.actEffects)
                {
                    act_entry.operate(1, 0, null);
                }
            }
        }
    }

    #region 特性相关

    /// <summary>
    /// Adds without a duplicate check and without changing level, cost or values. The state key
    /// must exist, and a null from buildFeature is skipped.
    /// </summary>
    public void addFeature(string featureId, string state)
    {
        var feature = FeatureFactory.instance.buildFeature(featureId);
        if (feature != null)
        {
            m_featureDict[state].Add(feature);
        }
    }

    /// <summary>
    /// 向默认状态下添加特性。不同特性 return true，相同特性 return false
    /// </summary>
    public virtual bool addFeature(string featureId, int lv = 0)
    {
        // Only the default state's list is searched and changed, whatever the current state is.
        List<Feature> featureList = m_featureDict["default"];

        foreach (var feature in featureList)
        {
            if (feature.id == featureId)
                return false;
        }

        var tmpFeature = new Feature(featureId, lv);
        if (tmpFeature != null)
        {
            // A negative feature lowers level by its level. Cost adds the flat amount plus a
            // percentage of the template cost, rounded to one decimal. Example: addCost 2,
            // addCostRate 10 and cost 30 add 5.0. Durability is floored at 0; addLifeTime scales
            // life time by percent, so 20 on 50 gives 60.
            featureList.Add(tmpFeature);

            // 等级
            m_level += tmpFeature.negative ? -tmpFeature.level : tmpFeature.level;

            // 吝啬值
            m_extCost = Math.Round(m_extCost + tmpFeature.itemFeature.addCost + tmpFeature.itemFeature.addCostRate * 0.01 * m_itemData.cost, 1);
            // 耐久
            m_durability += tmpFeature.itemFeature.addDurability;
            if (m_durability < 0) m_durability = 0;
            // 未知力
            m_lifeTime += tmpFeature.itemFeature.addLifeTime * 0.01 * m_lifeTime;
            // Runs after all values change, so the state reflects the new durability and life time
            // together.
            updateState();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the last matching feature from the default list and reverses only its level effect;
    /// cost, durability and life time stay as they are.
    /// </summary>
    public virtual bool removeFeature(string featureId)
    {
        List<Feature> featureList = m_featureDict["default"];

        for (int i = featureList.Count - 1; i >= 0; i--)
        {
            var feature = featureList[i];
            if (feature.id == featureId)
            {
                featureList.RemoveAt(i);
                m_level -= feature.negative ? -feature.level : feature.level;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes only the last match in the given state's list; the key must exist or the lookup
    /// throws.
    /// </summary>
    public void removeFeature(string featureId, string state)
    {
        List<Feature> featureList = m_featureDict[state];

        for (int i = featureList.Count - 1; i >= 0; i--)
        {
            if (featureList[i].id == featureId)
            {
                featureList.RemoveAt(i);
                break;
            }
        }
    }
    #endregion

    #region feature

    /// <summary>
    /// Zero losses are skipped, and updateState runs only if something changed. A negative loss
    /// adds back: usage rate is clamped to 0–100 while durability is floored at 0 with no upper
    /// cap. Example: usage 10 minus loss 15 stores 0. Values change directly, so no value events
    /// fire.
    /// </summary>
    private bool _onActAttributeUpdate(double durabilityLoss, double usageRateLoss)
    {
        bool update = false;
        if (durabilityLoss != 0)
        {
            m_durability -= durabilityLoss;
            if (m_durability < 0)
                m_durability = 0;
            update = true;
        }
        if (usageRateLoss != 0)
        {
            m_usageRate -= usageRateLoss;
            if (m_usageRate < 0)
                m_usageRate = 0;
            if (m_usageRate > 100)
                m_usageRate = 100;
            update = true;
        }

        if (update)
            updateState();

        return update;
    }

    /// <summary>
    /// Iterating from the end keeps the remaining indices valid if stopping an action removes that
    /// user from m_userList during the loop. The event fires before the pack removes the item.
    /// </summary>
    private void _onDestroy()
    {
        for (int i = m_userList.Count - 1; i >= 0; i--)
        {
            m_userList[i].actController.stopAction(ActionController.ActionEndType.GoodsUseUp, true);
        }

        if (onDestroyEvent != null)
        {
            onDestroyEvent(this);
        }
        m_ownerPack.destroy(this);
    }

    private bool _changeState(ChangeStateInfo cs)
    {
        // No condition matched, so the item returns to the default state unless it is already
        // there.
        if (cs.isNull)
        {
            if (m_state != m_itemData.stateDict["default"])
            {
                _onStateChanged(m_itemData.stateDict["default"]);
                return true;
            }
        }
        else
        {
            // Reads the player's current action so that, if it uses this item, it can be stopped
            // and the player can say the condition's word before the change.
            Player player = GameWorld.Player;
            Action curAct = player.actController.currentAct;
            // Destruction reports false, as the item no longer has a state.
            if (cs.changeCond.stateName == "destroy")
            {
                if (curAct != null && this == curAct.ownerPart)
                {
                    player.actController.stopAction(ActionController.ActionEndType.GoodsUseUp, true);
                    player.sayRandomWord(cs.changeCond.sayWord);
                }
                _onDestroy();
            }
            else if (m_state != cs.state)
            {
                if (curAct != null && this == curAct.ownerPart)
                {
                    player.actController.stopAction(ActionController.ActionEndType.GoodsUseUp, true);
                    player.sayRandomWord(cs.changeCond.sayWord);
                }
                _onStateChanged(cs.state);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs once crafting completes. The level is rolled from make quality, then each make feature
    /// that names an addFeatureId adds a feature to the default list, using the make feature's own
    /// level when addFeatureLv is 0. makeInfo is cleared before the default state is entered.
    /// </summary>
    private void _onComplete()
    {
        // lv
        m_level = rebuildFeatureData(GameItemMakeAction.getMakeLv(m_makeInfo.qualityRatio));
        // feature
        foreach (var f in makeInfo.features)
        {
            if(f.makeFeature.addFeatureId != string.Empty)
            {
                // Example: addFeatureLv 0 with f.level 3 builds the feature at level 3, and a
                // non-negative feature then raises m_level by 3.
                var tmpFeature = new Feature(f.makeFeature.addFeatureId, f.makeFeature.addFeatureLv == 0 ? f.level : f.makeFeature.addFeatureLv);
                m_featureDict["default"].Add(tmpFeature);

                // 等级
                m_level += tmpFeature.negative ? -tmpFeature.level : tmpFeature.level;
            }
        }

        m_makeInfo = null;
        _onStateChanged(m_itemData.stateDict["default"]);
    }

    /// <summary>
    /// Swaps in the new state, rebuilds both action tables from its action parts, then (except on
    /// load) settles extra cost and feature bonuses between the old and new feature lists.
    /// </summary>
    private void _onStateChanged(ItemData.ItemState state, bool onLoad=false)
    {
        ItemData.ItemState oldState = m_state;
        // Must be read before m_state changes, because features looks up the list by the current
        // state's key. An incomplete or stateless item passes null, which marks the next list as
        // freshly gained.
        List<Feature> oldFeatureList = !m_complete || m_state == null ? null: features;

        m_state = state;
        m_curActPartDict.Clear();
        m_curActOptList.Clear();
        var tblActDict = TableDataManager<TBL_Action>.instance.getTbls(0);
        foreach (var actPart in m_state.actPartList)
        {
            if (actPart.actionId != string.Empty)
            {
                m_curActPartDict.Add(int.Parse(actPart.actionId), actPart);

                // owner
                Goods ownerGoods = null;
                if (m_ownerPack.owner is Goods)
                {
                    ownerGoods = m_ownerPack.owner as Goods;
                    if (ownerGoods.manager != null)
                        ownerGoods = ownerGoods.manager;
                }

                m_curActOptList.Add(
                    new ActionOption(
                        actPart.actionId,
                        ownerGoods == null ? this as ICharacterUseable : ownerGoods as ICharacterUseable,
                        this, 
                        actPart
                    )
                );
            }
        }

        // Loading skips this step because the saved extCost, durability and lifeTime already
        // include the features' effects.
        if(!onLoad)
            _onStateChangedUpdateFeatures(oldFeatureList, features);
    }

    private void _onStateChangedUpdateFeatures(List<Feature> oldFeatures, List<Feature> newFeatures)
    {
        // Returns early when both lists are the same object, so no event fires and cost is not
        // recounted.
        if (oldFeatures == newFeatures) return;

        // Each old feature's flat and percentage cost is taken back out, rounded to one decimal
        // after each step, before the new ones are added.
        if(oldFeatures != null)
        {
            foreach(var f in oldFeatures)
            {
                m_extCost = Math.Round(m_extCost - f.itemFeature.addCost - f.itemFeature.addCostRate * 0.01 * m_itemData.cost, 1);
            }
        }

        // Durability and life-time bonuses apply only when there was no old list; moving between
        // two states adjusts cost alone.
        if(newFeatures != null)
        {
            foreach (var f in newFeatures)
            {
                m_extCost = Math.Round(m_extCost + f.itemFeature.addCost + f.itemFeature.addCostRate * 0.01 * m_itemData.cost, 1);

                // 刷出来，而非重设
                if(oldFeatures == null)
                {
                    m_durability += f.itemFeature.addDurability;
                    if (m_durability < 0) m_durability = 0;
                    m_lifeTime += f.itemFeature.addLifeTime * 0.01 * m_lifeTime;
                }
            }
        }

        // The event passes the current feature list, equal to newFeatures when called from
        // _onStateChanged.
        if (onFeatureChangedEvent != null)
            onFeatureChangedEvent(this, oldFeatures, features);
    }

    /// <summary>
    /// Raises onActChangedEvent with this item.
    /// </summary>
    private void _onActChanged()
    {
        if (onActChangedEvent != null)
            onActChangedEvent(this);
    }
    #endregion

    /// <summary>
    /// Cancels the player's actions and walks to the item; the pick-up runs in the arrival
    /// callback.
    /// </summary>
    public void onButtonClicked()
    {
        Player player = GameWorld.Player;
        player.cancelAllAct();
        player.moveTo(transform.position, delegate (object arg)
        {
            _pickUp();
        });
    }

    /// <summary>
    /// Swaps the item from the scene's goods pack into the player's pack.
    /// </summary>
    private void _pickUp()
    {
        var player = GameWorld.Player;
        locatedScene.goodsPack.swap(this, player.goodsPack);
    }

    public void destroy()
    {
        _onDestroy();
    }

    /// <summary>
    /// Always reports 0.
    /// </summary>
    public uint uUseCount
    {
        get
        {
            return 0;
        }
    }

    // 个性化内容
    public string uName
    {
        // Incomplete items get an unfinished prefix, and the default or missing state shows the
        // bare name. Any other state adds its name in brackets, such as "Axe(broken)".
        get
        {
            if (!m_complete)
                return "[未完成]" + m_itemData.name;
            else if (m_state == null || m_state == m_itemData.stateDict["default"])
                return m_itemData.name;
            else
                return m_itemData.name + "(" + m_state.stateName + ")";
        }
    }

    /// <summary>
    /// Loaded on first access and cached; later reads return the same sprite.
    /// </summary>
    public Sprite uIcon
    {
        get
        {
            if (m_icon == null)
            {
                m_icon = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + m_itemData.id);
            }
            return m_icon;
        }
    }

    public string uDesc
    {
        get
        {
            return desc;
        }
    }

    /// <summary>
    /// The setter stores the level directly without rebuilding features.
    /// </summary>
    public int uLevel
    {
        get
        {
            return m_level;
        }
        set
        {
            m_level = value;
        }
    }

    /// <summary>
    /// Builds rich text for the item's tooltip. Made items get a handmade tag. Incomplete unmade
    /// items return only the unfinished line, while made items go on to read the state even if
    /// incomplete. Each action with a table entry lists its conditions, unmet ones in red.
    /// </summary>
    private string getItemActDesc(ItemGoods item)
    {
        string desc = string.Empty;
        // isMade is checked first, so a made item skips the incomplete branch.
        if (item.isMade)
        {
            desc += "<color=green>(手工制品)</color>\n";
        }
        else if (!m_complete)
        {
            desc += "尚未做完的" + m_itemData.name;
            return desc;
        }

        desc += item.state.desc;
        var tblAct = TableDataManager<TBL_Action>.instance.getTbls(0);

        foreach (var actPart in item.state.actPartList)
        {
            TBL_Action tblContent = default(TBL_Action);
            // Empty action ids and ids missing from the table are skipped, and the && stops
            // int.Parse from seeing an empty id.
            bool success = actPart.actionId != string.Empty && tblAct.TryGetValue(int.Parse(actPart.actionId), out tblContent);
            if (success)
            {
                desc += "\n\n行为:<color=blue>" + tblContent.Name + "</color>";
                if (actPart.condSet.condList.Count > 0)
                {
                    string blank = "     ";
                    desc += "\n" + blank + "需要: ";
                    foreach (var cond in actPart.condSet.condList)
                    {
                        // Each condition is followed by a comma, and the last comma is removed
                        // below, giving e.g. "need: A,B".
                        bool pass = cond.check(0);
                        if (pass)
                            desc += cond.desc;
                        else
                            desc += "<color=red>" + cond.desc + "</color>";
                        desc += ",";
                    }
                    if (desc.Last() == ',')
                        desc = desc.Remove(desc.Length - 1);// 去掉一个，
                }
            }
        }

        return desc;
    }

    /// <summary>
    /// Returns a new empty list when the item is incomplete or stateless, so adding to that result
    /// changes nothing stored.
    /// </summary>
    public List<Feature> features
    {
        get
        {
            return m_complete && m_state != null ? m_featureDict[stateIndexName] : new List<Feature>();
        }
    }

    public Dictionary<string, List<Feature>> featureDict
    {
        get
        {
            return m_featureDict;
        }
    }

    public string itemId
    {
        get
        {
            return m_itemData.id;
        }
    }

    public ItemData.ItemState state
    {
        get
        {
            return m_state;
        }
    }

    /// <summary>
    /// The default state maps to the key "default" whatever its stateName, matching the keys used
    /// in m_featureDict and saves.
    /// </summary>
    public string stateIndexName
    {
        get
        {
            if (m_state == null)
                return string.Empty;
            else
                return m_state == m_itemData.stateDict["default"] ? "default" : m_state.stateName;
        }
    }

    public int classId
    {
        get
        {
            return m_itemData.classId;
        }
    }

    public string desc
    {
        get
        {
            return getItemActDesc(this);
        }
    }

    public double extCost
    {
        get
        {
            return m_extCost;
        }
        set
        {
            m_extCost = value;
        }
    }

    public string extDesc
    {
        get
        {
            return m_extDesc;
        }
        set
        {
            m_extDesc = value;
        }
    }

    /// <summary>
    /// Template cost plus the extra cost gathered from features.
    /// </summary>
    public double cost
    {
        get
        {
            return m_itemData.cost + m_extCost;
        }
    }

    /// <summary>
    /// Stackable items scale weight by durability as a percentage: weight 2 at durability 50 gives
    /// 1.0. Other items always weigh the template value.
    /// </summary>
    public double weight
    {
        get
        {
            return m_itemData.canStack ? m_durability * 0.01 * m_itemData.weight : m_itemData.weight;
        }
    }

    public bool isMade
    {
        get
        {
            return m_isMade;
        }
    }

    /// <summary>
    /// Setting true also marks the item as made. When make info exists, _onComplete then rolls
    /// level and features; setting false changes only the flag.
    /// </summary>
    public bool complete
    {
        get
        {
            return m_complete;
        }
        set
        {
            if (m_complete != value)
            {
                m_complete = value;
                if (m_complete)
                    m_isMade = true;
                if (m_complete && m_makeInfo != null)
                    _onComplete();
            }
        }
    }

    public double usageRate
    {
        get
        {
            return m_usageRate;
        }
        set
        {
            // Values under ERROR_VALUE snap to 0 and values over 100 clamp to 100 before
            // comparison, so setting 0.0005 on an item already at 0 changes nothing.
            if (value < ERROR_VALUE)
                value = 0;
            if (value > 100)
                value = 100;

            // Events and the state check fire only on a real change, after the new value is
            // stored.
            if (m_usageRate != value)
            {
                m_usageRate = value;
                if (onUsageRateChangedEvent != null)
                    onUsageRateChangedEvent(m_usageRate);
                updateState();
            }
        }
    }

    /// <summary>
    /// Durability snaps small values to 0 like usageRate but has no upper cap.
    /// </summary>
    public double durability
    {
        get
        {
            return m_durability;
        }
        set
        {
            if (value < ERROR_VALUE)
                value = 0;

            if (m_durability != value)
            {
                m_durability = value;
                if (onDurabilityChangedEvent != null)
                    onDurabilityChangedEvent(m_durability);
                updateState();
            }
        }
    }

    /// <summary>
    /// Life time is not clamped, so it can go negative; the life-time check handles that with its
    /// unbounded lower range.
    /// </summary>
    public double lifeTime
    {
        get
        {
            return m_lifeTime;
        }
        set
        {
            if (m_lifeTime != value)
            {
                m_lifeTime = value;
                if (onLifeTimeChangedEvent != null)
                    onLifeTimeChangedEvent(m_lifeTime);
                updateState();
            }
        }
    }

    /// <summary>
    /// Walks from this object up through its parents and returns the first GameScene found, or null
    /// at the root.
    /// </summary>
    public override GameScene locatedScene
    {
        get
        {
            for (GameObject o = transform.gameObject; o != null; o = o.transform.parent != null ? o.transform.parent.gameObject : null)
            {
                GameScene scene = o.GetComponent<GameScene>();
                if (scene != null)
                {
                    return scene;
                }
            }
            return null;
        }
    }

    public ItemData itemData
    {
        get
        {
            return m_itemData;
        }
    }

    public GameItemMakeInfo makeInfo
    {
        get
        {
            return m_makeInfo;
        }
        set
        {
            m_makeInfo = value;
        }
    }

    public GoodsPack ownerPack
    {
        get
        {
            return m_ownerPack;
        }
        set
        {
            m_ownerPack = value;
        }
    }

    /// <summary>
    /// Toggles the GameObject's active state along with the stored flag.
    /// </summary>
    public bool visible
    {
        get
        {
            return m_visible;
        }
        set
        {
            gameObject.SetActive(value);
            m_visible = value;
        }
    }

    /// <summary>
    /// Items whose template is not durable always report 100; others report raw durability.
    /// </summary>
    public double durabilityRate
    {
        get
        {
            if (!itemData.durable)
                return 100;

            return m_durability;
        }
    }
}
