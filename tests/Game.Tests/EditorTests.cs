using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLogic;
using Xunit;

public class EditorTests
{
    static void type(string name, string text) { StandIn.findActive(name).GetComponent<InputField>().TypeText(text); StandIn.frame(); }

    // The active picker button (node, method) whose label reads TEXT.
    static void pick(string text)
    {
        GameObject go = StandIn.allObjects().First(g => g.activeInHierarchy && g.GetComponent<EventTriggerListener>() != null
            && g.GetComponentInChildren<Text>() != null && g.GetComponentInChildren<Text>().text == text);
        Assert.True(PointerInput.click(go), text);
        StandIn.frame();
    }

    // From the title, a registered account (its order paid on the server stand-in) logs in to the community.
    static LoginManager login(CommunityServer server)
    {
        LoginManager lm = LoginManager.instance;
        MainScene.click("uiCommunityBtn");
        CommunityTests.register(lm, server);
        type("loginEmail", "xiao@ming.cn");
        type("loginPassword", "abc123");
        MainScene.click("uiDefaultFrame/LoginBtn");
        MainScene.waitFor(() => lm.mainSurplusEventTxt.text == "5");
        return lm;
    }

    // A condition or effect picked through the logic tree (NODES, then the method) with one argument, closed with OK.
    static void pickEntry(string arg, params string[] nodes)
    {
        foreach (string node in nodes) pick(node);
        type("ArgsInputField(Clone)/uiInput", arg);
        MainScene.click("ArgsInputManager(Clone)/uiOkBtn");
    }

    // Logged in, a new event named 捉迷藏 with a story and a default result 找到了 whose effect (money +10) is picked
    // through the logic tree and closed with OK.
    static LoginManager newEvent(CommunityServer server)
    {
        LoginManager lm = login(server);
        MainScene.click("NewEventBtn");
        type("uiTextEventName", "捉迷藏");
        type("uiTextMainStory", "和小伙伴玩捉迷藏。");
        MainScene.click("uiDefaultBaseBtn");
        type("uiDefaultEditor/uiName", "找到了");
        MainScene.click("uiFunc/uiGroup/uiCreateBtn", 2);
        pickEntry("10", "选项", "主角", "主属性", "金钱", "增加");
        MainScene.click("uiDefaultEditor/uiOkBtn");
        return lm;
    }

    // Logged in to the community, a new event is filled in the editor (name, story, age and time range, a default
    // result with one effect picked through the logic tree), kept with Ctrl+S and saved: LoginManager writes it to
    // the local .ent, which reads back as the event, and uploads it under the account's next index.
    [Fact]
    public void NewEventIsFilledSavedAndUploaded()
    {
        var server = new CommunityServer();
        Protocol.url = server.start(0);
        try
        {
            using (new MainScene())
            {
                LoginManager lm = newEvent(server);
                MainScene.click("uiSetCondInfoBtn");
                type("uiTextFrom", "3");
                type("uiTextTo", "6");
                MainScene.click("AddTimeRangeBtn");
                type("uiFromHour", "8");
                type("uiFromMinute", "0");
                type("uiToHour", "18");
                type("uiToMinute", "30");
                StandIn.pressKey(KeyCode.LeftControl);
                StandIn.pressKey(KeyCode.S);
                StandIn.frame();
                Assert.True(PointerInput.click(StandIn.findActive("SaveBtn")));
                EventData ed = BinaryData.readData<EventData>(DataPathManager.saveCacheEvent + "1000.ent");
                Assert.Equal(new object[] { "1000_1", "捉迷藏", "和小伙伴玩捉迷藏。", 3, 6, 8, 18, 30 }, new object[] { ed.id, ed.name, ed.story,
                    ed.triggerCond.ageRangeList[0].from, ed.triggerCond.ageRangeList[0].to, ed.triggerCond.timeList[0].fromHour, ed.triggerCond.timeList[0].toHour, ed.triggerCond.timeList[0].toMinute });
                FunctionEntry fe = ed.resultList.Single().funcList.Single();
                Assert.Equal("找到了 主角/主属性/金钱 增加 10", ed.resultList[0].name + " " + string.Join("/", fe.target.paths) + " " + fe.funcName + " " + fe.argsStr);
                // The server takes it as the account's first event: a slot is used and the local copy is dropped.
                MainScene.waitFor(() => lm.mainSurplusEventTxt.text == "4" && !File.Exists(DataPathManager.saveCacheEvent + "1000.ent"));
                Assert.Empty(StandIn.exceptions);
            }
        }
        finally { server.stop(); }
    }

    // What is entered on a page that is hidden at save time is saved: an extra result's condition and the default
    // result's effect, both closed with Done, and a time range on the trigger page, saved from the base page. The next
    // new event starts without them.
    [Fact]
    public void EntriesOnHiddenPagesAreSavedAndNotCarriedOver()
    {
        var server = new CommunityServer();
        Protocol.url = server.start(0);
        try
        {
            using (new MainScene())
            {
                LoginManager lm = newEvent(server);
                MainScene.click("uiCreateBtnArea/uiCreateBtn");
                type("ResultEditor(Clone)/uiName", "长大了");
                MainScene.click("uiCond/uiGroup/uiCreateBtn", 2);
                pickEntry("5", "选项", "主角", "主属性", "年龄", "大于");
                MainScene.click("ResultEditor(Clone)/uiOkBtn");
                MainScene.click("uiSetCondInfoBtn");
                MainScene.click("AddTimeRangeBtn");
                type("uiFromHour", "8");
                type("uiFromMinute", "0");
                type("uiToHour", "18");
                type("uiToMinute", "30");
                MainScene.click("uiSetBaseInfoBtn");
                Assert.True(PointerInput.click(StandIn.findActive("SaveBtn")));
                EventData ed = BinaryData.readData<EventData>(DataPathManager.saveCacheEvent + "1000.ent");
                ConditionEntry ce = ed.resultList[1].condList.Single();
                Assert.Equal("金钱 长大了 年龄 大于 5 18:30", ed.resultList[0].funcList.Single().target.paths[2] + " " + ed.resultList[1].name + " "
                    + ce.target.paths[2] + " " + ce.condName + " " + ce.argsStr + " " + ed.triggerCond.timeList.Single().toHour + ":" + ed.triggerCond.timeList[0].toMinute);

                MainScene.waitFor(() => !File.Exists(DataPathManager.saveCacheEvent + "1000.ent"));
                MainScene.click("NewEventBtn");
                Assert.Empty(lm.uiEventEditor.GetComponentsInChildren<FunctionEntryButton>(true));
                Assert.Empty(lm.uiEventEditor.GetComponentsInChildren<UI_TimeRangeOption>(true));
                Assert.Empty(StandIn.exceptions);
            }
        }
        finally { server.stop(); }
    }

    // A lone '-', which an integer field lets through, throws nothing: the weight goes back to 1, a time range's hour
    // is cleared, and Ctrl+S refuses the age range with its tip.
    [Fact]
    public void MinusSignAloneIsNotANumber()
    {
        var server = new CommunityServer();
        Protocol.url = server.start(0);
        try
        {
            using (new MainScene())
            {
                LoginManager lm = newEvent(server);
                type("uiWeight", "-");
                Assert.Equal("1", lm.uiEventEditor.uiWeight.text);
                MainScene.click("uiSetCondInfoBtn");
                MainScene.click("AddTimeRangeBtn");
                type("uiFromHour", "-");
                Assert.Equal("", StandIn.findActive("uiFromHour").GetComponent<InputField>().text);
                type("uiTextFrom", "-");
                type("uiTextTo", "6");
                StandIn.pressKey(KeyCode.LeftControl);
                StandIn.pressKey(KeyCode.S);
                StandIn.frame();
                Assert.Equal("年龄段输入不完整!", lm.uiTips.uiText.text);
                Assert.Empty(StandIn.exceptions);
            }
        }
        finally { server.stop(); }
    }
}
