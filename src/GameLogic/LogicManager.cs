/*
 * Keeps one lazily created manager that holds the logic-object index tree, registries of logic
 * objects and variables, and id-to-name dictionaries read from .dict files. Function and condition
 * entries are built either by resolving a path in the tree or by looking up a registered object by
 * name. The editor helpers turn argument strings into readable descriptions by replacing ids with
 * names from those dictionaries; until loadDicts fills them, every lookup fails and the raw ids
 * are kept. Method extensions are read from XML into MethodInfoEx records, which parse "argsN"
 * attributes into value and dropdown kinds and then check and translate argument strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;

using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// Singleton that owns all lookup state. Members reach it through the instance property, and
    /// the static helpers below read that shared instance.
    /// </summary>
    public class LogicManager
    {
        /// <summary>
        /// Logic object placed at the top of the index tree. It has a fixed title and no functions
        /// or conditions of its own.
        /// </summary>
        public class RootLogicObject : ILogicObject
        {
            public string titleName
            {
                get { return "其他"; }
            }

            /// <summary>
            /// The root exposes no functions, so callers that read this dictionary get null, not an
            /// empty dictionary.
            /// </summary>
            public Dictionary<string, FunctionData> functionDict
            {
                get { return null; }
            }

            public Dictionary<string, ConditionData> conditionDict
            {
                get { return null; }
            }

            /// <summary>
            /// Wraps this object in a new index node with a fixed label. init calls it once to
            /// create the tree's root.
            /// </summary>
            public IndexNode<ILogicObject> createIndexNode()
            {
                return new IndexNode<ILogicObject>("选项", this);
            }
        }

        #region 常用的

        /// <summary>
        /// Private so that the instance property is the only way to create the manager, which
        /// ensures init runs on the one object that exists.
        /// </summary>
        private LogicManager()
        {

        }

        /// <summary>
        /// Set after the first successful loadDicts call, so later calls return early even if they
        /// pass a different path.
        /// </summary>
        private bool dictLoaded = false;

        private static LogicManager _instance = null;

        /// <summary>
        /// The first access creates the manager and runs init, so _root is never null once instance
        /// has returned.
        /// </summary>
        public static LogicManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LogicManager();
                    _instance.init();
                }
                return _instance;
            }
        }

        #endregion

        #region 查询数据

        /// <summary>
        /// Every entry's buildDynamicDatas is called by buildMethodDatas. Conditions are processed
        /// before functions.
        /// </summary>
        public List<ConditionEntry> allCondList = new List<ConditionEntry>();
        public List<FunctionEntry> allFuncList = new List<FunctionEntry>();

        #endregion


        #region 数据

        /// <summary>
        /// Top node of the logic-object tree. find and findLogicObject both start their walk here.
        /// </summary>
        private IndexNode<ILogicObject> _root;
        /// <summary>
        /// Registered logic objects keyed by titleName. The by-name entry builders index into it
        /// directly.
        /// </summary>
        private Dictionary<string, ILogicObject> _logicObjectDist = new Dictionary<string, ILogicObject>();
        /// <summary>
        /// Variables keyed by the owner's title joined to the variable name with no separator, so
        /// owner "Hero" with variable "Hp" gives "HeroHp".
        /// </summary>
        private Dictionary<string, VariateObject> _logicVariateDist = new Dictionary<string, VariateObject>();

        private static Dictionary<string, int> ls;

        /// <summary>
        /// Extension records keyed by the "name" attribute of each Item element that
        /// loadLobjMethodEx reads.
        /// </summary>
        private Dictionary<string, LobjMethodExtend> m_lobjMethodExDict = new Dictionary<string, LobjMethodExtend>();

        /// <summary>
        /// Each query dictionary maps an id string to an EditableDataDictItem. matchObjIndexValue
        /// reads the item's name to show in descriptions.
        /// </summary>
        private Dictionary<string, EditableDataDictItem> m_eventQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_eventClassQueryDict = new Dictionary<string, EditableDataDictItem>();

        private Dictionary<string, EditableDataDictItem> m_sceneQueryDict = new Dictionary<string, EditableDataDictItem>();

        private Dictionary<string, EditableDataDictItem> m_buffQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_buffClassQueryDict = new Dictionary<string, EditableDataDictItem>();
	    private Dictionary<string, EditableDataDictItem> m_itemQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_itemClassQueryDict = new Dictionary<string, EditableDataDictItem>();

        private Dictionary<string, EditableDataDictItem> m_actionQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_actionClassQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_skillQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_zealQueryDict = new Dictionary<string, EditableDataDictItem>();

        private Dictionary<string, EditableDataDictItem> m_itemMakeClassQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_itemFormulaQueryDict = new Dictionary<string, EditableDataDictItem>();

        private Dictionary<string, EditableDataDictItem> m_objectiveQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_objectiveClassQueryDict = new Dictionary<string, EditableDataDictItem>();

        private Dictionary<string, EditableDataDictItem> m_featureQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_featureMainClassQueryDict = new Dictionary<string, EditableDataDictItem>();
        private Dictionary<string, EditableDataDictItem> m_featureSubClassQueryDict = new Dictionary<string, EditableDataDictItem>();

        #endregion

        #region 属性

        public IndexNode<ILogicObject> root
        {
            get { return _root; }
        }

        public Dictionary<string, ILogicObject> logicObjectDist
        {
            get { return _logicObjectDist; }
        }

        public Dictionary<string, VariateObject> logicVariateDist
        {
            get { return _logicVariateDist; }
        }

        public Dictionary<string, LobjMethodExtend> lobjMethodExDict
        {
            get { return m_lobjMethodExDict; }
        }

        /// <summary>
        /// The setters replace a whole dictionary. Because matchObjIndexValue reads through these
        /// properties on the singleton, a replaced dictionary takes effect on the next lookup.
        /// </summary>
        public Dictionary<string, EditableDataDictItem> eventQueryDict
        {
            get { return m_eventQueryDict; }
            set { m_eventQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> eventClassQueryDict
        {
            get { return m_eventClassQueryDict; }
            set { m_eventClassQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> sceneQueryDict
        {
            get { return m_sceneQueryDict; }
            set { m_sceneQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> buffQueryDict
        {
            get { return m_buffQueryDict; }
            set { m_buffQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> buffClassQueryDict
        {
            get { return m_buffClassQueryDict; }
            set { m_buffClassQueryDict = value; }
        }

	    public Dictionary<string, EditableDataDictItem> itemQueryDict
        {
            get { return m_itemQueryDict; }
            set { m_itemQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> itemClassQueryDict
        {
            get { return m_itemClassQueryDict; }
            set { m_itemClassQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> actionQueryDict
        {
            get { return m_actionQueryDict; }
            set { m_actionQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> actionClassQueryDict
        {
            get { return m_actionClassQueryDict; }
            set { m_actionClassQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> skillQueryDict
        {
            get { return m_skillQueryDict; }
            set { m_skillQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> zealQueryDict
        {
            get { return m_zealQueryDict; }
            set { m_zealQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> itemMakeClassQueryDict
        {
            get { return m_itemMakeClassQueryDict; }
            set { m_itemMakeClassQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> itemFormulaQueryDict
        {
            get { return m_itemFormulaQueryDict; }
            set { m_itemFormulaQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> objectiveQueryDict
        {
            get { return m_objectiveQueryDict; }
            set { m_objectiveQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> objectiveClassQueryDict
        {
            get { return m_objectiveClassQueryDict; }
            set { m_objectiveClassQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> featureQueryDict
        {
            get { return m_featureQueryDict; }
            set { m_featureQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> featureMainClassQueryDict
        {
            get { return m_featureMainClassQueryDict; }
            set { m_featureMainClassQueryDict = value; }
        }

        public Dictionary<string, EditableDataDictItem> featureSubClassQueryDict
        {
            get { return m_featureSubClassQueryDict; }
            set { m_featureSubClassQueryDict = value; }
        }


        #endregion

        #region 基本功能（构建，功能缓存）
        
        /// <summary>
        /// Rebuilds the root node from a new RootLogicObject. Calling it again would drop any
        /// children that were attached to the previous root.
        /// </summary>
        public bool init()
        {
            _root = new RootLogicObject().createIndexNode();
            return true;
        }

        //注册
        public bool registerLogicObject(ILogicObject lo)
        {
            // The first object registered under a title is kept. A duplicate is refused with a
            // warning and false, and the stored object stays as it was.
            if (_logicObjectDist.ContainsKey(lo.titleName))
            {
                Debug.LogWarning("逻辑对象重名!: " + lo.titleName);
                return false;
            }
            _logicObjectDist[lo.titleName] = lo;
            return true;
        }

        //注册
        public bool registerLogicVariate(ILogicObject owner, VariateObject vo)
        {
            // Uses the same keep-first rule as registerLogicObject: a name already present logs a
            // warning and returns false.
            string name = owner.titleName + vo.name;
            if (_logicVariateDist.ContainsKey(name))
            {
                Debug.LogWarning("逻辑变量重名!: " + name);
                return false;
            }
            _logicVariateDist[name] = vo;
            return true;
        }

        /// <summary>
        /// Resolves the path through the tree. When the path resolves, the entry is built around
        /// the found node; when it does not, the raw path, name and argument string are stored so
        /// the entry can still be saved or shown.
        /// </summary>
        public static FunctionEntry buildFunctionEntry(List<string> paths, string funcName, string valueStr)
        {
            IndexNode<ILogicObject> node = instance._root.find(paths);
            FunctionEntry entry;
            if (node == null)
            {
                entry = new FunctionEntry();
                entry.paths = paths;
                entry.funcName = funcName;
                entry.argsStr = valueStr;
            }
            else entry = new FunctionEntry(true, node, funcName, valueStr);
            return entry;
        }

        /// <summary>
        /// Looks the object up by title and builds a fresh index node from it. A title that was
        /// never registered throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public static FunctionEntry buildFunctionEntry(string logicObjName, string funcName, string valueStr)
        {
            ILogicObject logicObject = instance._logicObjectDist[logicObjName];
            return new FunctionEntry(false, logicObject.createIndexNode(), funcName, valueStr);
        }

        /// <summary>
        /// Mirrors the path-based buildFunctionEntry for conditions. An unresolved path yields an
        /// entry that holds only the raw path, name and argument string.
        /// </summary>
        public static ConditionEntry buildConditionEntry(List<string> paths, string condName, string valueStr)
        {
            IndexNode<ILogicObject> node = instance._root.find(paths);
            ConditionEntry entry;
            if (node == null)
            {
                entry = new ConditionEntry();
                entry.paths = paths;
                entry.condName = condName;
                entry.argsStr = valueStr;
            }
            else
                entry = new ConditionEntry(true, node, condName, valueStr);
            return entry;
        }

        /// <summary>
        /// Condition counterpart of the by-name function builder. It also throws when the title is
        /// not registered.
        /// </summary>
        public static ConditionEntry buildConditionEntry(string logicObjName, string condName, string valueStr)
        {
            ILogicObject logicObject = instance._logicObjectDist[logicObjName];
            return new ConditionEntry(false, logicObject.createIndexNode(), condName, valueStr);
        }

        #endregion

		#region 动态数据编辑器
        /// <summary>
        /// Builds readable text from a description template. If the template has bracket
        /// placeholders, "[i]" is replaced with the name looked up for the i-th value; if not, the
        /// looked-up names are appended to desc separated by commas. Returns false when a lookup
        /// fails, but still produces a result with the raw value in its place. Example: desc "Go to
        /// [0] after [1]", format [Scene], args "s1,3" gives "Go to &lt;name of s1&gt; after 3".
        /// </summary>
        public static bool buildMethodDesc(List<ArgsInputType> argsFormatList, string args, string desc, out string result)
        {
            // Empty pieces are dropped, so "a,,b" gives two values and every later value moves one
            // position toward the front.
            string[] arr = args.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            bool isSuccess = true;
            // A template needs both '[' and ']' somewhere to count as placeholder style. Otherwise
            // the names are appended to desc.
            if (desc.Contains("[") && desc.Contains("]"))
            {
                int argsCount = 0;
                // 参数格式<分割点[x]、自增[i]、自身指向切点[x]为变量, 或者从逗号开始为普通类型>
                if (arr.Length < argsFormatList.Count)
                {
                    result = "错误数据";
                    return false;
                }
                // The first argsFormatList.Count values are typed and get translated through
                // matchObjIndexValue. The earlier length check ensures arr has at least that many.
                for (int i = 0; i < argsFormatList.Count; i++)
                {
                    var argsFormatType = argsFormatList[i];
                    var argsValue = arr[i];

                    // A typed value whose "[i]" does not appear in desc is still counted but adds
                    // nothing to the text.
                    string obsStr = "[" + i + "]";
                    if (desc.Contains(obsStr))
                    {
                        string str;
                        // A failed lookup clears isSuccess but does not stop the loop, so the
                        // remaining placeholders are still filled in.
                        isSuccess &= matchObjIndexValue(argsFormatType, argsValue, out str);
                        desc = desc.Replace(obsStr, str);
                    }

                    argsCount++;
                }

                // Values beyond the typed formats are inserted verbatim. With the formats [Scene]
                // and the args "s1,3", the "3" replaces "[1]" unchanged.
                if (arr.Length > argsCount)
                {
                    for (int j = argsCount; j < arr.Length; j++)
                    {
                        var argsValue = arr[j];
                        string obsStr = "[" + j + "]";
                        if (desc.Contains(obsStr))
                        {
                            desc = desc.Replace(obsStr, argsValue);
                        }
                    }
                }
            }
            else
            {
                // 参数格式分割点,
                if (arr.Length < argsFormatList.Count)
                {
                    result = "错误数据";
                    return false;
                }
                // Each translated value is appended with a trailing comma. With desc "Buy " and
                // one Item value, the text becomes "Buy <item name>," before the last comma is
                // trimmed.
                for (int i = 0; i < argsFormatList.Count; i++)
                {
                    string oStr;
                    isSuccess &= matchObjIndexValue(argsFormatList[i], arr[i], out oStr);
                    desc += oStr + ",";
                }
                // Drops the comma appended after the last name, when at least one format was
                // processed.
                if (argsFormatList.Count > 0)
                    desc = desc.Substring(0, desc.Length - 1);
            }

            // 还剩余的值
            desc = desc.Replace("[", string.Empty);
            // Together with the line above, this removes the brackets of any placeholder that got
            // no value, so a leftover "[5]" appears as "5".
            desc = desc.Replace("]", string.Empty);

            result = desc;

            // True only if every typed lookup succeeded. When there are too few values, the method
            // returned earlier with a fixed error text.
            return isSuccess;
        }

        /// <summary>
        /// Translates one id into its display name using the dictionary that matches the argument
        /// type. A missing id returns false and leaves result as the raw value.
        /// </summary>
        public static bool matchObjIndexValue(ArgsInputType type, string value, out string result)
        {
            // Types without a case below, such as numeric kinds, fall through with result set to
            // the raw value and a return of true.
            result = value;
            switch (type)
            {
                case ArgsInputType.Scene:
                    if (!instance.sceneQueryDict.ContainsKey(value))
                    {
                        return false;
                    }
                    result = instance.sceneQueryDict[value].name;
                    break;
                case ArgsInputType.Event:
                    if (!instance.eventQueryDict.ContainsKey(value))
                        return false;
                    result = instance.eventQueryDict[value].name;
                    break;
                case ArgsInputType.EventClass:
                    if (!instance.eventClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.eventClassQueryDict[value].name;
                    break;

                case ArgsInputType.Item:
                    if (!instance.itemQueryDict.ContainsKey(value))
                        return false;
                    result = instance.itemQueryDict[value].name;
                    break;
                case ArgsInputType.ItemClass:
                    if (!instance.itemClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.itemClassQueryDict[value].name;
                    break;
                // ItemState ids are looked up in the item dictionary, the same one the Item case
                // uses.
                case ArgsInputType.ItemState:
                    if (!instance.itemQueryDict.ContainsKey(value))
                        return false;
                    result = instance.itemQueryDict[value].name;
                    break;

                case ArgsInputType.Buff:
                    if (!instance.buffQueryDict.ContainsKey(value))
                        return false;
                    result = instance.buffQueryDict[value].name;
                    break;
                case ArgsInputType.BuffClass:
                    if (!instance.buffClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.buffClassQueryDict[value].name;
                    break;

                case ArgsInputType.Action:
                    if (!instance.actionQueryDict.ContainsKey(value))
                        return false;
                    result = instance.actionQueryDict[value].name;
                    break;
                case ArgsInputType.ActionClass:
                    if (!instance.actionClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.actionClassQueryDict[value].name;
                    break;

                case ArgsInputType.ItemFormula:
                    if (!instance.itemFormulaQueryDict.ContainsKey(value))
                        return false;
                    result = instance.itemFormulaQueryDict[value].name;
                    break;
                case ArgsInputType.ItemMakeClass:
                    if (!instance.itemMakeClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.itemMakeClassQueryDict[value].name;
                    break;

                case ArgsInputType.Objective:
                    if (!instance.objectiveQueryDict.ContainsKey(value))
                        return false;
                    result = instance.objectiveQueryDict[value].name;
                    break;
                case ArgsInputType.ObjectiveClass:
                    if (!instance.objectiveClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.objectiveClassQueryDict[value].name;
                    break;

                case ArgsInputType.Feature:
                    if (!instance.featureQueryDict.ContainsKey(value))
                        return false;
                    result = instance.featureQueryDict[value].name;
                    break;
                case ArgsInputType.FeatureMainClass:
                    if (!instance.featureMainClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.featureMainClassQueryDict[value].name;
                    break;
                case ArgsInputType.FeatureSubClass:
                    if (!instance.featureSubClassQueryDict.ContainsKey(value))
                        return false;
                    result = instance.featureSubClassQueryDict[value].name;
                    break;
            }
            // Reached when the lookup succeeded or the type needs no lookup.
            return true;
        }

        /// <summary>
        /// Turns a comma-separated list of type names into enum values, skipping empty pieces, so
        /// "Scene,,Item" gives [Scene, Item].
        /// </summary>
        public static List<ArgsInputType> buildArgsFormats(string argsFormat)
        {
            var strs = argsFormat.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var list = new List<ArgsInputType>();

            foreach (string s in strs)
            {
                // Enum.Parse is case-sensitive here and throws ArgumentException on a name that
                // ArgsInputType does not define.
                list.Add((ArgsInputType) Enum.Parse(typeof(ArgsInputType), s));
            }
            return list;
        }
        #endregion

        #region 其他功能（遍历查询）

        /// <summary>
        /// Walks from the root, taking one child per key in list order. At the first missing key it
        /// logs a warning and returns null.
        /// </summary>
        public ILogicObject findLogicObject(List<string> paths)
        {
            IndexNode<ILogicObject> current = _root;
            foreach (string key in paths)
            {
                if (current == null || !current.children.ContainsKey(key))
                {
                    Debug.LogWarning("错误的路径! :" + key + "(" + paths.ToString() + ")");
                    return null;
                }

                current = current.children[key];
            }
            // An empty path never enters the loop and returns the root's own object.
            return current.obj;
        }

        /// <summary>
        /// Splits on '/' with empty segments dropped and adds them in reverse order, so "a/b/c"
        /// becomes the list c, b, a, which the list overload then walks in that order from the
        /// root.
        /// </summary>
        public ILogicObject findLogicObject(string paths)
        {
            var list = new List<string>();
            string[] strs = paths.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = strs.Length - 1; i >= 0; i--)
            {
                list.Add(strs[i]);
            }
            return findLogicObject(list);
        }

        #endregion


        #region 持久化

        /// <summary>
        /// Writes the whole index tree, indented, inside a single Root element. The nodes
        /// themselves serialize through xml_save.
        /// </summary>
        public void xml_saveStructureTree(string filename)
        {
            XmlTextWriter writer = new XmlTextWriter(filename, null);
            writer.Formatting = Formatting.Indented; //输出树状结构
            writer.WriteStartElement("Root");
            _root.xml_save(writer);
            writer.WriteEndElement();
            writer.Close();
        }

        #endregion
        #region 字典加载
        /// <summary>
        /// Fills every query dictionary from "&lt;path&gt;&lt;Kind&gt;.dict". path is joined by
        /// plain concatenation, so it must already end with a separator.
        /// </summary>
        public void loadDicts(string path)
        {
            if (dictLoaded)
            {
                return;
            }

            // Passing by ref lets loadDict replace the dictionary object itself, not only its
            // contents.
            EditableDataDictItem.loadDict(path + "Event.dict", ref m_eventQueryDict);
            EditableDataDictItem.loadDict(path + "EventClass.dict", ref m_eventClassQueryDict);

            EditableDataDictItem.loadDict(path + "Scene.dict", ref m_sceneQueryDict);

            EditableDataDictItem.loadDict(path + "Buff.dict", ref m_buffQueryDict);
            EditableDataDictItem.loadDict(path + "BuffClass.dict", ref m_buffClassQueryDict);
            EditableDataDictItem.loadDict(path + "Item.dict", ref m_itemQueryDict);
            EditableDataDictItem.loadDict(path + "ItemClass.dict", ref m_itemClassQueryDict);

            EditableDataDictItem.loadDict(path + "Action.dict", ref m_actionQueryDict);
            EditableDataDictItem.loadDict(path + "ActionClass.dict", ref m_actionClassQueryDict);
            EditableDataDictItem.loadDict(path + "Skill.dict", ref m_skillQueryDict);
            EditableDataDictItem.loadDict(path + "Zeal.dict", ref m_zealQueryDict);

            EditableDataDictItem.loadDict(path + "ItemMakeClass.dict", ref m_itemMakeClassQueryDict);
            EditableDataDictItem.loadDict(path + "ItemFormula.dict", ref m_itemFormulaQueryDict);

            EditableDataDictItem.loadDict(path + "Objective.dict", ref m_objectiveQueryDict);
            EditableDataDictItem.loadDict(path + "ObjectiveClass.dict", ref m_objectiveClassQueryDict);

            EditableDataDictItem.loadDict(path + "Feature.dict", ref m_featureQueryDict);
            EditableDataDictItem.loadDict(path + "FeatureMainClass.dict", ref m_featureMainClassQueryDict);
            EditableDataDictItem.loadDict(path + "FeatureSubClass.dict", ref m_featureSubClassQueryDict);

            dictLoaded = true;
        }
        #endregion

        #region 方法绑定
        /// <summary>
        /// Lets each registered condition and function entry rebuild its dynamic data. Any lookup
        /// state those entries rely on should be loaded before this call.
        /// </summary>
        public void buildMethodDatas()
        {
            foreach (var v in allCondList)
            {
                v.buildDynamicDatas();
            }
            foreach (var v in allFuncList)
            {
                v.buildDynamicDatas();
            }
        }
        #endregion

        #region 方法扩展
        /// <summary>
        /// Reads method extensions from an XML file. An Item element starts a new record, and each
        /// Cond or Func element after it is added to that most recent record. Returns false if the
        /// file is absent or parsing throws.
        /// </summary>
        public bool loadLobjMethodEx(string filename)
        {
            if (!Func.FileExists(filename))
            {
                return false;
            }
            // The whole file is read into memory and parsed from a MemoryStream, not from the
            // path.
            XmlReader xReader = new XmlTextReader(new MemoryStream(Func.readBytes(filename)));
            LobjMethodExtend mExLobj = null;
            try
            {
                while (xReader.Read())
                {
                    switch (xReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xReader.Name)
                            {
                                case "Item":
                                    mExLobj = new LobjMethodExtend();
                                    mExLobj.lobjName = xReader.GetAttribute("name");
                                    // A later Item with the same name replaces the earlier record
                                    // in the dictionary.
                                    m_lobjMethodExDict[mExLobj.lobjName] = mExLobj;
                                    break;

                                // loadXml as shown always returns true or throws, so every parsed
                                // Cond element is added.
                                case "Cond":
                                    MethodInfoEx mInfoExCond = new MethodInfoEx();
                                    if (mInfoExCond.loadXml(xReader))
                                    {
                                        mExLobj.condMethodExList.Add(mInfoExCond);
                                    }
                                    break;
                                case "Func":
                                    MethodInfoEx mInfoExFunc = new MethodInfoEx();
                                    if (mInfoExFunc.loadXml(xReader))
                                    {
                                        mExLobj.funcMethodExList.Add(mInfoExFunc);
                                    }
                                    break;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Records stored before the exception stay in m_lobjMethodExDict, so a failed load
                // can leave some entries behind.
                xReader.Close();
                Debug.LogException(e);
                return false;
            }
            xReader.Close();
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Describes one callable method: its name, a description template, and the argument format as
    /// a comma-separated string with a cached split list.
    /// </summary>
    public class MethodInfo
    {
        #region 变量列表
        public string name;
        public string argsDesc;
        /// <summary>
        /// Used as the template that buildMethodDesc fills, where "[i]" marks the slot for the i-th
        /// argument.
        /// </summary>
        public string desc; // 这里的desc应该是作为动态信息模板
        public bool showDesc; // 是否显示该方法说明
        #endregion

        #region 数据备份
        /// <summary>
        /// Type names joined by commas, for example "Double,Dropdown". argsFormatList is split from
        /// this string.
        /// </summary>
        public string argsFormat = string.Empty; // 参数样式

        //统一参数存储方式
        protected List<string> _argsFormatList = new List<string>();
        #endregion

        public MethodInfo(string n, string f, string d, bool show=false)
        {
            name = n;
            argsFormat = f;
            desc = d;
            showDesc = show;
        }

        public MethodInfo()
        {
           
        }

        /// <summary>
        /// Splits argsFormat on first use and caches the result. Once the list has items, later
        /// changes to argsFormat are not reflected in it.
        /// </summary>
        public List<string> argsFormatList
        {
            get
            {
                // An empty list is re-split on every read for as long as argsFormat stays empty,
                // so repeated reads are cheap only after the first split.
                if (_argsFormatList.Count == 0 && argsFormat != string.Empty)
                {
                    string[] list = argsFormat.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    _argsFormatList.AddRange(list);
                }
                return _argsFormatList;
            }
        }
    }

    /// <summary>
    /// Method description loaded from XML that also records how each argument is entered and, for
    /// dropdowns, which options are allowed. argsTypeList and _argsFormatList are filled in step,
    /// one item per argument, and checkData and getValue depend on that alignment.
    /// </summary>
    public class MethodInfoEx : MethodInfo
    {
        #region 动态数据量类型
        /// <summary>
        /// Argument kinds parsed by loadXml: a raw format name, a number, a negative number, one
        /// dropdown choice, or a pair of dropdown choices.
        /// </summary>
        public enum ArgsFormatType
        {
            Default,
            Value,
            MinusValue,
            Dropdown,
            DropdownRange
        }
        #endregion

        /// <summary>
        /// Value of the XML "method" attribute, stored separately from the display name.
        /// </summary>
        public string methodName;

        // 动态数据参数类型
        public List<ArgsFormatType> argsTypeList = new List<ArgsFormatType>();
        // 动态数据参数可选项字典
        public List<Dictionary<string, string>> argsOptionDict = new List<Dictionary<string, string>>();

        public MethodInfoEx()
        {
        }

        #region 数据验证
        /// <summary>
        /// Checks that args has enough values and that each dropdown value is a defined option key.
        /// Numeric values are not parsed. Example: types [Dropdown, Value] with options
        /// {"[1]","[2]"}: "[2],10" passes, "[3],10" fails on the key, and "[2]" fails because no
        /// value is left for the number.
        /// </summary>
        public bool checkData(string args)
        {
            string[] strs = args.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int strIndex = 0;
            int dataIndex = 0;
            for (int i = 0; i < argsTypeList.Count; i++)
            {
                // Checked before each argument is read, so running out of values returns false
                // instead of throwing.
                if (strIndex >= strs.Length)
                {
                    return false;
                }
                var type = argsTypeList[i];
                switch (type)
                {
                    case ArgsFormatType.Default:
                        // A Default format whose name contains "Range" consumes two values: one
                        // here and one at the shared increment at the end of the loop.
                        if (_argsFormatList[i].Contains("Range"))
                        {
                            strIndex++;
                        }
                        break;
                    case ArgsFormatType.Value:
                        break;
                    case ArgsFormatType.MinusValue:
                        break;
                    case ArgsFormatType.Dropdown:
                        // dataIndex moves only across dropdown arguments, because argsOptionDict
                        // holds one dictionary for each dropdown end and none for the other kinds.
                        if (argsOptionDict.Count <= dataIndex)
                        {
                            return false;
                        }
                        if (!argsOptionDict[dataIndex].ContainsKey(strs[strIndex]))
                        {
                            return false;
                        }
                        dataIndex++;
                        break;
                    case ArgsFormatType.DropdownRange:
                        {
                            // A range needs two option dictionaries and two values. Both ends are
                            // checked against their own dictionaries.
                            if (argsOptionDict.Count <= dataIndex)
                            {
                                return false;
                            }
                            if (!argsOptionDict[dataIndex].ContainsKey(strs[strIndex]))
                            {
                                return false;
                            }
                            dataIndex++;
                            strIndex++;//范围选择填写第二个数据
                            if (argsOptionDict.Count <= dataIndex || strIndex >= strs.Length)
                            {
                                return false;
                            }
                            if (!argsOptionDict[dataIndex].ContainsKey(strs[strIndex]))
                            {
                                return false;
                            }
                            dataIndex++;
                        }
                        break;
                }
                // Every argument consumes at least one value. A range consumes a second one
                // through the extra increment above.
                strIndex++;
            }
            return true;
        }
        #endregion

        #region 逻辑功能
        /// <summary>
        /// Maps args to the values to pass on. Numbers and raw formats are copied as they are, and
        /// dropdown keys are replaced by their option text. Example: types [Dropdown, Value] with
        /// "[2]" mapped to "Ice" turn "[2],10" into "Ice,10". Unlike checkData, it does not check
        /// how many values there are, so too few raise IndexOutOfRangeException, while an unknown
        /// dropdown key returns null.
        /// </summary>
        public string getValue(string args)
        {
            string[] strs = args.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string totalArgs = string.Empty;
            int strIndex = 0;
            int dataIndex = 0;
            for (int i = 0; i < argsTypeList.Count; i++)
            {
                var type = argsTypeList[i];
                switch (type)
                {
                    case ArgsFormatType.Default:
                        // Range formats copy two consecutive values. Both reads have already
                        // advanced strIndex, so continue skips the shared increment.
                        if (_argsFormatList[i].Contains("Range"))
                        {
                            totalArgs += strs[strIndex++] + ",";
                            totalArgs += strs[strIndex++] + ",";
                            continue;
                        }
                        totalArgs += strs[strIndex] + ",";
                        break;
                    case ArgsFormatType.Value:
                        totalArgs += strs[strIndex] + ",";
                        break;
                    case ArgsFormatType.MinusValue:
                        totalArgs += strs[strIndex] + ",";
                        break;
                    case ArgsFormatType.Dropdown:
                        var key1 = strs[strIndex];
                        var dict1 = argsOptionDict[dataIndex];
                        if (!dict1.ContainsKey(key1))
                            return null;
                        // Only dataIndex advances here. strIndex moves on at the end of the loop.
                        totalArgs += argsOptionDict[dataIndex++][strs[strIndex]] + ",";
                        break;
                    case ArgsFormatType.DropdownRange:
                        var key2 = strs[strIndex];
                        var dict2 = argsOptionDict[dataIndex];
                        if (!dict2.ContainsKey(key2))
                            return null;

                        // Both keys are checked before anything is appended, so a bad second key
                        // returns null without giving a partial result.
                        key2 = strs[strIndex + 1];
                        dict2 = argsOptionDict[dataIndex + 1];
                        if (!dict2.ContainsKey(key2))
                            return null;

                        totalArgs += argsOptionDict[dataIndex++][strs[strIndex]] + ",";
                        // The pre-increment reads the second value. With the shared increment
                        // after the switch, a range consumes two values in total.
                        totalArgs += argsOptionDict[dataIndex++][strs[++strIndex]] + ",";
                        break;
                }
                strIndex++;
            }
            // Removes the final comma when any type produced output.
            if (totalArgs.Length == 0)
                return totalArgs;
            return totalArgs.Substring(0, totalArgs.Length - 1);
        }
        #endregion

        #region 持久化
        /// <summary>
        /// Rebuilds the type and option lists from the attributes of the current element, reading
        /// args0, args1 and so on until the first one that is missing. An attribute of "-value" or
        /// "value" becomes a numeric kind, a bracketed option list becomes a dropdown ("@" marks a
        /// range), and anything else is kept as a raw format name.
        /// </summary>
        public bool loadXml(XmlReader xReader)
        {
            // Only the type and option lists are cleared. argsFormat and the cached list are not,
            // so reloading the same object would add to the earlier formats.
            argsTypeList.Clear();
            argsOptionDict.Clear();

            name = xReader.GetAttribute("name");
            // An absent showDesc counts as false. Any value other than "true" or "false", in any
            // letter case, makes bool.Parse throw.
            showDesc = bool.Parse(xReader.GetAttribute("showDesc") ?? "false");
            desc = xReader.GetAttribute("desc") ?? string.Empty;
            methodName = xReader.GetAttribute("method");
            for (int i = 0; ; i++)
            {
                string attri = xReader.GetAttribute("args" + i);
                if (attri == null)
                {
                    break;
                }
                // All spaces are removed first, so "[1] Low" becomes the key "[1]" with the option
                // text "Low".
                attri = attri.Replace(" ", string.Empty);

                // "-value" is tested before "value", and both need an exact match after the spaces
                // are removed.
                if (attri == "-value")
                {
                    string s = ArgsInputType.Minus.ToString();
                    argsFormatList.Add(s);
                    argsFormat += s + ",";
                    argsTypeList.Add(ArgsFormatType.MinusValue);
                    continue;
                }
                if (attri == "value")
                {
                    string s = ArgsInputType.Double.ToString();
                    argsFormatList.Add(s);
                    argsFormat += s + ",";
                    argsTypeList.Add(ArgsFormatType.Value);
                    continue;
                }

                // An attribute containing both '[' and ']' is read as a list of options, each
                // written as a key in brackets followed by its text.
                if (attri.Contains("[") && attri.Contains("]"))
                {
                    // A leading '@' marks a range: two dictionaries with the same options, one for
                    // each end. "@[1]Low,[2]High" gives "[1]"→"Low" and "[2]"→"High" in both.
                    if (attri.First() == '@')
                    {
                        attri = attri.Substring(1);
                        string s = ArgsInputType.DropdownRange.ToString();
                        argsFormatList.Add(s);
                        argsFormat += s + ",";
                        argsTypeList.Add(ArgsFormatType.DropdownRange);

                        var dict1 = new Dictionary<string, string>();
                        var dict2 = new Dictionary<string, string>();

                        var arr = attri.Split(',');
                        foreach (string str in arr)
                        {
                            int index = str.LastIndexOf(']') + 1;
                            // The key runs up to and including the last ']' of the piece, and the
                            // text is everything after it. A repeated key keeps the later text.
                            dict2[str.Substring(0, index)] = dict1[str.Substring(0, index)] = str.Substring(index, str.Length - index);
                        }
                        argsOptionDict.Add(dict1);
                        argsOptionDict.Add(dict2);
                        continue;
                    }
                    else
                    {
                        string s = ArgsInputType.Dropdown.ToString();
                        argsFormatList.Add(s);
                        argsFormat += s + ",";
                        argsTypeList.Add(ArgsFormatType.Dropdown);

                        var dict1 = new Dictionary<string, string>();
                        var arr = attri.Split(',');
                        foreach (string str in arr)
                        {
                            // Single-dropdown entries are split the same way as range entries but
                            // go into one dictionary.
                            int index = str.LastIndexOf(']') + 1;
                            dict1[str.Substring(0, index)] = str.Substring(index, str.Length - index);
                        }
                        argsOptionDict.Add(dict1);
                        continue;
                    }

                }

                // Anything unrecognised is kept verbatim as the format name. If it contains
                // "Range", checkData and getValue later read two values for it.
                string ss = attri;
                argsFormatList.Add(ss);
                argsFormat += ss + ",";
                argsTypeList.Add(ArgsFormatType.Default);
            }

            //去掉结尾符号
            if (argsFormat.Length > 0)
            {
                argsFormat = argsFormat.Substring(0, argsFormat.Length - 1);
            }

            // Returns true in every path shown. Malformed attributes surface as exceptions, not as
            // false.
            return true;
        }
        #endregion


    }

    /// <summary>
    /// Groups the condition and function descriptions that belong to one logic-object type.
    /// </summary>
    public class LogicObjData
    {
        public string type;
        /// <summary>
        /// 条件方法
        /// </summary>
        public List<MethodInfo> condList = new List<MethodInfo>();
        /// <summary>
        /// 功能方法
        /// </summary>
        public List<MethodInfo> funcList = new List<MethodInfo>();
    }

    /// <summary>
    /// Extra conditions and functions for one logic object, filled by loadLobjMethodEx from an Item
    /// element and the Cond and Func elements that follow it.
    /// </summary>
    public class LobjMethodExtend
    {
        public string lobjName;
        public List<MethodInfoEx> condMethodExList = new List<MethodInfoEx>();
        public List<MethodInfoEx> funcMethodExList = new List<MethodInfoEx>();
    }
}
