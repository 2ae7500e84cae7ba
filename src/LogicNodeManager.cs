/*
 * Builds and holds the editor-side view of the game logic. On first access, one shared instance
 * copies LogicManager's index tree into a tree of NodeData and resolves data folders under the
 * streaming assets folder, which Config.cfg may override. It then loads the extension method
 * library and the method block file. For each editable kind (event, buff, item, item formula,
 * objective, feature) it keeps full records by id beside a query dictionary of
 * EditableDataDictItem; each folder loader first rewrites a name-list file from the folder's
 * files, then loads, sorts and fills both dictionaries and hands the query dictionary to
 * LogicManager. XML loaders fill per-type condition and effect lists and can replace the node
 * tree, and buildCondDesc and buildFuncDesc use these with the extension library to turn an entry
 * into display text.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using GameLogic;

/// <summary>
/// Singleton: the constructor is private and instance creates the object and runs init once, so
/// every caller shares one set of dictionaries and one node tree.
/// </summary>
public class LogicNodeManager
{
    /// <summary>
    /// One Item element of a method block file. objName comes from its name attribute, and showAll
    /// is set only when that attribute is exactly "true". The two lists hold the name attributes of
    /// its Cond and Func children, in file order.
    /// </summary>
    public class MethodBlockInfo
    {
        public string objName;
        public bool   showAll;
        public List<string> condNameList = new List<string>();
        public List<string> funcNameList = new List<string>();
    }

    /// <summary>
    /// Folder that init reads LobjMethodEx.cfg from. It starts as the Config folder and a
    /// MethodExPath line in Config.cfg replaces it; the configured value must end with a separator
    /// because the file name is appended directly.
    /// </summary>
    private string _pathMethod;
    private string _pathDict;

    /// <summary>
    /// Folder passed to loadMethodBlockConfig by init; it defaults to the MethodBlock folder under
    /// Config and a MethodBlockPath line can replace it.
    /// </summary>
    private string _pathBlock;

    /// <summary>
    /// Data folders for the six editable kinds. Each gets a default under the streaming assets
    /// folder in init and may then be replaced by its matching DataPath line in Config.cfg. They
    /// are only exposed through the getters below; the load methods take their folder as an
    /// argument.
    /// </summary>
    private string _pathEventData;
    private string _pathBuffData;
    private string _pathItemData;
    private string _pathItemFormulaData;
    private string _pathObjectiveData;
    private string _pathFeatureData;

    /// <summary>
    /// 单实例
    /// </summary>
    private static LogicNodeManager _instance;

    private LogicNodeManager() { }

    /// <summary>
    /// Recomputed on every read from Application.streamingAssetsPath. The trailing slash is part of
    /// the value because callers append file names such as "Config.cfg" or "LobjData.cfg" directly.
    /// </summary>
    private static string Path_Config
    {
        get
        {
            return Application.streamingAssetsPath + "/Config/";
        }
    }

    private static string Path_Dict
    {
        get
        {
            return Application.streamingAssetsPath + "/Dict/";
        }
    }

    private static string Path_MethodBlock
    {
        get
        {
            return Application.streamingAssetsPath + "/Config/MethodBlock/";
        }
    }

    /// <summary>
    /// Always the fixed Config folder, not _pathMethod, so LobjData.cfg and NodeTree.cfg are read
    /// from here even when Config.cfg has moved the method library.
    /// </summary>
    public string pathConfig
    {
        get { return LogicNodeManager.Path_Config; }
    }

    /// <summary>
    /// Holds the value chosen in init, including any DictPath override read from Config.cfg.
    /// </summary>
    public string pathDict
    {
        get
        {
            return _pathDict;
        }
    }

    public string pathEventData
    {
        get
        {
            return _pathEventData;
        }
    }

    public string pathBuffData
    {
        get
        {
            return _pathBuffData;
        }
    }

    public string pathItemData
    {
        get
        {
            return _pathItemData;
        }
    }

    public string pathItemFormulaData
    {
        get
        {
            return _pathItemFormulaData;
        }
    }

    public string pathObjectiveData
    {
        get
        {
            return _pathObjectiveData;
        }
    }

    public string pathFeatureData
    {
        get
        {
            return _pathFeatureData;
        }
    }

    /// <summary>
    /// 获取逻辑条件和效果的根结点
    /// </summary>
    public NodeData root
    {
        get { return m_root; }
    }

    /// <summary>
    /// Starts as the copy of LogicManager's index tree built in init, and loadNodeTree replaces it
    /// with the tree from NodeTree.cfg. The type strings on its nodes are the keys that
    /// buildCondDesc and buildFuncDesc look up in m_dataDict.
    /// </summary>
    private NodeData m_root;

    /// <summary>
    /// 类型数据
    /// </summary>
    public Dictionary<string, LogicObjData> lobjTypeDataDict
    {
        // Filled by loadLobjdata and keyed by the name attribute of each Type element; only the
        // first entry for a type name is kept.
        get { return m_dataDict; }
    }
    /// <summary>
    /// 扩展的方法库
    /// </summary>
    public Dictionary<string, LobjMethodExtend> lobjMethodExDict
    {
        // Read through m_logic, so this and the other forwarding getters below can only be used
        // after init has assigned m_logic.
        get { return m_logic.lobjMethodExDict; }
    }
    /// <summary>
    /// 事件编辑数据
    /// </summary>
    public Dictionary<string, EventData> eventDataDict
    {
        get { return m_eventDataDict; }
    }

    /// <summary>
    /// Buff编辑数据
    /// </summary>
    public Dictionary<string, BuffData> buffDataDict
    {
        get { return m_buffDataDict; }
    }

    /// <summary>
    /// 道具编辑数据
    /// </summary>
    public Dictionary<string, ItemData> itemDataDict
    {
        get { return m_itemDataDict; }
    }

    /// <summary>
    /// 道具制造公式
    /// </summary>
    public Dictionary<string, ItemFormulaData> itemFormulaDataDict
    {
        get { return m_itemFormulaDataDict; }
    }

    public Dictionary<string, ObjectiveData> objectiveDataDict
    {
        get { return m_objectiveDataDict; }
    }

    public Dictionary<string, FeatureData> featureDataDict
    {
        get { return m_featureDataDict; }
    }

    /// <summary>
    /// 从Eidtable Data配置文件读取事件配置表的查询字典
    /// </summary>
    public Dictionary<string, EditableDataDictItem> eventQueryDict
    {
        // loadEventDatas assigns this manager's own query dictionary into LogicManager. After
        // loading, this getter therefore returns the same instance that addEventData later writes
        // into; before loading it returns whatever LogicManager held.
        get { return m_logic.eventQueryDict; }
    }

    /// <summary>
    /// 从Eidtable Data配置文件读取事件分类配置表的查询字典
    /// </summary>
    public Dictionary<string, EditableDataDictItem> eventClassQueryDict
    {
        get { return m_logic.eventClassQueryDict; }
    }

    /// <summary>
    /// 从Eidtable Data配置文件读取Buff配置表的查询字典
    /// </summary>
    public Dictionary<string, EditableDataDictItem> buffQueryDict
    {
        get { return m_logic.buffQueryDict; }
    }

    /// <summary>
    /// 从Eidtable Data配置文件读取道具配置表的查询字典
    /// </summary>
    public Dictionary<string, EditableDataDictItem> itemQueryDict
    {
        get { return m_logic.itemQueryDict; }
    }

    /// <summary>
    /// 从Eidtable Data配置文件读取Buff分类配置表的查询字典
    /// </summary>
    public Dictionary<string, EditableDataDictItem> buffClassQueryDict
    {
        get { return m_logic.buffClassQueryDict; }
        // The setter stores into this manager's own dictionary, which addNewBuffClass,
        // checkDataDict and writeBuffClassQueryDict use, while the getter reads the one held by
        // LogicManager. The two refer to the same instance only after loadBuffClassDict has
        // succeeded.
        set { m_buffClassQueryDict = value; }
    }

    /// <summary>
    /// 从Eidtable Data配置文件读取道具分类配置表的查询字典
    /// </summary>
    public Dictionary<string, EditableDataDictItem> itemClassQueryDict
    {
        get { return m_logic.itemClassQueryDict; }
       // Same split as buffClassQueryDict: the setter feeds the local dictionary used by
       // addNewItemClass, checkDataDict and writeItemClassQueryDict, and loadItemClassDict links
       // it to LogicManager on success.
       set { m_itemClassQueryDict = value; }
    }

    public Dictionary<string, EditableDataDictItem> skillQueryDict
    {
        get { return m_logic.skillQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> zealQueryDict
    {
        get { return m_logic.zealQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> itemMakeClassQueryDict
    {
        get { return m_logic.itemMakeClassQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> itemFormulaQueryDict
    {
        get { return m_logic.itemFormulaQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> objectiveQueryDict
    {
        get { return m_logic.objectiveQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> objectiveClassQueryDict
    {
        get { return m_logic.objectiveClassQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> featureQueryDict
    {
        get { return m_logic.featureQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> featureMainClassQueryDict
    {
        get { return m_logic.featureMainClassQueryDict; }
    }

    public Dictionary<string, EditableDataDictItem> featureSubClassQueryDict
    {
        get { return m_logic.featureSubClassQueryDict; }
    }

    /// <summary>
    /// Full records by id, each paired with the query dictionary of the same kind. The add and load
    /// methods write both together, so those methods keep the two key sets equal.
    /// </summary>
    Dictionary<string, EventData>               m_eventDataDict = new Dictionary<string,EventData>();
    Dictionary<string, BuffData>                m_buffDataDict  = new Dictionary<string,BuffData>();
    Dictionary<string, ItemData>                m_itemDataDict  = new Dictionary<string, ItemData>();
    Dictionary<string, ItemFormulaData>         m_itemFormulaDataDict = new Dictionary<string, ItemFormulaData>();
    Dictionary<string, ObjectiveData>           m_objectiveDataDict = new Dictionary<string, ObjectiveData>();
    Dictionary<string, FeatureData>             m_featureDataDict = new Dictionary<string, FeatureData>();
    Dictionary<string, LogicObjData>            m_dataDict = new Dictionary<string, LogicObjData>();
    /// <summary>
    /// Local query dictionaries. The data loaders always hand theirs to LogicManager, while the
    /// class dictionaries are handed over only when their .dict file loads successfully.
    /// </summary>
    Dictionary<string, EditableDataDictItem>    m_eventQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_buffQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_itemQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_buffClassQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_itemClassQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_itemFormulaQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_objectiveQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_objectiveClassQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_featureQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_featureMainClassQueryDict = new Dictionary<string, EditableDataDictItem>();
    Dictionary<string, EditableDataDictItem>    m_featureSubClassQueryDict = new Dictionary<string, EditableDataDictItem>();
    /// <summary>
    /// The outer key is a block file name minus its last four characters, and the inner key is the
    /// object name from each Item element.
    /// </summary>
    Dictionary<string, Dictionary<string, MethodBlockInfo>> m_methodBlockDict = new Dictionary<string, Dictionary<string, MethodBlockInfo>>();

    public Dictionary<string, Dictionary<string, MethodBlockInfo>> methodBlockDict
    {
        get { return m_methodBlockDict; }
    }

    /// <summary>
    /// Assigned in init after the node tree is built; every forwarding getter, loadLobjMethodEx,
    /// loadDicts and the Scene and ActionClass checks go through it.
    /// </summary>
    LogicManager m_logic;

    /// <summary>
    /// 实例构造器
    /// </summary>
    public static LogicNodeManager instance
    {
        // Creates the object on first access and runs init before returning it, so the first
        // caller pays for building the tree and reading the config, block and method library
        // files.
        get
        {
            if (_instance == null)
            {
                _instance = new LogicNodeManager();
                _instance.init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void init()
    {
        // 节点索引
        IndexNode<ILogicObject> tIndexNode = LogicManager.instance.root;

        // 构建逻辑节点树
        m_root = new NodeData();
        // The root copies its name and the runtime type name of its object; unlike the children
        // built by buildNodeTree, it gets no AttributeSwitch tag suffix.
        m_root.name = tIndexNode.name;
        m_root.type = tIndexNode.obj.GetType().Name;
        buildNodeTree(tIndexNode, m_root);

        // 逻辑方法库
        m_logic = LogicManager.instance;

        // 逻辑节点库
        _pathMethod = LogicNodeManager.Path_Config;
        // Defaults come first so that _loadConfig only has to overwrite the keys present in
        // Config.cfg; a missing key, or a missing file, leaves these values in place.
        _pathBlock = LogicNodeManager.Path_MethodBlock;
        _pathDict = LogicNodeManager.Path_Dict;
        _pathEventData = Application.streamingAssetsPath + "/Event/";
        _pathBuffData = Application.streamingAssetsPath + "/Buff/";
        _pathItemData = Application.streamingAssetsPath + "/Item/";
        _pathItemFormulaData = Application.streamingAssetsPath + "/ItemFormula/";
        _pathObjectiveData = Application.streamingAssetsPath + "/Objective/";
        _pathFeatureData = Application.streamingAssetsPath + "/Feature/";
        // Must run after the defaults and before the next two calls, because those read
        // _pathMethod and _pathBlock, which it may change. loadLobjMethodEx also needs m_logic,
        // which is set just above.
        _loadConfig();
        // The file name is appended directly, so a path from Config.cfg needs a trailing
        // separator; the boolean result is not checked.
        loadLobjMethodEx(_pathMethod + "LobjMethodEx.cfg");
        loadMethodBlockConfig(_pathBlock);
    }

    /// <summary>
    /// Reads Config.cfg from the fixed Config folder line by line and overwrites the matching path
    /// field. Keys are tested in a fixed else-if order and only the first key found in a line is
    /// applied. A key matches as a substring anywhere in the line, provided an "=" appears
    /// somewhere, and the key token is not compared again after splitting.
    /// </summary>
    private void _loadConfig()
    {
        string tFileName = LogicNodeManager.Path_Config + "Config.cfg";

        // Without a config file every path keeps the default set in init.
        if (!File.Exists(tFileName))
        {
            return;
        }

        FileStream TCFG = File.OpenRead(tFileName);

        if (TCFG == null)
        {
            return;
        }

        StreamReader sr = new StreamReader(TCFG);
        while (!sr.EndOfStream)
        {
            string tLstr = sr.ReadLine();
            if (tLstr.Contains("MethodExPath") && tLstr.Contains("="))
            {
                // Splitting on '=' and spaces with empty entries removed turns "MethodExPath =
                // Data/Cfg/" into the two tokens "MethodExPath" and "Data/Cfg/", so the value is
                // accepted. A value containing a space yields three or more tokens and the line is
                // ignored, as is a line with no value.
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathMethod = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("DictPath") && tLstr.Contains("="))
            {
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathDict = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("MethodBlockPath") && tLstr.Contains("="))
            {
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathBlock = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("EventDataPath") && tLstr.Contains("="))
            {
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathEventData = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("BuffDataPath") && tLstr.Contains("="))
            {
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathBuffData = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("ItemDataPath") && tLstr.Contains("="))
            {
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathItemData = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("ItemFormulaDataPath") && tLstr.Contains("="))
            {
                // Neither ItemDataPath nor ItemFormulaDataPath occurs inside the other, so the
                // substring test does not let one key capture the other's line despite the else-if
                // order.
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathItemFormulaData = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("ObjectiveDataPath") && tLstr.Contains("="))
            {
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathObjectiveData = tTheArgs[1];
                }
            }
            else if (tLstr.Contains("FeatureDataPath") && tLstr.Contains("="))
            {
                string[] tTheArgs = tLstr.Split(new char[] { '=', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (tTheArgs.Length == 2)
                {
                    _pathFeatureData = tTheArgs[1];
                }
            }
        }
        // The reader is closed before the stream it wraps; both are released only when the loop
        // finishes without an exception.
        sr.Close();
        sr.Dispose();

        TCFG.Close();
        TCFG.Dispose();
    }

    /// <summary>
    /// Returns false only when the value is absent from the dictionary chosen by type; any type
    /// with no case here returns true without a lookup. Scene and ActionClass are checked against
    /// LogicManager's dictionaries, and the other cases against this manager's own, which the load
    /// and add methods fill.
    /// </summary>
    public bool checkDataDict(ArgsInputType type, string value)
    {
        switch (type)
        {
            case ArgsInputType.Scene:
                if (!m_logic.sceneQueryDict.ContainsKey(value))
                    return false;
                break;

            case ArgsInputType.Event:
                if (!m_eventQueryDict.ContainsKey(value))
                    return false;
                break;

            case ArgsInputType.Item:
                if (!m_itemQueryDict.ContainsKey(value))
                    return false;
                break;

            case ArgsInputType.ItemClass:
                if (!m_itemClassQueryDict.ContainsKey(value))
                    return false;
                break;

            case ArgsInputType.Buff:
                if (!m_buffQueryDict.ContainsKey(value))
                    return false;
                break;

            case ArgsInputType.BuffClass:
                if (!m_buffClassQueryDict.ContainsKey(value))
                    return false;
                break;

            case ArgsInputType.ActionClass:
                if (!m_logic.actionQueryDict.ContainsKey(value))
                    return false;
                break;

            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// Overwrites any record with the same id, so repeated calls act as insert or update. The query
    /// entry is rebuilt from the record's id, name and canQuery, so a renamed record shows its new
    /// name. Nothing is written to disk here.
    /// </summary>
    public void addEventData(EventData data)
    {
        m_eventDataDict[data.id] = data;
        m_eventQueryDict[data.id] = new EditableDataDictItem(data.id, data.name, data.canQuery);
    }

    /// <summary>
    /// Same insert-or-update rule as addEventData, for buffs.
    /// </summary>
    public void addBuffData(BuffData data)
    {
        m_buffDataDict[data.id] = data;
        m_buffQueryDict[data.id] = new EditableDataDictItem(data.id, data.name, data.canQuery);
    }

    /// <summary>
    /// Same insert-or-update rule, for items.
    /// </summary>
    public void addItemData(ItemData data)
    {
        m_itemDataDict[data.id] = data;
        m_itemQueryDict[data.id] = new EditableDataDictItem(data.id, data.name, data.canQuery);
    }

    public void addItemFormulaData(ItemFormulaData data)
    {
        m_itemFormulaDataDict[data.id] = data;
        m_itemFormulaQueryDict[data.id] = new EditableDataDictItem(data.id, data.name, data.canQuery);
    }

    public void addObjectiveData(ObjectiveData data)
    {
        m_objectiveDataDict[data.id] = data;
        m_objectiveQueryDict[data.id] = new EditableDataDictItem(data.id, data.name, data.canQuery);
    }

    public void addFeatureData(FeatureData data)
    {
        m_featureDataDict[data.id] = data;
        m_featureQueryDict[data.id] = new EditableDataDictItem(data.id, data.name, data.canQuery);
    }

    /// <summary>
    /// 添加新的buff分类名
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool addNewBuffClass(EditableDataDictItem data)
    {
        // A duplicate id returns false and keeps the existing entry; the check is what stops
        // Dictionary.Add from throwing on the duplicate.
        if (m_buffClassQueryDict.ContainsKey(data.id))
            return false;
        m_buffClassQueryDict.Add(data.id, data);
        return true;
    }

    /// <summary>
    /// 添加新的道具分类名
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public bool addNewItemClass(EditableDataDictItem data)
    {
        // Same duplicate rule as addNewBuffClass, for item classes.
        if (m_itemClassQueryDict.ContainsKey(data.id))
            return false;
        m_itemClassQueryDict.Add(data.id, data);
        return true;
    }

    public bool addNewObjectiveClass(EditableDataDictItem data)
    {
        if (m_objectiveClassQueryDict.ContainsKey(data.id))
            return false;
        m_objectiveClassQueryDict.Add(data.id, data);
        return true;
    }

    public bool addNewFeatureMainClass(EditableDataDictItem data)
    {
        if (m_featureMainClassQueryDict.ContainsKey(data.id))
            return false;
        m_featureMainClassQueryDict.Add(data.id, data);
        return true;
    }

    public bool addNewFeatureSubClass(EditableDataDictItem data)
    {
        if (m_featureSubClassQueryDict.ContainsKey(data.id))
            return false;
        m_featureSubClassQueryDict.Add(data.id, data);
        return true;
    }

    /// <summary>
    /// 生成buffClassQueryDict至目标文件夹
    /// </summary>
    /// <returns>是否成功生成</returns>
    public bool writeBuffClassQueryDict(string path)
    {
        // Returns false only when the folder is missing. Otherwise it writes BuffClass.dict into
        // it and returns true whatever count saveDict reports; the count is only logged. The name
        // is appended directly, so the path needs a trailing separator.
        if (!Func.DirectoryExists(path))
            return false;
        var file = path + "BuffClass.dict";
        int count = EditableDataDictItem.saveDict(file, m_buffClassQueryDict);
        Debug.Log("Write [" + count + "] BuffClassDict.");
        return true;
    }

    /// <summary>
    /// 生成itemClassQueryDict至目标文件夹
    /// </summary>
    /// <returns>是否成功生成</returns>
    public bool writeItemClassQueryDict(string path)
    {
        // Same rule as writeBuffClassQueryDict, writing ItemClass.dict.
        if (!Func.DirectoryExists(path))
            return false;
        var file = path + "ItemClass.dict";
        int count = EditableDataDictItem.saveDict(file, m_itemClassQueryDict);
        Debug.Log("Write [" + count + "] ItemClassDict.");
        return true;
    }

    /// <summary>
    /// Same rule, writing ObjectiveClass.dict.
    /// </summary>
    public bool writeObjectiveClassQueryDict(string path)
    {
        if (!Func.DirectoryExists(path))
            return false;
        var file = path + "ObjectiveClass.dict";
        int count = EditableDataDictItem.saveDict(file, m_objectiveClassQueryDict);
        Debug.Log("Write [" + count + "] ObjectiveClassDict.");
        return true;
    }

    /// <summary>
    /// Same rule, writing FeatureMainClass.dict.
    /// </summary>
    public bool writeFeatureMainClassQueryDict(string path)
    {
        if (!Func.DirectoryExists(path))
            return false;
        var file = path + "FeatureMainClass.dict";
        int count = EditableDataDictItem.saveDict(file, m_featureMainClassQueryDict);
        Debug.Log("Write [" + count + "] FeatureMainClass.");
        return true;
    }

    /// <summary>
    /// Same rule, writing FeatureSubClass.dict.
    /// </summary>
    public bool writeFeatureSubClassQueryDict(string path)
    {
        if (!Func.DirectoryExists(path))
            return false;
        var file = path + "FeatureSubClass.dict";
        int count = EditableDataDictItem.saveDict(file, m_featureSubClassQueryDict);
        Debug.Log("Write [" + count + "] FeatureSubClass.");
        return true;
    }

    /// <summary>
    /// 生成EventNameDict至目标文件夹
    /// </summary>
    public void writeEventLoadNameDict(string path)
    {
        // Lists only the files directly inside the folder whose extension is exactly ".ent",
        // compared case-sensitively. It keeps their bare names without the folder and writes them
        // to EventName.dict in the same folder; the .dict file itself never passes the filter. A
        // missing folder writes and logs nothing.
        if (Func.DirectoryExists(path))
        {
            var fileNames = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Extension == ".ent")
                    fileNames.Add(file.Name);
            }
            Debug.Log("Write [" + BinaryFileDict.Write(path + "EventName.dict", fileNames) +
                "] EventNames.");
        }
    }

    /// <summary>
    /// 生成BuffNameDict至目标文件夹
    /// </summary>
    public void writeBuffLoadNameDict(string path)
    {
        // Same scan as writeEventLoadNameDict, keeping ".bf" files and writing BuffName.dict.
        if (Func.DirectoryExists(path))
        {
            List<string> fileNames = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Extension == ".bf")
                    fileNames.Add(file.Name);
            }
            Debug.Log("Write [" + BinaryFileDict.Write(path + "BuffName.dict", fileNames) +
                "] BuffNames.");
        }
    }

    public void writeItemLoadNameDict(string path)
    {
        // Same scan, keeping ".itm" files and writing ItemName.dict.
        if (Func.DirectoryExists(path))
        {
            List<string> fileNames = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Extension == ".itm")
                    fileNames.Add(file.Name);
            }
            Debug.Log("Write [" + BinaryFileDict.Write(path + "ItemName.dict", fileNames) +
                "] ItemNames.");
        }
    }

    public void writeItemFormulaLoadNameDict(string path)
    {
        // Same scan, keeping ".fml" files and writing ItemFormula.dict.
        if (Func.DirectoryExists(path))
        {
            List<string> fileNames = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if(file.Extension == ".fml")
                    fileNames.Add(file.Name);
            }
            Debug.Log("Write [" + BinaryFileDict.Write(path + "ItemFormula.dict", fileNames) + 
                "] ItemFormulaNames.");
        }
    }

    public void writeObjectiveLoadNameDict(string path)
    {
        // Same scan, keeping ".obt" files and writing Objective.dict.
        if (Func.DirectoryExists(path))
        {
            List<string> fileNames = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Extension == ".obt")
                    fileNames.Add(file.Name);
            }
            Debug.Log("Write [" + BinaryFileDict.Write(path + "Objective.dict", fileNames) +
                "] ObjectiveNames.");
        }
    }

    public void writeFeatureLoadNameDict(string path)
    {
        // Same scan, keeping ".fet" files and writing Feature.dict.
        if (Func.DirectoryExists(path))
        {
            List<string> fileNames = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(path);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (file.Extension == ".fet")
                    fileNames.Add(file.Name);
            }
            Debug.Log("Write [" + BinaryFileDict.Write(path + "Feature.dict", fileNames) +
                "] FeatureNames.");
        }
    }

	/// <summary>
	/// 加载指定目录下所有事件编辑数据
	/// </summary>
	/// <param name="path">指定目录</param>
	/// <returns>是否加载成功</returns>
    public bool loadEventDatas(string path)
    {
        // Rewrites EventName.dict from the folder's current .ent files first, so the list
        // BinaryData reads matches the folder. It then clears both dictionaries so nothing from an
        // earlier load survives, and returns true regardless of how many records loaded.
        writeEventLoadNameDict(path);
        m_eventDataDict.Clear();
        m_eventQueryDict.Clear();

        List<EventData> list = BinaryData.loadDataByNameDict<EventData>(path + "EventName.dict");
        // Sorting before insertion means the records are added in the comparer's order.
        list.Sort(new EditableDataComparer<EventData>());
        foreach (EventData data in list)
        {
            // Uses Add rather than the indexer, so two files with the same id make Dictionary.Add
            // throw ArgumentException. That exception is not caught here and leaves both
            // dictionaries partly filled.
            m_eventDataDict.Add(data.id, data);
            m_eventQueryDict.Add(data.id, new EditableDataDictItem(data.id, data.name, data.canQuery));
        }
        // Hands over the instance, not a copy, so later addEventData calls are visible through
        // LogicManager's eventQueryDict as well.
        m_logic.eventQueryDict = m_eventQueryDict;

        return true;
    }

	/// <summary>
	/// 加载指定目录下所有Buff编辑数据
	/// </summary>
	/// <param name="path">指定目录</param>
	/// <returns>是否加载成功</returns>
    public bool loadBuffDatas(string path)
    {
        // Same sequence as loadEventDatas for .bf files and BuffName.dict.
        writeBuffLoadNameDict(path);
        m_buffDataDict.Clear();
        m_buffQueryDict.Clear();

        List<BuffData> list = BinaryData.loadDataByNameDict<BuffData>(path + "BuffName.dict");
        list.Sort(new EditableDataComparer<BuffData>());
        foreach (BuffData data in list)
        {
            m_buffDataDict.Add(data.id, data);
            m_buffQueryDict.Add(data.id, new EditableDataDictItem(data.id, data.name, data.canQuery));
        }
        m_logic.buffQueryDict = m_buffQueryDict;

        return true;
    }

    /// <summary>
    /// 加载指定目录下的Buff分类文件
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public bool loadBuffClassDict(string path)
    {
        // The dictionary is passed by ref, so loadDict may replace the field. LogicManager
        // receives it only when loading succeeds and otherwise keeps what it held. A missing
        // folder returns false without touching either.
        if (!Directory.Exists(path))
            return false;

        bool result = EditableDataDictItem.loadDict(path + "BuffClass.dict", ref m_buffClassQueryDict);
        if(result)
            m_logic.buffClassQueryDict = m_buffClassQueryDict;
        return result;
    }

    /// <summary>
    /// 加载指定目录下所有Item编辑数据
    /// </summary>
    /// <param name="path">指定目录</param>
    /// <returns>是否加载成功</returns>
    public bool loadItemDatas(string path)
    {
        // Same sequence as loadEventDatas for .itm files and ItemName.dict.
        writeItemLoadNameDict(path);
        m_itemDataDict.Clear();
        m_itemQueryDict.Clear();

        List<ItemData> list = BinaryData.loadDataByNameDict<ItemData>(path + "ItemName.dict");
        list.Sort(new EditableDataComparer<ItemData>());
        foreach (ItemData data in list)
        {
            m_itemDataDict.Add(data.id, data);
            m_itemQueryDict.Add(data.id, new EditableDataDictItem(data.id, data.name, data.canQuery));
        }
        m_logic.itemQueryDict = m_itemQueryDict;

        return true;
    }

    /// <summary>
    /// 加载指定目录下的道具分类文件
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public bool loadItemClassDict(string path)
    {
        // Same pattern as loadBuffClassDict, with ItemClass.dict.
        if (!Directory.Exists(path))
            return false;

        bool result = EditableDataDictItem.loadDict(path + "ItemClass.dict", ref m_itemClassQueryDict);
        if (result)
            m_logic.itemClassQueryDict = m_itemClassQueryDict;
        return result;
    }

    public bool loadItemFormulaDatas(string path)
    {
        // Same sequence as loadEventDatas for .fml files and ItemFormula.dict.
        writeItemFormulaLoadNameDict(path);
        m_itemFormulaDataDict.Clear();
        m_itemFormulaQueryDict.Clear();

        List<ItemFormulaData> list = BinaryData.loadDataByNameDict<ItemFormulaData>(path + "ItemFormula.dict");
        list.Sort(new EditableDataComparer<ItemFormulaData>());
        foreach (ItemFormulaData data in list)
        {
            m_itemFormulaDataDict.Add(data.id, data);
            m_itemFormulaQueryDict.Add(data.id, new EditableDataDictItem(data.id, data.name, data.canQuery));
        }
        m_logic.itemFormulaQueryDict = m_itemFormulaQueryDict;

        return true;
    }

    public bool loadObjectiveDatas(string path)
    {
        // Same sequence as loadEventDatas for .obt files and Objective.dict.
        writeObjectiveLoadNameDict(path);
        m_objectiveDataDict.Clear();
        m_objectiveQueryDict.Clear();

        List<ObjectiveData> list = BinaryData.loadDataByNameDict<ObjectiveData>(path + "Objective.dict");
        list.Sort(new EditableDataComparer<ObjectiveData>());
        foreach (ObjectiveData data in list)
        {
            m_objectiveDataDict.Add(data.id, data);
            m_objectiveQueryDict.Add(data.id, new EditableDataDictItem(data.id, data.name, data.canQuery));
        }
        m_logic.objectiveQueryDict = m_objectiveQueryDict;

        return true;
    }

    public bool loadObjectiveClassDict(string path)
    {
        // Same pattern as loadBuffClassDict, with ObjectiveClass.dict.
        if (!Directory.Exists(path))
            return false;

        bool result = EditableDataDictItem.loadDict(path + "ObjectiveClass.dict", ref m_objectiveClassQueryDict);
        if (result)
            m_logic.objectiveClassQueryDict = m_objectiveClassQueryDict;
        return result;
    }

    public bool loadFeatureDatas(string path)
    {
        // Same sequence as loadEventDatas for .fet files and Feature.dict.
        writeFeatureLoadNameDict(path);
        m_featureDataDict.Clear();
        m_featureQueryDict.Clear();

        List<FeatureData> list = BinaryData.loadDataByNameDict<FeatureData>(path + "Feature.dict");
        list.Sort(new EditableDataComparer<FeatureData>());
        foreach (FeatureData data in list)
        {
            m_featureDataDict.Add(data.id, data);
            m_featureQueryDict.Add(data.id, new EditableDataDictItem(data.id, data.name, data.canQuery));
        }
        m_logic.featureQueryDict = m_featureQueryDict;

        return true;
    }

    public bool loadFeatureMainClassDict(string path)
    {
        // Same pattern as loadBuffClassDict, with FeatureMainClass.dict.
        if (!Directory.Exists(path))
            return false;

        bool result = EditableDataDictItem.loadDict(path + "FeatureMainClass.dict", ref m_featureMainClassQueryDict);
        if (result)
            m_logic.featureMainClassQueryDict = m_featureMainClassQueryDict;
        return result;
    }

    public bool loadFeatureSubClassDict(string path)
    {
        // Same pattern as loadBuffClassDict, with FeatureSubClass.dict.
        if (!Directory.Exists(path))
            return false;

        bool result = EditableDataDictItem.loadDict(path + "FeatureSubClass.dict", ref m_featureSubClassQueryDict);
        if (result)
            m_logic.featureSubClassQueryDict = m_featureSubClassQueryDict;
        return result;
    }

    /// <summary>
    /// 加载所有扩展方法库
    /// </summary>
    /// <returns>是否成功加载</returns>
    public bool loadLobjMethodEx(string filename)
    {
        // Forwards to LogicManager; init calls it with LobjMethodEx.cfg from _pathMethod.
        return m_logic.loadLobjMethodEx(filename);
    }

    public bool loadDicts(string path)
    {
        // Returns true whatever LogicManager.loadDicts does.
        m_logic.loadDicts(path);
        return true;
    }

    /// <summary>
    /// 加载逻辑条件和效果结点的配置文件
    /// 其中逻辑结点指示方法匀具有的条件/效果
    /// </summary>
    public bool loadLobjdata()
    {
        // A missing or zero-length LobjData.cfg returns false before any reader is opened.
        string tFilePath = pathConfig + "LobjData.cfg";
        if (!File.Exists(tFilePath))
        {
            return false;
        }

        FileInfo tFileInfo = new FileInfo(tFilePath);
        if (tFileInfo.Length == 0)
        {
            return false;
        }

	    // With XmlResolver set to null the reader does not fetch external DTDs or entities.
	    XmlReader xReader = new XmlTextReader(tFilePath) { XmlResolver = null };
	    // Steps to the document root so the loop below sees only elements inside it; this step
	    // runs before the try block.
	    do
	    { xReader.Read(); }
	    while (xReader.NodeType != XmlNodeType.Element);
	    try
	    {
	    		// Every element met at this level must be a Type, and its condition and effect
	    		// children are consumed inside the case. For example, Type condNum="2" funcNum="1"
	    		// followed by three elements puts the first two in condList and the third in
	    		// funcList, whatever their element names.
	    		while (xReader.Read ())
			    {
			        if (xReader.NodeType == XmlNodeType.Element)
			        {
			        switch (xReader.Name)
			        	{
					    case "Type":
					    // 解读逻辑类型
                            LogicObjData tLobjData = new LogicObjData();
					        tLobjData.type = xReader.GetAttribute("name");
					        // A repeated type name keeps the first LogicObjData. The repeated
					        // block's methods are still read, which keeps the reader in step, but
					        // they go into an object that is not stored.
					        if (!m_dataDict.ContainsKey(tLobjData.type))
					            m_dataDict[tLobjData.type] = tLobjData;

					        //条件/效果个数
					        int condNum = int.Parse (xReader.GetAttribute ("condNum"));
					        // A missing or non-numeric count throws, and the catch turns that into
					        // false; types already added stay in m_dataDict.
					        int funcNum = int.Parse (xReader.GetAttribute ("funcNum"));

                            // 条件解析
                            for (int i = 0; i < condNum; i++)
					        {
					            // Skips end tags, whitespace and text so each pass lands on the
					            // next element; elements are counted, not matched by name or
					            // nesting.
					            do 
					        	{ xReader.Read(); } 
					        	while (xReader.NodeType != XmlNodeType.Element);
					            // showDesc is optional and defaults to false; when present it must
					            // parse as a boolean, or the whole load fails through the catch.
					            // The format string comes from the attribute spelled "fomat".
					            string showDesc = xReader.GetAttribute("showDesc");
                                tLobjData.condList.Add(new MethodInfo(xReader.GetAttribute("name"), xReader.GetAttribute("fomat"),xReader.GetAttribute("desc") ,
                                    showDesc == null ? false : bool.Parse(showDesc)));
                            }
					        // 效果查找
					        for (int i = 0; i < funcNum; i++)
					        {
			            		do 
					        	{ xReader.Read(); } 
					        	while(xReader.NodeType != XmlNodeType.Element);
					            string showDesc = xReader.GetAttribute("showDesc");
                                tLobjData.funcList.Add(new MethodInfo(xReader.GetAttribute("name"),xReader.GetAttribute("fomat"),xReader.GetAttribute("desc") ,
                                    showDesc == null ? false : bool.Parse(showDesc)));
					        }
                            break;

                            default:
                            // Any element other than Type ends the load with false, and entries
                            // added before it remain.
                            xReader.Close();
                            return false;
			        	}
			        }
		        }
	    }
	    catch (Exception e)
	    {
		    // The exception is logged, the reader closed and false returned, with m_dataDict
		    // keeping whatever was added before the failure.
		    xReader.Close();
		    Debug.LogException(e);
		    return false;
	    }
	    xReader.Close();
	    return true;
    }

	/// <summary>
	/// 读取逻辑结点的子树信息
	/// </summary>
	/// <param name="xReader">文档读取对象</param>
	/// <param name="num">子树节点个数</param>
	/// <param name="root">父结点</param>
    private void _loadNode(XmlReader xReader, int num, NodeData root)
    {
        // Reads num nodes in document order, recursing after each one for its childNum children,
        // so the tree shape comes from the counts alone and not from XML nesting. For example, a
        // root with childNum="2" whose first element has childNum="1" expects the order child A,
        // A's child, child B.
        for (int i = 0; i < num; i++)
        {
            do 
            { xReader.Read(); } 
            while (xReader.NodeType != XmlNodeType.Element);

            // 当前结点
            NodeData tNodeData = new NodeData();
            tNodeData.name = xReader.GetAttribute("name");
            tNodeData.type = xReader.GetAttribute("type");
			// childNum is required; a missing or non-numeric value throws up to loadNodeTree's
			// catch.
			int childNum = int.Parse (xReader.GetAttribute ("childNum"));

			// 加入子结点
			root.children.Add(tNodeData.name, tNodeData);
			// Each child is keyed by its name under its parent and keeps a link back to that
			// parent.
			tNodeData.parent = root;

            // 构建子树
			_loadNode(xReader , childNum, tNodeData);
        }
    }

    /// <summary>
    /// Recursively copies each child of the index tree into a NodeData with the same name. Its type
    /// is the runtime type name of the child's object, an AttributeSwitch gets "_" plus its tag
    /// (tag "Hp" gives "AttributeSwitch_Hp"), and a child with no object gets an empty type. These
    /// strings are the keys buildCondDesc and buildFuncDesc use in lobjTypeDataDict.
    /// </summary>
    public void buildNodeTree(IndexNode<ILogicObject> idxNodeRoot, NodeData nodeRoot)
    {
        foreach (IndexNode<ILogicObject> child in idxNodeRoot.children.Values)
        {
            // 构建逻辑节点类型
            NodeData nodeData = new NodeData();
            nodeData.name = child.name;
            nodeRoot.children.Add(nodeData.name, nodeData);
            nodeData.parent = nodeRoot;
            string objType = string.Empty;
            if (child.obj != null)
            {
                objType = child.obj.GetType().Name;
                if (child.obj is AttributeSwitch)
                    objType += "_" + (child.obj as AttributeSwitch).tag;
            }
            nodeData.type = objType;

            // 构建逻辑树
            buildNodeTree(child, nodeData);
        }
    }

    /// <summary>
    /// 读取事件配置最左边分支
    /// 根节点No为1,构建条件/效果时只接受该分支的事务类型
    /// 这些分支是服务器可执行的函数API
    /// </summary>
    public bool loadNodeTree()
    {
        // A missing or empty NodeTree.cfg returns false and leaves the current tree.
        string tFilePath = pathConfig + "NodeTree.cfg";
        if (!File.Exists(tFilePath))
        {
            return false;
        }

        FileInfo tFileInfo = new FileInfo(tFilePath);
        if (tFileInfo.Length == 0)
        {
            return false;
        }

        XmlReader xReader = new XmlTextReader(tFilePath) { XmlResolver = null };
        try
        {
            while (xReader.Read())
            {
                // Only the first element named Node anywhere in the document is used, and the loop
                // breaks after building it. With no Node element the tree is left unchanged and
                // true is still returned.
                if (xReader.NodeType == XmlNodeType.Element && xReader.Name == "Node")
                {
                    int childNum = int.Parse(xReader.GetAttribute("childNum"));

                    // 创建根结点
                    m_root = new NodeData();
                    // m_root is replaced before the subtree is read, so a parse failure partway
                    // leaves a partial tree in place while returning false.
                    m_root.name = xReader.GetAttribute("name");
                    m_root.type = xReader.GetAttribute("type");

                    // 构建结点树
                    _loadNode(xReader, childNum, m_root);

                    break;
                }
            }
        }
        catch(Exception e)
        {
            xReader.Close();
            Debug.LogException(e);
            return false;
        }
        xReader.Close();
        return true;
    }

	/// <summary>
	/// 加载所有的方法块 (按块来折叠方法类的目录)
	/// </summary>
	/// <param name="path">指定目录</param>
    public void loadMethodBlockConfig(string path)
    {
        // Only PlayerEvent.blk is loaded, and its success flag is discarded.
        _loadMethodBlockData(path, "PlayerEvent.blk");
    }

    private bool _loadMethodBlockData(string path, string name)
    {
        string file = path + name;

        // The sheet key drops the last four characters, so "PlayerEvent.blk" becomes
        // "PlayerEvent"; a name shorter than four characters throws.
        string sheetName = name.Substring(0, name.Length - 4);
        // An existing inner dictionary is reused, so loading the same file again adds only object
        // names not already present.
        if (!m_methodBlockDict.ContainsKey(sheetName))
        {
            m_methodBlockDict[sheetName] = new Dictionary<string, MethodBlockInfo>();
        }
        Dictionary<string, MethodBlockInfo> localDict = m_methodBlockDict[sheetName];

        // The whole file is read into memory first and parsed from a MemoryStream.
        MemoryStream ms = new MemoryStream(Func.readBytes(file));
        XmlReader xReader = new XmlTextReader(ms) { XmlResolver = null };
        // Skips to the root element; the loop then expects only Item elements at the next level.
        do
        { xReader.Read(); }
        while (xReader.NodeType != XmlNodeType.Element);
        try
        {
            while (xReader.Read())
            {
                if (xReader.NodeType == XmlNodeType.Element)
                {
                    switch (xReader.Name)
                    {
                        case "Item":
                            MethodBlockInfo mbi = new MethodBlockInfo();

                            mbi.objName = xReader.GetAttribute("name");
                            // A repeated object name keeps the first entry. The repeated Item is
                            // still parsed to its end tag so the reader stays in step, but into an
                            // object that is not stored.
                            if (!localDict.ContainsKey(mbi.objName))
                            {
                                localDict[mbi.objName] = mbi;
                            }

                            string showAll = xReader.GetAttribute("showAll");
                            // Only the exact lowercase "true" sets the flag; "True" or "1" leave
                            // it false.
                            if (showAll != null && showAll == "true")
                            {
                                mbi.showAll = true;
                            }

                            // Consumes the Item's contents up to its closing tag. Child element
                            // names are accepted in three spellings and other elements are
                            // skipped. Each name attribute is added in file order, duplicates
                            // included.
                            while (xReader.Read())
                            {
                                if (xReader.NodeType == XmlNodeType.EndElement && xReader.Name == "Item")
                                {
                                    break;
                                }
                                if (xReader.NodeType == XmlNodeType.Element)
                                {
                                    if (xReader.Name == "Cond" || xReader.Name == "COND" || xReader.Name == "cond")
                                    {
                                        mbi.condNameList.Add(xReader.GetAttribute("name"));
                                    }
                                    else if (xReader.Name == "Func" || xReader.Name == "FUNC" || xReader.Name == "func")
                                    {
                                        mbi.funcNameList.Add(xReader.GetAttribute("name"));
                                    }
                                }
                            }
                            break;

                        default:
                            // Any element other than Item at this level makes the load return
                            // false, and items already added stay in the dictionary.
                            xReader.Close();
                            return false;
                    }
                }
            }
        }
        catch (Exception e)
        {
            xReader.Close();
            Debug.LogException(e);
            return false;
        }
        xReader.Close();
        ms.Close();
        ms.Dispose();
        return true;
    }

    /// <summary>
    /// Resolves a condition in two steps. First the extension library is searched under the last
    /// path segment; only if no extension method there has the condition's name is the node tree
    /// walked along the full path, and the found node's type looked up in lobjTypeDataDict's
    /// condition list. An extension match whose checkData rejects the arguments stops there with an
    /// empty result. Each failure logs a warning and returns an empty string.
    /// </summary>
    public string buildCondDesc(ConditionEntry ce)
    {
        // The last path segment names the object type, so paths ending in "Player" give "Player".
        string objType = ce.paths[ce.paths.Count - 1];
        string condDesc = string.Empty;

        MethodInfo mi = null;
        LogicNodeManager lnm = LogicNodeManager.instance;
        bool isCondition = false;

        // 根据类型查找扩展方法
        if (lnm.lobjMethodExDict.ContainsKey(objType))
        {
            foreach (MethodInfoEx mix in lnm.lobjMethodExDict[objType].condMethodExList)
            {
                if (mix.name == ce.condName)
                {
                    if (!mix.checkData(ce.argsStr))
                    {
                        Debug.LogWarning("配置参数格式不匹配! :" + objType + "/" + ce.condName + "/" + mix.methodName);
                        return string.Empty;
                    }
                    mi = mix;
                    isCondition = true;
                    break;
                }
            }
        }

        if (!isCondition) // 根据结构查找扩逅方法
        {
            // The path is copied into a queue so find can consume segments without changing
            // ce.paths; a path that matches no node logs a warning and returns empty.
            NodeData data = lnm.root.find(new Queue<string>(ce.paths));
            if (data == null)
            {
                Debug.LogWarning("节点路径错误! :" + objType + "/" 
                                + ce.condName + "Path:" + condDesc);
                return string.Empty;
            }
            // The found node's type must be a key of lobjTypeDataDict, otherwise the indexer
            // throws KeyNotFoundException, which is not caught here.
            foreach (MethodInfo mx in lnm.lobjTypeDataDict[root.find(new Queue<string>(ce.paths)).type].condList)
            {
                if (mx.name == ce.condName)
                {
                    isCondition = true;
                    mi = mx;
                    break;
                }
            }
        }

        if (!isCondition)
        {
            Debug.LogWarning("条件方法名错误! :" + objType + "/" + ce.condName);
            return string.Empty;
        }

        // 构建条件
        string method = mi.desc == string.Empty ? objType + mi.name : mi.desc;
        // With an empty desc the label is the type plus the method name ("Player" and "IsDead"
        // give "PlayerIsDead"); otherwise desc is used as is. mi.argsFormat goes through
        // buildArgsFormats and then, with argsStr and the label, into buildMethodDesc, whose out
        // value is returned.
        LogicManager.buildMethodDesc(LogicManager.buildArgsFormats(mi.argsFormat), ce.argsStr, method, out condDesc);
        return condDesc;
    }

    /// <summary>
    /// Same two-step lookup as buildCondDesc, using the extension library's function list and the
    /// node type's funcList and matching on funcName; each failure logs a warning and returns an
    /// empty string.
    /// </summary>
    public string buildFuncDesc(FunctionEntry fe)
    {
        string funcDesc = string.Empty;

        string objType = fe.paths[fe.paths.Count - 1];

        MethodInfo mi = null;
        LogicNodeManager lnm = LogicNodeManager.instance;
        bool isFunction = false;

        // 根据类型查找扩展方法
        if (lnm.lobjMethodExDict.ContainsKey(objType))
        {
            foreach (MethodInfoEx mix in lnm.lobjMethodExDict[objType].funcMethodExList)
            {

                if (mix.name == fe.funcName)
                {
                    // As for conditions, a name match with rejected arguments ends the lookup here
                    // instead of trying the node tree.
                    if (!mix.checkData(fe.argsStr))
                    {
                        Debug.LogWarning("配置参数格式不匹配! :" + objType + "/" + fe.funcName + "/" + mix.methodName);
                        return string.Empty;
                    }
                    mi = mix;
                    isFunction = true;
                    break;
                }
            }
        }
        if (!isFunction)
        {
            NodeData data = lnm.root.find(new Queue<string>(fe.paths));
            if (data == null)
            {
                Debug.LogWarning("节点路径错误! :" + objType + "/" 
                                + fe.funcName + "Path:" + funcDesc);
                return string.Empty;
            }
            // Same requirement as for conditions: the found node's type must exist in
            // lobjTypeDataDict.
            foreach (MethodInfo mx in lnm.lobjTypeDataDict[root.find(new Queue<string>(fe.paths)).type].funcList)
            {
                if (mx.name == fe.funcName)
                {
                    mi = mx;
                    isFunction = true;
                    break;
                }
            }
        }

        if (!isFunction)
        {
            Debug.LogWarning("效果方法名错误! :" + objType + "/" + fe.funcName);
            return string.Empty;
        }

        // 构建效果
        string methodDesc = mi.desc == string.Empty ? objType + mi.name : mi.desc;
        // Same label rule as buildCondDesc: type plus method name when desc is empty, else desc.
        LogicManager.buildMethodDesc(LogicManager.buildArgsFormats(mi.argsFormat), fe.argsStr, methodDesc, out funcDesc);
        return funcDesc;
    }
}
