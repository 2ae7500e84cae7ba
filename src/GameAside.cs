/*
 * Plays a sequence of aside curtains, each a block of text lines, one after another and reports
 * when the whole sequence is over. The curtains are the children found in Awake or, when
 * asideCurtainDataList has entries, new ones that start builds from that data. Each curtain knows
 * its list index and calls back on leave, which activates the next curtain. It also calls back on
 * destroy, which hides it and starts the next curtain, or ends the sequence after the last one.
 * start raises GameWorldManager.instance.gameAsideCount, and the last curtain's leave lowers it
 * again; end invokes the registered ended handlers and destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameAside : MonoBehaviour {

    [System.Serializable]
    public struct AsideCurtainData
    {
        public Color color;
        public int spacing;
        public List<AsideTextData> asideTextList;
    }

    [System.Serializable]
    public struct AsideTextData
    {
        public string text;
        public int fontSize;
        public Color color;
    }

    public delegate void onAsideEndedDelegate();
    private event onAsideEndedDelegate _onAsideEndedEvent;
    public List<AsideCurtainData> asideCurtainDataList = new List<AsideCurtainData>();
    public float autoPlayWaitTime = 1.0f;
    public float textFadeInTime = 1.5f;
    public float curtainFadeOutTime = 1.5f;
    private List<AsideCurtain> m_asideCurtainList = new List<AsideCurtain>();
    public AsideCurtain prefabAsideCurtain;
    public Text prefabUIText;
    private Canvas m_canvas;

    // 注册一次性结束事件。
    public void registerAsideEvent(onAsideEndedDelegate del)
    {
        // Handlers run from end, just before this object is destroyed.
        _onAsideEndedEvent += del;
    }

    // 解除事件。
    public void releaseAsideEvent(onAsideEndedDelegate del)
    {
        _onAsideEndedEvent -= del;
    }

    protected virtual void _onStart()
    {
    }

	private void Awake()
	{
        m_canvas = GetComponentInChildren<Canvas>();
        AsideCurtain[] asideList = GetComponentsInChildren<AsideCurtain>();
        foreach(var v in asideList)
        {
            m_asideCurtainList.Add(v);
            // Each found curtain is moved to first sibling in turn, which reverses the found
            // order: A, B, C end as C, B, A, so index 0 renders above the later ones.
            v.transform.SetAsFirstSibling();
            // The index equals the curtain's position in m_asideCurtainList, which the leave and
            // destroy callbacks use to find the next curtain.
            v.setGameAside(this, m_asideCurtainList.Count - 1);
            v.registerEvent(_onCurtainLeave, _onCurtainDestroy);
            v.buildAsideItems();
        }
	}

	private void Start()
	{
        
	}

    private void Update()
    {
        
    }

    // 清空当前内容
    public void clear()
    {
        foreach(var v in m_asideCurtainList)
        {
            v.clear();
            Destroy(v.gameObject);
        }
        m_asideCurtainList.Clear();
    }

    // 根据传入数据开始
    public void start()
    {
        // The subclass hook runs before curtains are rebuilt or shown.
        _onStart();
        // Balanced by the decrement in _onCurtainLeave after the last curtain leaves.
        GameWorldManager.instance.gameAsideCount++;
        if(asideCurtainDataList.Count > 0)
        {
            // Data-driven curtains replace any curtains found in Awake.
            clear();
            for(int i = 0; i < asideCurtainDataList.Count; ++i)
            {
                AsideCurtainData data = asideCurtainDataList[i];
                // A curtain with no text is skipped; later curtains are indexed by their position
                // in the curtain list, which the leave and destroy handlers use.
                if (data.asideTextList.Count == 0)
                    continue;
                AsideCurtain curtain = Instantiate(prefabAsideCurtain) as AsideCurtain;
                curtain.setGameAside(this, m_asideCurtainList.Count);
                curtain.registerEvent(_onCurtainLeave, _onCurtainDestroy);
                curtain.color = data.color;
                curtain.GetComponent<VerticalLayoutGroup>().spacing = data.spacing;
                curtain.addAsideText(data.asideTextList.ToArray());
                // New curtains start inactive; each one is activated by the previous curtain's
                // leave.
                curtain.gameObject.SetActive(false);
                m_asideCurtainList.Add(curtain);
            }
       
            // 设置parent
            for(int i = m_asideCurtainList.Count - 1; i >= 0; --i)
            {
                // Parenting runs from last to first, so index 0 becomes the last sibling and draws
                // on top.
                m_asideCurtainList[i].GetComponent<RectTransform>().SetParent(m_canvas.transform , false);
            }
        }

        if (m_asideCurtainList.Count > 0)
        {
            m_asideCurtainList[0].gameObject.SetActive(true);
            // Only curtain 0 is started here; each later curtain gets onClicked from
            // _onCurtainDestroy.
            m_asideCurtainList[0].onClicked();
        }
    }

    // 销毁对象
    public void destroy()
    {
        clear();
        Destroy(gameObject);
    }

    // 结束
    public void end()
    {
        // Handlers are detached from the remaining curtains before the ended event fires, so their
        // later callbacks no longer reach this object.
        foreach (var v in m_asideCurtainList)
        {
            if (v != null)
                v.releaseEvent(_onCurtainLeave, _onCurtainDestroy);
        }
        if (_onAsideEndedEvent != null)
            _onAsideEndedEvent();
        Destroy(gameObject);
    }

    // 设置自白数据内容
    public void setText(int curtainNum, int textIdx, string text)
    {
        // Curtain indices past the end are ignored.
        if (curtainNum >= m_asideCurtainList.Count)
            return;
        m_asideCurtainList[curtainNum].setText(textIdx, text);
    }

    // 幕结束位置整体结束位置移动事件
    private void _onCurtainLeave(int idx)
    {
        // With three curtains, leave of 0 activates 1, leave of 1 activates 2, and leave of 2
        // lowers gameAsideCount.
        idx++;
        if (idx < m_asideCurtainList.Count)
        {
            m_asideCurtainList[idx].gameObject.SetActive(true);
        }
        else
        {
            GameWorldManager.instance.gameAsideCount--;
        }
    }

    // 幕结束销毁事件
    private void _onCurtainDestroy(int idx)
    {
        // The destroy of the last curtain ends the whole aside; any other hides its curtain and
        // calls onClicked on the next one.
        if (m_asideCurtainList.Count - 1 == idx)
        {
            end();
        }
        else
        {
            m_asideCurtainList[idx].gameObject.SetActive(false);
            idx++;
            if (idx < m_asideCurtainList.Count)
                m_asideCurtainList[idx].onClicked();
        }
    }
}
