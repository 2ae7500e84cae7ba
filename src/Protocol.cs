/*
 * Builds form-encoded POST requests for the game server and starts them as coroutines on the
 * single Protocol component. The server URL comes from the GAME_SERVER_URL environment variable
 * when it is set, and every form starts with the passport and version fields from BaseForm.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public partial class Protocol : MonoBehaviour
{
    public static string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:7001/";

    public static string passport = "YOUR_PASSPORT";

    public UI_Tips uiTips;

    private static Protocol _instance;

    private Protocol() { }

    /// <summary>
    /// Set in Awake, so it is null until the component has awoken.
    /// </summary>
    public static Protocol instance
    {
        get
        {
            return _instance;
        }
    }

    LoginManager _main;

    void Awake()
    {
        _instance = GetComponent<Protocol>();
        _main = GetComponent<LoginManager>();
    }

    //基础表单
    public WWWForm BaseForm()
    {
        WWWForm form = new WWWForm();
        form.AddField("passport", passport);
        form.AddField("version", MainGame.instance.versionNum);
        return form;
    }
    //参数pName接口名,dic参数表单填写,filePath文件路径(如果没有就传输一个空字符串)
    public void Send(string pName, Dictionary<string, string> dic = null, string filePath = "")
    {
        WWWForm form = BaseForm();
        // Caller fields are added after the base fields; a null dictionary sends only those.
        if (dic != null)
        {
            foreach (KeyValuePair<string, string> k in dic)
            {
                form.AddField(k.Key, k.Value);
            }
        }
        // A nonempty path attaches the file as fileData, named with the stream's file path.
        if (filePath != String.Empty)
        {
            System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open);
            byte[] byt = new byte[fs.Length];
            while (true)
            {
                int byteLength = fs.Read(byt, 0, byt.Length);
                if (byteLength == 0)
                {
                    break;
                }
            }
            fs.Close();
            form.AddBinaryData("fileData", byt, fs.Name);
        }
        StartCoroutine(POST(pName, form));
    }

    public void SendByte(string pName, byte[] data, string name, Dictionary<string, string> dic = null)
    {
        WWWForm form = BaseForm();
        if (dic != null)
        {
            foreach (KeyValuePair<string, string> k in dic)
            {
                form.AddField(k.Key, k.Value);
            }
        }
        // Same as Send, but the data is given directly as bytes and the upload is named by the
        // caller.
        form.AddBinaryData("fileData", data, name);
        StartCoroutine(POST(pName, form));
    }
}
