/*
 * Runs one server request as a coroutine: it posts the form to url plus the request name, then
 * routes the JSON reply. A transport error or an unparsable or non-object reply shows a failure
 * tip; an "error" key opens _main.ErrorWindow. Any other reply calls _main's function named after
 * the request plus "Response".
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public partial class Protocol
{
    //服务器回复 {"error":错误码} 或 {"data":...}; 下载回复 data 为 {"name":文件名,"bytes":base64}
    IEnumerator POST(string pName, WWWForm form)
    {
        WWW www = new WWW(url + pName, form);
        yield return www;
        JsonData reply = null;
        try
        {
            if (www.error == null)
            {
                reply = JsonMapper.ToObject(www.text);
            }
        }
        catch (JsonException) { }
        if (reply == null || !reply.IsObject)
        {
            uiTips.closeNetWorkTip();
            uiTips.openTextTip("网络连接失败,请稍后重试");
            yield break;
        }
        if (reply.ContainsKey("error"))
        {
            _main.ErrorWindow((int)reply["error"]);
            yield break;
        }
        JsonData data = reply["data"];
        object[] args;
        // These two handlers get the raw JsonData, and the downloads get the name and the decoded
        // bytes. Every other request gets a dictionary of the data's top-level keys as strings,
        // which is empty when data is not an object.
        if (pName == "GetInvite" || pName == "GetAllEntList")
        {
            args = new object[] { data };
        }
        else if (pName == "DownloadEnt" || pName == "DownloadPic")
        {
            args = new object[] { (string)data["name"], Convert.FromBase64String((string)data["bytes"]) };
        }
        else
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (data != null && data.IsObject)
            {
                foreach (string k in data.Keys)
                {
                    dic.Add(k, data[k] == null ? string.Empty : data[k].ToString());
                }
            }
            args = new object[] { dic };
        }
        _main.DoFunction(pName + "Response", args);
    }
}
