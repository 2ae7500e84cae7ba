// Stand-in for the game's community server: accounts, invite keys, community events (.ent), their pictures and
// play logs, kept in memory. Every request is a form POST to /<name>; the reply is {"data":...} or {"error":code}
// with the codes of the game's Error.cs. Downloads come as {"data":{"name":file,"bytes":base64}}.
// Invite keys exist only for orders marked paid by markPaid (called in-process by a test); every other order is unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class CommunityServer
{
    class Account { public string id, email, password, nickName; public int lastIndex, badges; public bool admin; }
    class Ent { public string id, owner, adminNote = ""; public int type, updateNum, picUpdateNum, adminEdit; public byte[] data, pic; }
    class Invite { public string key, orderNum, phoneNum, email, mailCode; public bool used; }

    const int EventMax = 5;
    readonly object m_lock = new object();
    readonly List<Account> m_accounts = new List<Account>();
    readonly Dictionary<string, Account> m_passports = new Dictionary<string, Account>();
    readonly List<Invite> m_invites = new List<Invite>();
    readonly List<Ent> m_ents = new List<Ent>();
    public readonly Dictionary<string, byte[]> playLogs = new Dictionary<string, byte[]>();
    WebApplication m_app;

    public static void Main(string[] args)
    {
        var server = new CommunityServer();
        Console.WriteLine("Community server stand-in on " + server.start(args.Length > 0 ? int.Parse(args[0]) : 7001));
        server.m_app.WaitForShutdown();
    }

    // Starts listening on 127.0.0.1:port (0 = a free port); returns the base address, e.g. "http://127.0.0.1:7001/".
    public string start(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        m_app = builder.Build();
        m_app.Urls.Add("http://127.0.0.1:" + port);
        m_app.MapPost("/{name}", async (string name, HttpRequest req) =>
        {
            IFormCollection form = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
            var f = form.Keys.ToDictionary(k => k, k => form[k].ToString());
            IFormFile file = form.Files.GetFile("fileData");
            byte[] bytes = new byte[0];
            if (file != null)
            {
                bytes = new byte[file.Length];
                using (var s = file.OpenReadStream()) await s.ReadExactlyAsync(bytes);
            }
            object reply;
            lock (m_lock) reply = handle(name, f, bytes);
            return Results.Text(JsonSerializer.Serialize(reply is int code ? (object)new { error = code } : new { data = reply }), "application/json");
        });
        m_app.StartAsync().Wait();
        return m_app.Urls.First() + "/";
    }

    public void stop() { m_app.StopAsync().Wait(); }

    // The purchase of an order: makes its invite key (the only way a key comes to exist).
    public string markPaid(string orderNum, string phoneNum)
    {
        lock (m_lock)
        {
            var inv = new Invite { key = Convert.ToHexString(RandomNumberGenerator.GetBytes(6)), orderNum = orderNum, phoneNum = phoneNum };
            m_invites.Add(inv);
            return inv.key;
        }
    }

    // The mail a CheckMail sends: its verification code, read by whoever holds the mailbox.
    public string mailCode(string email)
    {
        lock (m_lock) return m_invites.LastOrDefault(i => i.email == email)?.mailCode;
    }

    public void makeAdmin(string email)
    {
        lock (m_lock) m_accounts.First(a => a.email == email).admin = true;
    }

    static Dictionary<string, object> row(Ent e)
    {
        return new Dictionary<string, object> { { "id", e.id }, { "type", e.type }, { "picType", e.pic == null ? 0 : 1 }, { "likeNum", 0 },
            { "updateNum", e.updateNum }, { "picUpdateNum", e.picUpdateNum }, { "adminEdit", e.adminEdit }, { "adminNote", e.adminNote } };
    }

    // An int reply is an error code of Error.cs; anything else is the data.
    object handle(string name, Dictionary<string, string> f, byte[] file)
    {
        Console.WriteLine("request " + name + (file.Length > 0 ? " (" + file.Length + " bytes)" : ""));
        string v(string k) { return f.TryGetValue(k, out string s) ? s : ""; }
        var empty = new Dictionary<string, object>();
        switch (name)
        {
            case "GetInvite":
                return m_invites.Where(i => i.orderNum == v("orderNum") && i.phoneNum == v("phoneNum"))
                    .Select(i => new { key = i.key, usedUID = i.used ? 1 : 0, userName = "" }).ToArray();
            case "CheckMail":
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(v("email"), @"^[^@\s]+@[^@\s]+$")) return 10;
                Invite inv = m_invites.FirstOrDefault(i => i.key == v("key"));
                if (inv == null) return 12;
                if (inv.used) return 11;
                if (m_accounts.Any(a => a.email == v("email"))) return 13;
                inv.email = v("email");
                inv.mailCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                Console.WriteLine("mail to " + inv.email + ": verification code " + inv.mailCode);
                return empty;
            }
            case "Register":
            {
                Invite inv = m_invites.FirstOrDefault(i => i.key == v("key"));
                if (inv == null) return 12;
                if (inv.used) return 11;
                if (inv.mailCode == null || inv.mailCode != v("emailKey")) return 37;
                if (m_accounts.Any(a => a.email == inv.email)) return 13;
                if (v("nickName").Length < 2 || v("nickName").Length > 8) return 9;
                if (m_accounts.Any(a => a.nickName == v("nickName"))) return 0;
                if (v("password") == "") return 33;
                inv.used = true;
                m_accounts.Add(new Account { id = (1000 + m_accounts.Count).ToString(), email = inv.email, password = v("password"), nickName = v("nickName") });
                return empty;
            }
            case "Login":
            {
                Account a = m_accounts.FirstOrDefault(x => x.email == v("email"));
                if (a == null) return 3;
                if (a.password != v("password")) return 2;
                string passport = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                m_passports[passport] = a;
                var mine = m_ents.Where(e => e.owner == a.id).ToList();
                return new Dictionary<string, object> { { "passport", passport }, { "eventIndex", a.lastIndex }, { "id", a.id },
                    { "lv", mine.Count(e => e.type == 2) }, { "nickName", a.nickName }, { "eventMax", EventMax }, { "eventNum", mine.Count(e => e.type != 2) } };
            }
            case "UploadSave":
                if (file.Length == 0) return 43;
                playLogs[v("id")] = file;
                return empty;
        }
        if (!m_passports.TryGetValue(v("passport"), out Account me)) return 4;
        Ent ent = m_ents.FirstOrDefault(e => e.id == v("eventId"));
        switch (name)
        {
            case "GetAllEntList":
                return m_ents.Where(e => e.owner == me.id).Select(row).ToArray();
            case "UploadEnt":
            {
                if (file.Length == 0) return 43;
                if (v("length") != file.Length.ToString()) return 45;
                if (!int.TryParse(v("eventIndex"), out int idx) || idx != me.lastIndex + 1) return 14;
                if (m_ents.Count(e => e.owner == me.id && e.type != 2) >= EventMax) return 16;
                m_ents.Add(new Ent { id = me.id + "_" + idx, owner = me.id, data = file });
                me.lastIndex = idx;
                return new Dictionary<string, object> { { "eventIndex", idx } };
            }
            case "UpdateEnt":
                ent = m_ents.FirstOrDefault(e => e.id == v("eventIndex"));
                if (ent == null) return 14;
                if (ent.owner != me.id) return 23;
                if (file.Length == 0) return 43;
                if (v("length") != file.Length.ToString()) return 45;
                if (ent.type == 2 && m_ents.Count(e => e.owner == me.id && e.type != 2) >= EventMax) return 47;
                ent.data = file;
                ent.type = 0;
                ent.updateNum++;
                return new Dictionary<string, object> { { "id", ent.id } };
            case "ChangeAdminEdit":
                ent = m_ents.FirstOrDefault(e => e.id == v("eventIndex"));
                if (ent == null) return 14;
                if (ent.owner != me.id) return 23;
                ent.adminEdit = v("adminEdit") == "1" ? 1 : 0;
                return empty;
            case "UploadPic":
                if (ent == null) return 14;
                if (ent.owner != me.id) return 23;
                bool jpg = file.Length > 2 && file[0] == 0xFF && file[1] == 0xD8, png = file.Length > 8 && file[0] == 0x89 && file[1] == 'P' && file[2] == 'N' && file[3] == 'G';
                if (!jpg && !png) return 19;
                ent.pic = file;
                ent.picUpdateNum++;
                return new Dictionary<string, object> { { "picType", 1 } };
            case "DownloadEnt":
                if (ent == null) return 29;
                if (ent.owner != me.id && ent.type != 2) return 28;
                return new { name = ent.id + ".ent", bytes = Convert.ToBase64String(ent.data) };
            case "DownloadPic":
                if (ent == null) return 29;
                if (ent.owner != me.id && ent.type != 2) return 28;
                if (ent.pic == null) return 30;
                return new { name = ent.id + ".jpg", bytes = Convert.ToBase64String(ent.pic) };
            case "DeleteEnt":
                if (ent == null) return 27;
                if (ent.owner != me.id) return 23;
                m_ents.Remove(ent);
                return new Dictionary<string, object> { { "id", ent.id } };
            case "AdminCheck":
                if (!me.admin) return 21;
                if (v("type") != "1" && v("type") != "2") return 24;
                if (ent == null) return 22;
                ent.type = int.Parse(v("type"));
                ent.adminNote = v("adminNote");
                return empty;
            case "BadgeAdd":
                me.badges++;
                return new Dictionary<string, object> { { "badges", me.badges } };
        }
        return 4;
    }
}
