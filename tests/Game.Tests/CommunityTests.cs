/*
 * Runs the community account flow end to end against a local CommunityServer. An unpaid order is
 * refused first. Then register pays an order on the server and goes through invite, mail check and
 * registration. After that the test logs in, resends a cached upload, lists the event and deletes
 * it. Every asynchronous step is awaited by polling a UI value with MainScene.waitFor. Test
 * parallelization is off for the whole assembly because Protocol.url, StandIn and
 * Application.persistentDataPath are static and each test sets them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CommunityTests
{
    const string Scene = @"
Community: LoginManager, Protocol
  uiTips: UI_Tips
  uiEventEditor: GameEventEditor active=false
  uiEventShowOption: UI_EventShowOption
    uiEdit: Button, Image
      Label: Text
";

    /// <summary>A paid order's invite key, the account's mail checked and registered (password abc123): back at the login frame.</summary>
    internal static void register(LoginManager lm, CommunityServer server)
    {
        // The order number and phone typed here must match the ones passed to markPaid, because
        // GetInvite is expected to show the key that markPaid returned.
        lm.orderNum.text = "20240101";
        lm.phoneNum.text = "13800000000";
        string key = server.markPaid("20240101", "13800000000");
        lm.GetInvite();
        MainScene.waitFor(() => lm.inviteKey.text == key);
        lm.email.text = "xiao@ming.cn";
        lm.CheckMail();
        MainScene.waitFor(() => lm.registerKeyTxt.text == key && lm.uiRegisterFrame2.activeSelf);
        lm.registerPassword.text = lm.registerConfirmPwd.text = "abc123";
        lm.registerNickName.text = "小明";
        // The server's code for this address; once Register succeeds, the login frame is expected
        // again with the mail already filled in.
        lm.registerEmailKey.text = server.mailCode("xiao@ming.cn");
        lm.Register();
        MainScene.waitFor(() => lm.loginEmail.text == "xiao@ming.cn" && lm.uiDefaultFrame.activeSelf);
    }

    [Fact]
    public void PaidOrderGoesThroughRegisterLoginUploadDownloadDelete()
    {
        var server = new CommunityServer();
        Protocol.url = server.start(0);
        string dir = Path.Combine(Path.GetTempPath(), "community-" + Guid.NewGuid().ToString("N"));
        try
        {
            StandIn.reset();
            Application.persistentDataPath = dir;
            DataPathManager.init();
            LoginManager lm = StandIn.loadPlaceholder(Scene).GetComponent<LoginManager>();

            // An unpaid order has no key.
            lm.orderNum.text = "20240101";
            lm.phoneNum.text = "13800000000";
            lm.GetInvite();
            MainScene.waitFor(() => lm.uiTips.uiText.text == "订单号或手机号错误,请重新核对");

            register(lm, server);

            // An upload left unconfirmed by an earlier session is restored at login and sent again by its row's button.
            new EventData { id = "1000_1", insideId = 1, name = "捉迷藏", story = "故事" }.writeData(DataPathManager.saveCacheEvent + "1000.ent");
            lm.loginPassword.text = "abc123";
            lm.Login();
            MainScene.waitFor(() => lm.mainIdTxt.text == "1000" && lm.uiEventShowArea.transform.childCount == 1);
            Assert.Equal("小明", lm.mainNickNameTxt.text);
            UI_EventShowOption row = lm.uiEventShowArea.GetComponentsInChildren<UI_EventShowOption>().Single();
            Assert.Equal("未上传", row.uiAudit.text);
            row.uiEdit.onClick.Invoke();
            // The accepted upload uses one of the five slots, so the count drops from 5 to 4, and
            // its cached file is removed.
            MainScene.waitFor(() => lm.mainSurplusEventTxt.text == "4" && !File.Exists(DataPathManager.saveCacheEvent + "1000.ent"));

            // Listing downloads the event from the server.
            lm.GetAllEntList();
            MainScene.waitFor(() => lm.uiEventShowArea.GetComponentsInChildren<UI_EventShowOption>().Any(r => r.uiName.text == "捉迷藏" && r.uiAudit.text == "未审核"));

            // Delete is clicked on the only row before DeleteEvent runs; success frees the slot (4
            // back to 5) and empties the list.
            lm.uiEventShowArea.GetComponentsInChildren<UI_EventShowOption>().Single().uiDelete.onClick.Invoke();
            lm.DeleteEvent();
            MainScene.waitFor(() => lm.mainSurplusEventTxt.text == "5" && lm.uiEventShowArea.GetComponentsInChildren<UI_EventShowOption>().Length == 0);
            Assert.Empty(StandIn.exceptions);
        }
        finally { server.stop(); Directory.Delete(dir, true); }
    }
}
