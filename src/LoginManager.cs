/*
 * Drives the account and community screens: invite-key lookup, e-mail check, registration, login,
 * and the player's uploaded events with edit, re-upload and delete. Requests go out through
 * Protocol.instance.Send or SendByte, and DoFunction calls the public *Response methods by name.
 * Login leads to GetAllEntList, whose reply requests every event file; the list is drawn once the
 * last download arrives. Saving from the editor sends UploadEnt or UpdateEnt, then
 * ChangeAdminEdit, then UploadPic when an image exists. allEntList holds per-event metadata rows,
 * m_EventDataList the parsed events, and localEntData the player's own cached event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LoginManager : MonoBehaviour
{
    //salt
    const string SALT = "SALT_PLACEHOLDER";
    public GameObject uiMainUI;
    public GameEventEditor uiEventEditor;

    //主Frame
    public GameObject uiDefaultFrame;

    //注册用Frame1
    public GameObject uiRegisterFrame0;

    public GameObject uiRegisterFrame1;
    public GameObject uiRegisterFrame2;

    //社区登录成功主界面
    public GameObject uiMainCommunityFrame;

    public GridLayoutGroup uiEventShowArea;

    public UI_EventShowOption uiEventShowOption;
    public UI_Tips uiTips;
    public GameObject uiBadgeTips;
    public GameObject uiDeleteTips;

    /// <summary>
    /// The five frames OpenFrame hides before showing one; filled in Awake.
    /// </summary>
    List<GameObject> AllFrameList;

    //登录用
    public InputField loginEmail;

    //登录密码
    public InputField loginPassword;

    //购买密钥
    public InputField orderNum;

    //购买时手机号
    public InputField phoneNum;

    //获取密钥时邮箱
    public InputField email;

    //手机号获得的邀请码
    public InputField inviteKey;

    //购买密钥响应
    public Text keyResult;

    //注册用--密钥
    public Text registerKeyTxt;

    //注册用--邮箱(验证通过又无法更改)
    public Text registerEmailTxt;

    //注册用--密码
    public InputField registerPassword;

    //注册用--确认密码
    public InputField registerConfirmPwd;

    //注册用--邮箱验证码
    public InputField registerEmailKey;

    //注册用--昵称
    public InputField registerNickName;

    //主面板--ID
    public Text mainIdTxt;

    //主面板--昵称
    public Text mainNickNameTxt;

    //主面板--等级
    public Text mainLvTxt;

    //主面板--剩余事件
    public Text mainSurplusEventTxt;

    //主面板剩余事件数  根据此数值来决定是否可以开启编辑事件窗口
    int mainSurplusEventNum;

    /// <summary>
    /// Image bytes from the last editor save; ChangeAdminEditResponse uploads them only when they
    /// are not null.
    /// </summary>
    byte[] imageByteArr;
    /// <summary>
    /// Id of the event being uploaded or edited, in the form userId_index. UpdateEntResponse,
    /// UploadPicResponse, ChangeAdminEditResponse and DownloadPicResponse all act on this id rather
    /// than on one taken from the reply.
    /// </summary>
    string editEntIndex = string.Empty;

    //事件编辑序号
    int eventIndex;

    //本地存档事件对象
    EventData localEntData;

    //本地存档事件 若为true，则在编辑账号事件时 编辑账号事件又点击上传/更新 直接覆盖 服务器 账号事件位置代表的事件
    bool localIsUpdate;

    //通过账号事件面板 按钮--编辑/重新上传,可以上传事件时，为事件赋值，在上传事件后修改，然后上传给管理员
    bool uploadEntcanRevice;

    //公用数据信息字典
    Dictionary<string, string> dic;

    string eventId = string.Empty;

    //编辑事件界面状态
    EditEventState m_EditEventState;

    //删除事件ID
    string m_DeleteEventId;

    /// <summary>
    /// Set in Awake, so the static getter returns null before that and the last instance awakened
    /// afterwards.
    /// </summary>
    static LoginManager m_instance;

    public static LoginManager instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Account id from LoginResponse; it prefixes event ids and names the local cache file
    /// userId.ent.
    /// </summary>
    string userId = string.Empty;

    /// <summary>
    /// Event image bytes cached by event id, so reopening an event can skip DownloadPic.
    /// </summary>
    Dictionary<string, byte[]> picByteDic = new Dictionary<string, byte[]>();

    /// <summary>
    /// Parsed events keyed by event id; SetEventList draws one entry per key.
    /// </summary>
    Dictionary<string, EventData> m_EventDataList = new Dictionary<string, EventData>();

    /// <summary>
    /// Matches any character that is not an ASCII letter or digit, so IsMatch returning true means
    /// the password is rejected.
    /// </summary>
    Regex passwordReg = new Regex("[^a-zA-Z0-9]");
    Regex emailReg = new Regex("^[a-zA-Z0-9.!#$%&'*+=?^_`{|}~-]+@[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?(?:.[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?)*$");

    /// <summary>
    /// JSON array of metadata rows with id, type, picType, adminEdit, adminNote and counters; read
    /// and written through GetEntBaseData and SetEntBaseData.
    /// </summary>
    JsonData allEntList;
    /// <summary>
    /// Counts event downloads still awaited; DownloadEntResponse decrements it and redraws the list
    /// when it reaches zero.
    /// </summary>
    int allEntListCount = 0;
    /// <summary>
    /// Level as a string from the server, kept so it can be counted down and passed to UpdateLv.
    /// </summary>
    string serverLv;

    private void Awake()
    {
        AllFrameList = new List<GameObject>
        {
            uiDefaultFrame,
            uiRegisterFrame0,
            uiRegisterFrame1,
            uiRegisterFrame2,
            uiMainCommunityFrame
        };
        m_instance = this;
    }

    private void Start()
    {
    }

    public void Open()
    {
        uiMainUI.SetActive(true);
        OpenuiDefaultFrame();
    }

    public void Close()
    {
        uiMainUI.SetActive(false);
    }

    //错误窗口
    public void ErrorWindow(int id)
    {
        // Hides the waiting indicator first so an error after a request does not leave it open;
        // the id indexes Error.Dic.
        uiTips.closeNetWorkTip();
        uiTips.openTextTip(Error.Dic[id]);
    }

    #region--准备数据

    public void CheckMail()
    {
        // Keys shorter than eight characters are rejected before the e-mail format is checked.
        if (inviteKey.text.Length >= 8)
        {
            if (emailReg.IsMatch(email.text))
            {
                dic = new Dictionary<string, string>();
                dic.Add("email", email.text);
                dic.Add("key", inviteKey.text);
                // On success CheckMailResponse copies both values into the registration frame.
                Protocol.instance.Send("CheckMail", dic);
            }
            else
            {
                ErrorWindow(10);//邮箱格式错误
            }
        }
        else
        {
            ErrorWindow(33);//邀请码/密钥长度输入错误
        }
    }

    //发送购买密钥信息
    public void GetInvite()
    {
        // Order numbers need at least six characters; the phone number is sent unchecked.
        if (orderNum.text.Length > 5)
        {
            dic = new Dictionary<string, string>();
            dic.Add("orderNum", orderNum.text);
            dic.Add("phoneNum", phoneNum.text);
            Protocol.instance.Send("GetInvite", dic);
        }
        else
        {
            ErrorWindow(40);//订单号输入错误
        }
    }

    //获取社区所有公开事件
    public void GetAllEntList()
    {
        // Clears the parsed events before asking again, so events the server no longer lists are
        // gone at the next draw.
        m_EventDataList.Clear();
        dic = new Dictionary<string, string>();
        dic.Add("listType", "0");
        Protocol.instance.Send("GetAllEntList", dic);
    }

    //提交注册信息
    public void Register()
    {
        // Checks run in this order and stop at the first failure: characters, length 6 to 12,
        // confirmation match, nickname length 2 to 8, nickname characters, sensitive words, then
        // the two keys.
        if (passwordReg.IsMatch(registerPassword.text))
        {
            ErrorWindow(39);//密码只能使用字母和数字
            return;
        }

        if (registerPassword.text.Length > 12 || registerPassword.text.Length < 6)
        {
            ErrorWindow(38);//密码长度应为6-12
            return;
        }

        if (registerConfirmPwd.text != registerPassword.text)
        {
            // A mismatch also clears both password boxes so the player retypes them.
            ErrorWindow(41);//两次输入密码应一致
            registerConfirmPwd.text = registerPassword.text = string.Empty;
            return;
        }

        if (registerNickName.text.Length > 8 || registerNickName.text.Length < 2)
        {
            ErrorWindow(9);//昵称长度2-8
            return;
        }

        // Allows only ASCII letters and characters in the range 一 to 龥; digits, spaces and symbols
        // fail.
        Regex nickNameRegex = new Regex("[^a-zA-Z一-龥]");
        if (nickNameRegex.IsMatch(registerNickName.text))
        {
            ErrorWindow(8);//昵称只能使用汉字和字母
            return;
        }

        // Rejects a nickname that contains any entry of SensitiveWord.arr as a substring.
        for (int i = 0; i < SensitiveWord.arr.Length; i++)
        {
            if (registerNickName.text.Contains(SensitiveWord.arr[i]))
            {
                ErrorWindow(42);//昵称含有敏感字
                return;
            }
        }

        if (registerEmailKey.text == string.Empty || registerKeyTxt.text == string.Empty)
        {
            ErrorWindow(33);//邀请码/密钥/验证码不正确
            return;
        }

        dic = new Dictionary<string, string>();
        // The password is sent with SALT appended; Login appends the same constant, so the two
        // must stay in step.
        dic.Add("password", registerPassword.text + SALT);
        dic.Add("nickName", registerNickName.text);
        dic.Add("emailKey", registerEmailKey.text);
        dic.Add("key", registerKeyTxt.text);
        Protocol.instance.Send("Register", dic);
    }

    public void Login()
    {
        dic = new Dictionary<string, string>();
        // The e-mail format is checked first; the password rules then match Register's.
        if (emailReg.IsMatch(loginEmail.text))
        {
            if (passwordReg.IsMatch(loginPassword.text))
            {
                ErrorWindow(39);//密码只能使用字母和数字
                return;
            }

            if ((loginPassword.text.Length > 12 || loginPassword.text.Length < 6))
            {
                ErrorWindow(38);//密码应为6-12位
                return;
            }

            dic.Add("email", loginEmail.text);
            dic.Add("password", loginPassword.text + SALT);
            Protocol.instance.Send("Login", dic);
            // The waiting indicator stays open until ErrorWindow, GetAllEntListResponse or
            // SetEventList closes it.
            uiTips.openNetWorkTip();
        }
        else
        {
            ErrorWindow(10);//邮箱格式错误
        }
    }

    //发送图片消息
    public void UploadPic()
    {
        dic = new Dictionary<string, string>();
        dic.Add("eventId", editEntIndex);
        // The file is named after the event id plus .jpg; the bytes are cached locally at once,
        // before any reply.
        Protocol.instance.SendByte("UploadPic", imageByteArr, editEntIndex + ".jpg", dic);
        //传完图片后把这个图片字典同步到本地
        AddPic(editEntIndex, imageByteArr);
    }

    void AddPic(string str, byte[] picBytes)
    {
        // Replaces an existing entry, so the cache holds the latest image for each id.
        if (picByteDic.ContainsKey(str))
        {
            picByteDic[str] = picBytes;
        }
        else
        {
            picByteDic.Add(str, picBytes);
        }
    }

    //管理员审核,打回重修还是上传到服务器
    public void AdminCheck()
    {
        dic = new Dictionary<string, string>();
        dic.Add("eventId", "27272727272727272730_2");
        dic.Add("adminNote", "管理员的事件备注");
        dic.Add("type", "2");
        Protocol.instance.Send("AdminCheck", dic);
    }

    public void ChangeAdminEdit(string str, bool b)
    {
        dic = new Dictionary<string, string>();
        dic.Add("eventIndex", str);
        // Sends the flag as "1" or "0".
        dic.Add("adminEdit", b ? "1" : "0");
        Protocol.instance.Send("ChangeAdminEdit", dic);
    }

    public void DownloadEnt(string str)
    {
        dic = new Dictionary<string, string>();
        dic.Add("eventId", str);
        Protocol.instance.Send("DownloadEnt", dic);
    }

    public void DownloadPic(string str)
    {
        dic = new Dictionary<string, string>();
        dic.Add("eventId", str);
        Protocol.instance.Send("DownloadPic", dic);
    }

    //增加一个标志 标识有助于以后判断服务器时间能增加事件
    public void BadgeAdd()
    {
        dic = new Dictionary<string, string>();
        Protocol.instance.Send("BadgeAdd", dic);
    }

    #endregion

    #region--执行响应

    //来自服务器的登录响应，左右文本输入框已经检查过了，直接响应
    public void DoFunction(string methodName, object[] obj)
    {
        Type type = this.GetType();
        // GetMethod(string) finds public methods only, so every response handler must be public
        // and take parameters matching obj; an unknown name is silently ignored.
        var method = this.GetType().GetMethod(methodName);
        if (method != null)
        {
            method.Invoke(this, obj);
        }
    }

    public void CheckMailResponse(Dictionary<string, string> dic)
    {
        // Copies the checked key and e-mail into the registration labels; Register later reads the
        // key from there.
        registerKeyTxt.text = inviteKey.text;
        registerEmailTxt.text = email.text;
        OpenRegisterFrame2();
    }

    public void GetInviteResponse(JsonData data)
    {
        // An empty result shows error 34 and leaves the key text unchanged.
        if (data.Count == 0)
        {
            ErrorWindow(34);
        }
        else
        {
            for (int i = 0; i < data.Count; i++)
            {
                // The first key fills the invite box and starts keyResult, adding a red note when
                // the entry has a userName. Later keys append one line each; usedUID "1" is shown
                // as used.
                if (i == 0)
                {
                    inviteKey.text = data[i]["key"].ToString();
                    keyResult.text = data[i]["key"] + "(";
                    keyResult.text += (data[i]["usedUID"].ToString() == "1" ? "已使用" : "未使用") + ")\n" + (data[i]["userName"].ToString() == string.Empty ? string.Empty : "<color=red>为保证您在摩点众筹时的昵称不被别人占用,我们对您的昵称进行了保护处理,当您使用此邀请码进行注册时,您可以有使用您的昵称(" + data[i]["userName"] + ")或者使用新名称的权利</color>");
                }
                else
                {
                    keyResult.text += "\n" + data[i]["key"] + "(" + (data[i]["usedUID"].ToString() == "1" ? "已使用" : "未使用") + ")";
                }
            }
        }
    }

    public void LoginResponse(Dictionary<string, string> dic)
    {
        Protocol.passport = dic["passport"];
        // eventIndex keeps the server value plus one, so 4 becomes 5, while SetUserInfo below
        // receives the raw 4; DeleteEvent later passes eventIndex - 1 back the same way.
        eventIndex = int.Parse(dic["eventIndex"]) + 1;
        userId = mainIdTxt.text = dic["id"];

        // A leftover userId.ent file is an event saved but not yet cleared by an upload reply; it
        // is kept in localEntData so GetAllEntListResponse can show it.
        EventData ed = BinaryData.readData<EventData>(DataPathManager.saveCacheEvent + userId + ".ent");
        if (ed != null)
        {
            localEntData = ed;
        }
        else
        {
            localEntData = null;
        }

        GetAllEntList();
        //事件等级
        serverLv = dic["lv"];
        mainNickNameTxt.text = dic["nickName"];

        SetUserInfo(int.Parse(dic["eventIndex"]));

        // Remaining uploads are eventMax - eventNum, for example 5 - 2 = 3.
        mainSurplusEventNum = int.Parse(dic["eventMax"]) - int.Parse(dic["eventNum"]);
        UpdateSurplusEvent(mainSurplusEventNum);
        OpenMainCommunityFrame();
    }

    void UpdateSurplusEvent(int num)
    {
        mainSurplusEventTxt.text = num.ToString();
    }

    public void RegisterResponse(Dictionary<string, string> dic)
    {
        loginEmail.text = registerEmailTxt.text; //注册完跳回登录界面默认填入注册成功的账户邮箱
        OpenuiDefaultFrame();
    }

    public void GetAllEntListResponse(JsonData data)
    {
        uiTips.closeNetWorkTip();
        allEntList = data;
        allEntListCount = allEntList.Count;
        // With an empty list the view is redrawn at once; otherwise each listed event file is
        // requested and DownloadEntResponse draws the list after the last one.
        if (allEntListCount == 0)
        {
            m_EventDataList.Clear();
            SetEventList();
        }
        else
        {
            for (int i = 0; i < allEntList.Count; i++)
            {
                string id = allEntList[i]["id"].ToString();
                DownloadEnt(id);
            }
        }

        if (localEntData != null)
        {
            // GetEntBaseData returns "0" for an id not in the list. A local event missing on the
            // server then gets a placeholder row of type 3, drawn with the re-upload button. If
            // the server already has it, the cache is dropped and the method returns here.
            if (GetEntBaseData(localEntData.id, "id") == "0")
            {
                JsonData dt = new JsonData();
                dt["id"] = localEntData.id;
                dt["type"] = 3; //管理员可编辑
                dt["picType"] = 0;
                dt["likeNum"] = 0;
                dt["updateNum"] = 0;
                dt["picUpdateNum"] = 0;
                dt["adminEdit"] = 0;
                dt["adminNote"] = string.Empty;//备注
                allEntList.Add(dt);
                localIsUpdate = false;
            }
            else
            {
                localEntData = null;
                return;
            }

            // Parses the cached event into m_EventDataList so it is drawn with the others.
            ByteToEventData(localEntData.id, localEntData.buildBinaryData());
            SetEventList();
        }

        UpdateLv(serverLv);
    }

    public void UploadEntResponse(Dictionary<string, string> dic)
    {
        // The new id is userId_index from the reply, for example 1000_5; the ChangeAdminEdit reply
        // acts on editEntIndex, set on the next line.
        ChangeAdminEdit(userId + "_" + dic["eventIndex"], uploadEntcanRevice);
        editEntIndex = userId + "_" + dic["eventIndex"];
        SetEntBaseData(userId + "_" + dic["eventIndex"], "type", "0");
        // The next upload uses the next index and one fewer free slot; the local cache is deleted
        // because the server now holds the event.
        eventIndex++;
        UpdateSurplusEvent(mainSurplusEventNum -= 1);
        DeleteLocalEnt();
    }

    public void UpdateEntResponse(Dictionary<string, string> dic)
    {
        SetEntBaseData(editEntIndex, "type", "0");
        ChangeAdminEdit(editEntIndex, uploadEntcanRevice);
        DeleteLocalEnt();
    }

    public void UploadPicResponse(Dictionary<string, string> dic)
    {
        SetEntBaseData(editEntIndex, "picType", dic["picType"]);
        SetEventList();
    }

    public void ChangeAdminEditResponse(Dictionary<string, string> dic)
    {
        // Stores the flag as "True" or "False" from bool.ToString, then uploads the image or just
        // redraws when no image was saved.
        SetEntBaseData(editEntIndex, "adminEdit", uploadEntcanRevice.ToString());
        if (imageByteArr != null)
        {
            UploadPic();
        }
        else
        {
            SetEventList();
        }
    }

    public void DeleteEntResponse(Dictionary<string, string> dic)
    {
        // Deleting an event whose type is not "2" gives a slot back; deleting a type "2" event
        // lowers the level by one instead. The type is looked up by the reply's id, but the entry
        // removed is m_DeleteEventId.
        if (GetEntBaseData(dic["id"], "type") != "2")
        {
            UpdateSurplusEvent(mainSurplusEventNum += 1);
        }
        else
        {
            int lvNum = int.Parse(serverLv);
            lvNum--;
            UpdateLv(lvNum.ToString());
        }

        if (m_EventDataList.Remove(m_DeleteEventId))
        {
            SetEventList();
        }
    }

    public void DownloadEntResponse(string name, byte[] bytes)
    {
        // Drops everything from the first '.', so 1000_5.ent becomes 1000_5.
        name = name.Split('.')[0];
        ByteToEventData(name, bytes);
        // Only the last outstanding download redraws the list; a file that fails to parse still
        // counts.
        allEntListCount--;
        if (allEntListCount <= 0)
        {
            SetEventList();
        }
    }

    public void DownloadPicResponse(string name, byte[] bytes)
    {
        // Caches under editEntIndex rather than the reply's name, so this relies on EditEvent
        // having set editEntIndex before calling DownloadPic.
        AddPic(editEntIndex, bytes);
        SetOpenEventImage(bytes);
    }

    #endregion

    #region--打开窗口

    //主界面
    public void OpenuiDefaultFrame()
    {
        OpenFrame(uiDefaultFrame);
    }

    //注册界面0
    public void OpenRegisterFrame0()
    {
        OpenFrame(uiRegisterFrame0);
    }

    //注册界面1
    public void OpenRegisterFrame1()
    {
        OpenFrame(uiRegisterFrame1);
    }

    //注册界面2
    public void OpenRegisterFrame2()
    {
        OpenFrame(uiRegisterFrame2);
    }

    //摩点社区界面
    public void OpenMainCommunityFrame()
    {
        OpenFrame(uiMainCommunityFrame);
    }

    //打开事件编辑界面
    public void OpenGameEventEditor()
    {
        //优先本地事件
        if (localEntData != null)
        {
            // No new event is started while a local cached event exists.
            uiTips.openTextTip(Error.Dic[44]);
            return;
        }

        // Compares the displayed count, which UpdateSurplusEvent keeps in step with
        // mainSurplusEventNum.
        if (mainSurplusEventTxt.text == "0")
        {
            uiTips.openTextTip("无法再创建更多新事件");
            return;
        }
        uiEventEditor.open_create();
        m_EditEventState = EditEventState.NewEvent;
    }

    //隐藏所有窗口，只显示指定窗口
    void OpenFrame(GameObject Go)
    {
        // Hides every frame in AllFrameList, then shows only the target.
        foreach (GameObject go in AllFrameList)
        {
            go.SetActive(false);
        }
        Go.SetActive(true);
    }

    #endregion

    //打开事件编辑器后初始化用户信息
    public void SetUserInfo(int UserDataIndex)
    {
        // Passes the displayed id and nickname, so it needs LoginResponse to have filled them.
        uiEventEditor.setUserInfo(mainIdTxt.text, mainNickNameTxt.text, UserDataIndex);
    }

    //上传事件数据
    public void OnEventSaveBtnClick()
    {
        // 保存关卡信息
        GameEventEditor.GameEventEditData saved = uiEventEditor.saveEventData();

        // A null result from the editor cancels the save without a message.
        if (saved == null)
        {
            return;
        }

        DataPathManager.tryMakeDirectory(DataPathManager.saveCacheData);

        // Serialized once and reused for sending and for the local list; null shows error 43, and
        // nothing is cached or sent.
        byte[] ge = saved.data.buildBinaryData();

        if (ge == null)
        {
            ErrorWindow(43);
            return;
        }

        //缓存最近一次上传服务器的事件数据为自己的数据
        localEntData = saved.data;
        //写本地of自己缓存的事件数据
        localEntData.writeData(DataPathManager.saveCacheEvent + userId + ".ent");

        // The local copy is written before sending, so if no reply arrives the event survives as
        // userId.ent and EditEvent can send it again. A new event goes out as UploadEnt with the
        // index after '_', so 1000_5 gives 5. It gets a placeholder row of type 3 until
        // UploadEntResponse sets type 0.
        if (m_EditEventState == EditEventState.NewEvent)
        {
            dic = new Dictionary<string, string>();
            dic.Add("eventIndex", localEntData.id.Split('_')[1]);
            dic.Add("length", ge.Length.ToString());
            Protocol.instance.SendByte("UploadEnt", ge, localEntData.id + ".ent", dic);

            // Updates the list entry right away, so the event shows before the server answers.
            ByteToEventData(localEntData.id, ge);
            imageByteArr = saved.img;
            uploadEntcanRevice = saved.data.canRevise;
            JsonData dt = new JsonData();
            dt["id"] = saved.data.id;
            dt["type"] = 3; //管理员可编辑
            dt["picType"] = 0;
            dt["likeNum"] = 0;
            dt["updateNum"] = 0;
            dt["picUpdateNum"] = 0;
            dt["adminEdit"] = 0;
            dt["adminNote"] = string.Empty; //备注
            allEntList.Add(dt);
            SetEventList();

            localIsUpdate = false;
        }
        else if (m_EditEventState == EditEventState.EditEvent)
        {
            dic = new Dictionary<string, string>();
            dic.Add("eventIndex", editEntIndex);
            dic.Add("length", ge.Length.ToString());
            // An edit is sent as UpdateEnt under editEntIndex, the id EditEvent set when it opened
            // the event.
            Protocol.instance.SendByte("UpdateEnt", ge, editEntIndex + ".ent", dic);

            ByteToEventData(editEntIndex, ge);
            imageByteArr = saved.img;
            uploadEntcanRevice = saved.data.canRevise;

            //通过已发布的事件进行编辑，则要重新上传次事件需要
            if (GetEntBaseData(saved.data.id, "type") == "2")
            {
                // Re-editing a type "2" event uses up a free slot and lowers the level by one.
                UpdateSurplusEvent(mainSurplusEventNum -= 1);
                int lvNum = int.Parse(serverLv);
                lvNum--;
                UpdateLv(lvNum.ToString());
            }
            // Type 3 makes the entry show the re-upload button until UpdateEntResponse sets type
            // 0.
            SetEntBaseData(saved.data.id, "type", "3");

            SetEventList();
            // Tells EditEvent and DeleteEvent that the cached event already has a server entry, so
            // resending uses UpdateEnt.
            localIsUpdate = true;
        }

        uiTips.openNetWorkTip();
    }

    //通过名字在本地缓存文件里面寻找并将其增加到 事件数据字典中去
    public void ByteToEventData(string id, byte[] By)
    {
        // Bytes that do not parse are logged and skipped, leaving any earlier entry for that id in
        // place.
        EventData ev = BinaryData.readBinaryData<EventData>(By);
        if (ev == null)
        {
            Debug.Log("事件数据错误 " + id);
            return;
        }

        if (m_EventDataList.ContainsKey(id))
        {
            m_EventDataList[id] = ev;
        }
        else
        {
            m_EventDataList.Add(id, ev);
        }
    }

    //将字典数据放入区域
    public void SetEventList()
    {
        //添加之前先排序一下，唯一标识EventId的规则是：用户ID+"_"+在服务器的id
        //举个例子：1000_1：表示第一次上传
        //按照唯一标识EventId排序 显示
        m_EventDataList = m_EventDataList.OrderBy(r => r.Key).ToDictionary(r => r.Key, r => r.Value);

        //删除所有事件的缓存物体
        foreach (Transform go in uiEventShowArea.transform)
        {
            // Removes every previously drawn entry before rebuilding them all.
            Destroy(go.gameObject);
        }

        // Keys come out of the sort above in string order, so 1000_10 is placed before 1000_2.
        foreach (string str in m_EventDataList.Keys)
        {
            UI_EventShowOption uiEvent = Instantiate<UI_EventShowOption>(uiEventShowOption);
            uiEvent.transform.SetParent(uiEventShowArea.transform, false);
            uiEvent.SetContent(m_EventDataList[str]);
            // A per-iteration copy of the key for the click handlers; the edit handler looks the
            // event up by id when clicked.
            string id = str;
            uiEvent.SetManagerContent(GetEntBaseData(id, "adminNote"));
            // Type "3" rows get a cyan re-upload button and other rows a green edit button.
            uiEvent.uiEdit.GetComponentInChildren<Text>().text = GetEntBaseData(id, "type") == "3" ? "重新\n上传" : "编辑";
            uiEvent.uiEdit.GetComponentInChildren<Image>().color = GetEntBaseData(id, "type") == "3" ? new Color(0, 1, 1) : new Color(0, 1, 0);
            uiEvent.uiEdit.onClick.AddListener(() => { EditEvent(id, m_EventDataList[id]); });
            uiEvent.uiDelete.onClick.AddListener(() => { WantDeleteEvent(id); });
            uiEvent.SetAuditState(GetEntBaseData(id, "type"));
        }

        uiTips.closeNetWorkTip();
    }

    //编辑事件
    //id服务器上的id
    //事件数据
    public void EditEvent(string EventId, EventData Ed)
    {
        // A type 3 row is resent from localEntData, not from Ed. It uses UpdateEnt under the full
        // id when localIsUpdate is set, and otherwise UploadEnt with the index after '_'.
        if (GetEntBaseData(EventId, "type") == "3")
        {
            if (localIsUpdate)
            {
                dic = new Dictionary<string, string>();
                dic.Add("eventIndex", localEntData.id);
                dic.Add("length", localEntData.buildBinaryData().Length.ToString());
                //重新覆盖上传 上次编辑的本地缓存的事件
                Protocol.instance.SendByte("UpdateEnt", localEntData.buildBinaryData(), localEntData.id + ".ent", dic);
            }
            else
            {
                dic = new Dictionary<string, string>();
                dic.Add("eventIndex", localEntData.id.Split('_')[1]);
                dic.Add("length", localEntData.buildBinaryData().Length.ToString());
                //重新上次之前，保存到服务器的地点 上次保存的本地缓存的事件
                Protocol.instance.SendByte("UploadEnt", localEntData.buildBinaryData(), localEntData.id + ".ent", dic);
            }
        }
        else
        {
            // Any other row opens in the editor unless a local event is pending, or a type "2"
            // event would need a free slot and none is left.
            if (localEntData != null)
            {
                uiTips.openTextTip(Error.Dic[44]);
                return;
            }

            if (GetEntBaseData(EventId, "type") == "2" && mainSurplusEventNum == 0)
            {
                uiTips.openTextTip(Error.Dic[47]);
                return;
            }

            if (uiEventEditor.open_load(Ed))
            {
                // Keeps the part before any '.', so the id matches the allEntList rows.
                editEntIndex = EventId.Split('.')[0];
                m_EditEventState = EditEventState.EditEvent;
                //以前上传过事件，并且事情不编辑缓存中存在，就请求一次，存在就读缓存
                if (GetEntBaseData(editEntIndex, "picType") != "0")
                {
                    // picType "0" means no image. Otherwise the cached bytes are used, or
                    // DownloadPic asks the server and its reply fills the editor.
                    if (picByteDic.ContainsKey(editEntIndex))
                    {
                        SetOpenEventImage(picByteDic[editEntIndex]);
                    }
                    else
                    {
                        DownloadPic(editEntIndex);
                    }
                }
            }
        }
    }

    //将事件图片加载到编辑器
    public void SetOpenEventImage(byte[] ImageData)
    {
        uiEventEditor.loadImage(ImageData);
    }

    //获取事件基础信息
    string GetEntBaseData(string id, string key)
    {
        // Searches the rows one by one for the id. It returns the value as a string, an empty
        // string when the row lacks the key, and "0" when no row has the id, so "0" can mean
        // either a missing row or a stored zero.
        for (int i = 0; i < allEntList.Count; i++)
        {
            if (allEntList[i]["id"].ToString() == id)
            {
                return allEntList[i][key] != null ? allEntList[i][key].ToString() : string.Empty;
            }
        }
        return "0";
    }

    //设置事件基础信息
    void SetEntBaseData(string id, string key, string str)
    {
        // Changes only the first row with this id; an unknown id changes nothing.
        for (int i = 0; i < allEntList.Count; i++)
        {
            if (allEntList[i]["id"].ToString() == id)
            {
                allEntList[i][key] = str;
                break;
            }
        }
    }

    //更新等级
    void UpdateLv(string str)
    {
        serverLv = str;
        // The string must hold an integer; it is parsed and shown as a number.
        int lv = int.Parse(serverLv);
        mainLvTxt.text = lv.ToString();
    }

    //想要删除事件
    //id服务器上的id
    //事件数据
    void WantDeleteEvent(string EventId)
    {
        // Keeps the id up to the first '.' and waits for DeleteEvent or CancelDelete from the
        // confirmation panel.
        m_DeleteEventId = EventId.Split('.')[0];
        uiDeleteTips.SetActive(true);
    }

    //删除本地之前上传过的事件
    void DeleteLocalEnt()
    {
        // Does nothing when no event is cached; otherwise removes the file and the in-memory copy
        // together.
        if (localEntData != null)
        {
            try
            {
                File.Delete(DataPathManager.saveCacheEvent + userId + ".ent");
                localEntData = null;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    //真正删除事件
    public void DeleteEvent()
    {
        uiDeleteTips.SetActive(false);
        // Deleting the pending local event first removes its cache file.
        if (m_DeleteEventId != string.Empty && localEntData != null && m_DeleteEventId == localEntData.id)
        {
            //删除之前上传过的事件
            DeleteLocalEnt();
            // An event never on the server is dropped from the list only, and the editor's index
            // is set back to eventIndex - 1 without any request. Otherwise the server copy is
            // deleted as well.
            if (!localIsUpdate)
            {
                if (m_EventDataList.Remove(m_DeleteEventId))
                {
                    SetUserInfo(eventIndex - 1);
                    SetEventList();
                }
                return;
            }
        }

        // Asks the server to delete; DeleteEntResponse adjusts slots or level and removes the
        // entry.
        dic = new Dictionary<string, string>();
        dic.Add("eventId", m_DeleteEventId);
        Protocol.instance.Send("DeleteEnt", dic);
        uiTips.openNetWorkTip();
    }

    //取消删除
    public void CancelDelete()
    {
        uiDeleteTips.SetActive(false);
    }

    public void OnUnDoneFuncBtnClick()
    {
        uiTips.openTextTip("功能尚未实现");
    }

    public void ShowBadgeTips()
    {
        uiBadgeTips.SetActive(true);
    }

    public void OffBadgeTips()
    {
        uiBadgeTips.SetActive(false);
    }
}
