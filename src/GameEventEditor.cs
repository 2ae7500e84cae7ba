/*
 * Drives a Unity form that edits one event: it copies an EventData into many UI controls and
 * builds a new EventData back from them. open_load deserializes the event bytes, shows the editor,
 * calls clear and then _loadData, turning the picture bytes into a sprite. saveEventData runs
 * _saveData, which runs check first and returns null on any invalid field; on success it hides the
 * editor and pairs the data with the picture bytes. setUserInfo should come before saving new
 * events, because the user id and counter it stores name every event that has no inside id. Awake
 * hooks creation callbacks so that method-block buttons created in the condition and result inputs
 * receive the default method block dictionary.
 */
using UnityEngine;
using UnityEngine.UI;

using System.IO;

using GameLogic;

/// <summary>
/// 事件输入器入口。
/// </summary>
public class GameEventEditor : GameEditorBase {
    #region 类定义

    /// <summary>
    /// 事件输入器传出的数据体。
    /// 数据与图片数据。
    /// </summary>
    public class GameEventEditData {
        /// <summary>
        /// Picture bytes read from the picture loader when the event is saved.
        /// </summary>
        public byte[] img;
        /// <summary>
        /// Event data built by _saveData; it is never null in an instance made by saveEventData.
        /// </summary>
        public EventData data;

        public GameEventEditData(byte[] img, EventData data) {
            this.img = img;
            this.data = data;
        }
    }

    #endregion

    #region 数据
    //----------------------------------------

    /// <summary>
    /// 缺省的方法块名字。
    /// </summary>
    public string MetBlk_Default;
    /// <summary>
    /// 图片数据。
    /// </summary>
    public byte[] imageData {
        get {
            return uiImage.data;
        }
    }
    /// <summary>
    /// 提示窗口控件引用。
    /// </summary>
    public UI_Tips uiTips;
    /// <summary>
    /// 用户输入的id。
    /// </summary>
    public InputField uiTextID;
    /// <summary>
    /// 用户输入的内部id。
    /// </summary>
    public Text uiTextInsideID;
    /// <summary>
    /// 事件作者名。
    /// </summary>
    public Text uiTextAuthor;
    /// <summary>
    /// 事件可修订。
    /// </summary>
    public Toggle uiToggleCanRevise;
    /// <summary>
    /// 事件可扩展。
    /// </summary>
    public Toggle uiToggleCanExtend;
    /// <summary>
    /// 事件可查询。
    /// </summary>
    public Toggle uiToggleCanQuery;
    /// <summary>
    /// 事件名输入框。
    /// </summary>
    public InputField uiTextEventName;
    /// <summary>
    /// 最大次数输入。
    /// </summary>
    public InputField uiTextMaxCount;
    /// <summary>
    /// 事件检查类型输入框。
    /// </summary>
    public Dropdown uiDropdownCheckType;
    /// <summary>
    /// 事件优先度输入框。
    /// </summary>
    public Dropdown uiDropdownPriority;
    /// <summary>
    /// 获得事件的权重的单位。
    /// </summary>
    public Dropdown uiWeightCheckUnit;
    /// <summary>
    /// 获得事件的权重。
    /// </summary>
    public InputField uiWeight;
    /// <summary>
    /// 触发此事件时需要的图片控件。
    /// </summary>
    public PictureLoader uiImage;
    /// <summary>
    /// 图片提示文本。
    /// </summary>
    public Text uiImageTip;
    /// <summary>
    /// 事件的故事输入框。
    /// </summary>
    public InputField uiTextMainStory;
    /// <summary>
    /// 事件类型输入框。
    /// </summary>
    public UI_EditableDataDropDownInputter uiClassType;
    /// <summary>
    /// 事件游戏状态变化输入器。
    /// </summary>
    public UI_EventEditorMainStateChange uiEventMainStateChange;
    /// <summary>
    /// 场景输入器。
    /// </summary>
    public UI_SceneManager uiSceneInput;
    /// <summary>
    /// 年龄段输入器。
    /// </summary>
    public UI_AgeRangeManager uiAgeInput;
    /// <summary>
    /// 季度输入器。
    /// </summary>
    public UI_SeasonManager uiSeasonInput;
    /// <summary>
    /// 时间段输入器。
    /// </summary>
    public UI_TimeRangeManager uiTimeRangeInput;
    /// <summary>
    /// 条件集输入器。
    /// </summary>
    public UI_ConditionSetManager uiCondSetInput;
    /// <summary>
    /// 条件集为正常输入时的输入器。
    /// </summary>
    public UI_ConditionSetManager_Normal uiCondSetInput_Normal;
    /// <summary>
    /// 条件集为主条件/附加条件输入器。
    /// </summary>
    public UI_ConditionSetManager_MainSub uiCondSetInput_MainSub;
    /// <summary>
    /// 事件结局的显示规则输入器。
    /// </summary>
    public Dropdown uiDropdownEventShowType;
    /// <summary>
    /// 隐藏默认结局的输入框。
    /// </summary>
    public Toggle uiToggleHideDefaultEvent;
    /// <summary>
    /// 附加结局的输入。
    /// </summary>
    public UI_ResultManagerEx uiResultInput;
    /// <summary>
    /// 当前条件输入是否为主条件/附加条件输入的标记。
    /// </summary>
    private bool isCondSetTypeMainSub = false;

    /// <summary>
    /// Static, so a nickname set through any editor instance is shared by all of them; clear also
    /// copies it into the author field.
    /// </summary>
    protected static string m_nickname = string.Empty;
    /// <summary>
    /// 当前作者id。
    /// </summary>
    protected string m_userId = string.Empty;
    /// <summary>
    /// 事件最新的id序列。
    /// </summary>
    protected int m_curDataIdx = 0;
    /// <summary>
    /// 当前id序列。
    /// </summary>
    public int curDataIdx {
        get {
            return m_curDataIdx;
        }
    }
    /// <summary>
    /// 当前作者名。
    /// </summary>
    public string userID {
        get {
            return m_userId;
        }
    }
    /// <summary>
    /// 昵称。
    /// </summary>
    public static string nickname {
        get {
            return m_nickname;
        }
    }
    
    /// <summary>
    /// 设置用户信息。
    /// </summary>
    /// <param name="userId">用户id。</param>
    /// <param name="nickname">用户昵称</param>
    /// <param name="userDataIndex">会发放新事件的数据序列。</param>
    public void setUserInfo(string userId, string nickname, int userDataIndex) {
        // userDataIndex is the last index already used: _saveData pre-increments it, so passing 5
        // makes the next new event get inside id 6.
        m_userId = userId;
        m_nickname = nickname;
        m_curDataIdx = userDataIndex;
    }

    #endregion

    #region 函数
    //----------------------------------------

    private void Awake() {
        // The default result editor's function group exists from the start, so its create button
        // is hooked here; sub-result editors are hooked as they are created, through
        // _onResultGroupCreate.
        if (uiResultInput is UI_ResultManagerEx) {
            uiResultInput.uiDefaultEditor.uiFunc.uiCreateBtn.onCreateEvent += _onMethodBtnCreate;
        }
        uiResultInput.uiCreateBtn.onCreateEvent += _onResultGroupCreate;
        // Normal condition groups are created at run time, so only their creation is hooked here;
        // _onCondGroupCreate then hooks each new group's own create button.
        uiCondSetInput_Normal.uiCreateBtn.onCreateEvent += _onCondGroupCreate;
        // The main and sub condition groups are fixed objects, so their create buttons can be
        // hooked directly.
        uiCondSetInput_MainSub.uiMain.uiCreateBtn.onCreateEvent += _onMethodBtnCreate;
        uiCondSetInput_MainSub.uiSub.uiCreateBtn.onCreateEvent += _onMethodBtnCreate;

        // Fills the event class dropdown from the class dictionary held by the LogicNodeManager
        // singleton, read once when the editor wakes.
        uiClassType.setItemOptions(LogicNodeManager.instance.eventClassQueryDict.Values);
    }
    /// <summary>
    /// Called by the base class to keep the form consistent: an empty, unparsable or non-positive
    /// weight is reset to 1, and the weight unit is capped according to the check type.
    /// </summary>
    protected override void _onUpdate() {
        //----- 控制UI的状态

        int weightValue;
        if (uiWeight.text == string.Empty || !int.TryParse(uiWeight.text, out weightValue) || weightValue <= 0) {
            uiWeight.text = "1";
        }

        // Check type 0 forces unit 0, type 1 allows units 0 and 1, type 2 allows 0 to 2, and any
        // other type (clear selects 3) leaves the unit free; for example check type 1 with unit 3
        // selected becomes unit 1.
        switch (uiDropdownCheckType.value) {
            case 0:
                uiWeightCheckUnit.value = 0;
                break;
            case 1:
                if (uiWeightCheckUnit.value > 1) {
                    uiWeightCheckUnit.value = 1;
                }
                break;
            case 2:
                if (uiWeightCheckUnit.value > 2) {
                    uiWeightCheckUnit.value = 2;
                }
                break;
            default:break;
        }
    }
    /// <summary>
    /// 按钮事件，事件id改变时清除内部id。
    /// </summary>
    public void onEventIDChanged() {
        // An empty inside id makes _saveData treat the next save as a new event, giving it a fresh
        // inside id from m_curDataIdx and overwriting the typed id.
        uiTextInsideID.text = string.Empty;
    }
    /// <summary>
    /// 按钮事件，切换主、附加条件输入类型。
    /// </summary>
    public void onCondSetTypeBtn() {
        // The active manager is recognised by reference, so each press flips between the normal
        // and main/sub inputs.
        if (uiCondSetInput == uiCondSetInput_MainSub) {
            setCondSetTypeMainSub(false);
        }
        else {
            setCondSetTypeMainSub(true);
        }
    }
    /// <summary>
    /// 切换条件输入类型。
    /// </summary>
    /// <param name="isRight">是否是主附加条件。</param>
    public void setCondSetTypeMainSub(bool isRight) {
        // Keeps the flag, the visible panel and the uiCondSetInput reference in step; _saveData
        // writes the flag and reads conditions through the reference, so the two must agree.
        isCondSetTypeMainSub = isRight;
        if (isRight) {
            uiCondSetInput_Normal.gameObject.SetActive(false);
            uiCondSetInput_MainSub.gameObject.SetActive(true);
            uiCondSetInput = uiCondSetInput_MainSub;
        }
        else {
            uiCondSetInput_MainSub.gameObject.SetActive(false);
            uiCondSetInput_Normal.gameObject.SetActive(true);
            uiCondSetInput = uiCondSetInput_Normal;
        }
    }

    /// <summary>
    /// 检查条件输入是否非法。
    /// </summary>
    /// <returns></returns>
    public override bool check() {
        // Checks run in a fixed order and stop at the first failure, showing a single tip when a
        // tips window is assigned; scene, season and condition inputs are not checked here.
        if (uiTextEventName.text == string.Empty) {
            if (uiTips != null) {
                uiTips.openTextTip("请输入事件名称!");
            }
            return false;
        }
        if (uiTextMainStory.text == string.Empty) {
            if (uiTips != null) {
                uiTips.openTextTip("没有输入事件故事!");
            }
            return false;
        }
        if (!uiAgeInput.check()) {
            if (uiTips != null) {
                uiTips.openTextTip("年龄段输入不完整!");
            }
            return false;
        }
        if (!uiTimeRangeInput.check()) {
            if (uiTips != null) {
                uiTips.openTextTip("时间段输入不完整!");
            }
            return false;
        }
        // The default result is checked before the sub results so the tip can say which of the two
        // lacks a name.
        if (!uiResultInput.uiDefaultEditor.check()) {
            if (uiTips != null) {
                uiTips.openTextTip("没有输入默认结局名称!");
            }
            return false;
        }
        if (!uiResultInput.check()) {
            if (uiTips != null) {
                uiTips.openTextTip("附加结局没有输入名称");
            }
            return false;
        }

        return true;
    }
    /// <summary>
    /// 清楚输入。
    /// </summary>
    public override void clear() {
        // Resets each control to its blank-form state: author set to the shared nickname, max
        // count 1, weight 1, check type and weight unit both option 3, and all three permission
        // toggles on.
        uiTextID.text = string.Empty;
        uiTextInsideID.text = string.Empty;
        uiTextEventName.text = string.Empty;
        uiTextAuthor.text = m_nickname;
        uiClassType.clear();
        uiTextMaxCount.text = "1";
        uiDropdownCheckType.value = 3;
        uiDropdownPriority.value = 0;
        uiWeightCheckUnit.value = 3;
        uiWeight.text = "1";
        uiTextMainStory.text = string.Empty;
        uiToggleCanExtend.isOn = true;
        uiToggleCanRevise.isOn = true;
        uiToggleCanQuery.isOn = true;
        uiDropdownEventShowType.value = 0;
        uiToggleHideDefaultEvent.isOn = false;

        uiSceneInput.clear();
        uiAgeInput.clear();
        uiSeasonInput.clear();
        uiTimeRangeInput.clear();

        // The normal panel is restored first, and both condition panels are cleared whichever one
        // is active, so neither keeps groups from an earlier event.
        setCondSetTypeMainSub(false);

        uiCondSetInput.clear();
        uiCondSetInput_MainSub.clear();
        uiCondSetInput_Normal.clear();
        uiResultInput.clear();

        uiImage.clear();

        uiEventMainStateChange.clear();
    }
    /// <summary>
    /// 读取事件数据，查看。
    /// </summary>
    /// <param name="data">事件数据。</param>
    /// <param name="image">事件图片。</param>
    /// <returns></returns>
    protected override bool _loadData(IEditableData data, object image) {
        // Expects an EventData. Fields are copied in the reverse of the mapping in _saveData, so a
        // change to one mapping must be mirrored in the other.
        EventData theData = data as EventData;

        uiTextID.text = theData.id;
        uiTextInsideID.text = theData.insideId.ToString();
        uiTextEventName.text = theData.name;
        uiTextAuthor.text = theData.authorName;
        uiClassType.setValue(theData.classType);
        // A stored max count of 0 shows as an empty box, and _saveData turns an empty box back
        // into 0.
        uiTextMaxCount.text = theData.maxCount == 0?string.Empty:theData.maxCount.ToString();
        uiDropdownCheckType.value = (int)theData.checkType;
        // Priority is stored 1-based while the dropdown is 0-based: priority 1 shows as option 0.
        uiDropdownPriority.value = theData.priority - 1;
        uiWeight.text = theData.weight.ToString();
        uiWeightCheckUnit.value = theData.weightUnit;
        uiTextMainStory.text = theData.story;
        uiToggleCanRevise.isOn = theData.canRevise;
        uiToggleCanExtend.isOn = theData.canExtend;
        uiToggleCanQuery.isOn = theData.canQuery;
        uiDropdownEventShowType.value = (int)theData.resultType;
        uiToggleHideDefaultEvent.isOn = theData.hideDefultResult;

        uiSceneInput.setValue(theData.triggerCond.sceneList);
        uiAgeInput.setValue(theData.triggerCond.ageRangeList);
        uiSeasonInput.setValue(theData.triggerCond.seasonList);
        uiTimeRangeInput.setValue(theData.triggerCond.timeList);

        // The panel type must be set before setValue, because setValue goes through whichever
        // manager uiCondSetInput points to afterwards.
        setCondSetTypeMainSub(theData.triggerCond.isMainSubCondtionSet);
        uiCondSetInput.setValue(theData.triggerCond.condSetList);

        uiResultInput.setValue(theData.resultList);

        // Cleared first so that a null image leaves the picture empty instead of showing an
        // earlier one.
        uiImage.clear();
        if (image != null) {
            uiImage.load(image as Sprite);
        }

        return true;
    }
    /// <summary>
    /// 保存事件数据。
    /// </summary>
    /// <returns></returns>
    protected override IEditableData _saveData() {
        EventData data = new EventData();

        // Validation runs before any field is read; a failed check returns null and leaves the id
        // counter untouched.
        if (!check()) {
            return null;
        }

        // An empty inside id marks a new event: the counter is incremented and the id becomes user
        // id, underscore, index (user u1 with counter 4 gives inside id 5 and id u1_5); both boxes
        // are updated so later saves of this event reuse them.
        data.insideId = uiTextInsideID.text == string.Empty ? 0 : int.Parse(uiTextInsideID.text);
        if (data.insideId == 0) {
            data.insideId = ++m_curDataIdx;
            data.id = m_userId + "_" + data.insideId.ToString();
            uiTextID.text = data.id;
            uiTextInsideID.text = data.insideId.ToString();
        }
        else {
            // An existing event keeps whatever id is shown in the id box.
            data.id = uiTextID.text;
        }
        data.name = uiTextEventName.text;
        data.authorName = uiTextAuthor.text;
        uiClassType.getValue(ref data.classType);
        // Empty box means 0, the same mapping _loadData uses in reverse.
        data.maxCount = uiTextMaxCount.text == string.Empty ? 0 : int.Parse(uiTextMaxCount.text);
        data.checkType = (EventCheckType)uiDropdownCheckType.value;
        // Dropdown option 0 is stored as priority 1.
        data.priority = uiDropdownPriority.value + 1;
        // _onUpdate keeps this box holding a positive integer, resetting other values to 1.
        data.weight = int.Parse(uiWeight.text);
        data.weightUnit = uiWeightCheckUnit.value;
        data.story = uiTextMainStory.text;
        data.canRevise = uiToggleCanRevise.isOn;
        data.canExtend = uiToggleCanExtend.isOn;
        data.canQuery = uiToggleCanQuery.isOn;
        data.resultType = (EventResultShowType)uiDropdownEventShowType.value;
        data.hideDefultResult = uiToggleHideDefaultEvent.isOn;

        uiSceneInput.getValue(ref data.triggerCond.sceneList);
        uiAgeInput.getValue(ref data.triggerCond.ageRangeList);
        uiSeasonInput.getValue(ref data.triggerCond.seasonList);
        uiTimeRangeInput.getValue(ref data.triggerCond.timeList);

        // The flag and the list come from the same active manager; in main/sub mode the list holds
        // two sets, main first.
        data.triggerCond.isMainSubCondtionSet = isCondSetTypeMainSub;
        uiCondSetInput.getValue(ref data.triggerCond.condSetList);

        uiResultInput.getValue(ref data.resultList);

        return data;
    }
    /// <summary>
    /// 方法块按钮生成事件。
    /// </summary>
    /// <param name="go">方法块按钮。</param>
    private void _onMethodBtnCreate(GameObject go) {
        // Gives a new method-block button the dictionary registered under MetBlk_Default; when
        // that name is missing, TryGetValue writes null into the button's field.
        LogicNodeManager.instance.methodBlockDict.TryGetValue(MetBlk_Default, out go.GetComponent<UI_NodeButton>().methodBlockDict);
    }
    /// <summary>
    /// 条件块生成事件。
    /// </summary>
    /// <param name="go">条件块。</param>
    private void _onCondGroupCreate(GameObject go) {
        // Hooking each new group's create button lets buttons created inside that group also
        // receive the default dictionary.
        UI_ConditionGroup conditionGroup = go.GetComponent<UI_ConditionGroup>();
        conditionGroup.uiCreateBtn.onCreateEvent += _onMethodBtnCreate;
    }
    /// <summary>
    /// 结局输入块生成事件。
    /// </summary>
    /// <param name="go">结局输入块。</param>
    private void _onResultGroupCreate(GameObject go) {
        // A new result editor has both a condition group and a function group, so both create
        // buttons are hooked.
        UI_ResultEditor resultGroup = go.GetComponent<UI_ResultEditor>();
        resultGroup.uiCond.uiCreateBtn.onCreateEvent += _onMethodBtnCreate;
        resultGroup.uiFunc.uiCreateBtn.onCreateEvent += _onMethodBtnCreate;
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="filename">文件名</param>
    /// <returns></returns>
    private Sprite _loadImage(string filename) {
        WWW www = new WWW(filename);
        while (!www.isDone) {
        }
        if (www.error != null) {
            return null;
        }
        Texture2D tex = www.texture;
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        www.Dispose();

        return sprite;
    }
    /// <summary>
    /// 加载图片。
    /// </summary>
    /// <param name="data">图片的字节数据。</param>
    /// <param name="width">宽度</param>
    /// <param name="height">高度</param>
    /// <returns></returns>
    private Sprite _loadImage(byte[] data, int width, int height) {
        // Null bytes give a null sprite, which _loadData treats as no picture. The given size is
        // only the starting size: LoadImage replaces it with the picture's own dimensions, so the
        // sprite rectangle is read back from the texture after loading.
        if (data == null) {
            return null;
        }
        Texture2D texture = new Texture2D(width, height);
        texture.LoadImage(data);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
    /// <summary>
    /// 保存当前事件。
    /// </summary>
    public GameEventEditData saveEventData() {
        // Returns null and leaves the editor open when saving fails; on success the editor hides
        // itself.
        EventData data = null;

        IEditableData edata = _saveData();
        if (edata != null) {
            data = edata as EventData;
        }
        else {
            return null;
        }
        gameObject.SetActive(false);

        return new GameEventEditData(imageData, data);
    }
    /// <summary>
    /// 读取事件数据。
    /// </summary>
    /// <param name="eventBinaryData">事件数据二进制。</param>
    /// <param name="imgBinaryData">图片数据二进制。</param>
    /// <returns></returns>
    public bool open_load(byte[] eventBinaryData, byte[] imgBinaryData) {
        // The order matters: the object is activated, cleared, then filled, so no field from an
        // earlier event survives; the picture is decoded with a 576 by 324 starting size.
        EventData eventData = BinaryData.readBinaryData<EventData>(eventBinaryData);

        this.gameObject.SetActive(true);

        clear();
        return _loadData(eventData, _loadImage(imgBinaryData, 576, 324));
    }

    /// <summary>
    /// Hides the picture tip and passes the decoded sprite to the loader; null bytes give a null
    /// sprite.
    /// </summary>
    public void loadImage(byte[] imgData) {
        Sprite img = _loadImage(imgData,576,324);
        uiImageTip.gameObject.SetActive(false);
        uiImage.load(img);
    }
    #endregion
}
