/*
 * Keeps one progress tip per tracked object. A push for a known object updates that tip's text and
 * slider, while a new object gets a fresh tip under this transform. When a tip destroys itself its
 * key is removed, so a later push for that object creates a new tip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressTipManagerUI : MonoBehaviour
{
    //1.只负责推送进度条信息
    //2.管理ProgressTips销毁回调
    private static ProgressTipManagerUI m_instance;
    public static ProgressTipManagerUI instance
    {
        get
        {
            return m_instance;
        }
    }

    public GameObject ProgressTips;
    private Dictionary<object, ProgressTipUI> m_options = new Dictionary<object, ProgressTipUI>();

    void Awake()
    {
        m_instance = this;
    }

    public void PushProgressTips(Sprite Icon, string Desc, float Percent, object obj)
    {
        if(m_options.ContainsKey(obj))
        {
            // An update leaves the icon as it was first set.
            m_options[obj].SetSliderValue(Desc, Percent);
        }
        else
        {
            GameObject tips = GameObject.Instantiate(ProgressTips);
            tips.transform.SetParent(transform, false);

            ProgressTipUI ptui = tips.GetComponent<ProgressTipUI>();
            ptui.SetInitValue(Icon, Desc, Percent, obj);
            ptui.onDestroyEvent += _OnOptionDestory;
            m_options.Add(obj, ptui);
        }        
    }

    void _OnOptionDestory(ProgressTipUI tip)
    {
        m_options.Remove(tip.obj);
    }
}
