/*
 * One row showing a result's name, author and story. open spawns an editor seeded with the current
 * result. close copies the editor's value back only when the editor passes check, then destroys
 * the editor. m_result stays null until a valid edit or setValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ResultOption : MonoBehaviour
{
    public UI_ResultEditor objEditor;

    public Text uiName;
    public Text uiAuthor;
    public Text uiStory;
    public Text uiNum;

    public bool isDefault = false;

    EventResult m_result;
    UI_ResultEditor m_uiRes;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Non-default rows are numbered from their sibling position; index 0 shows "2".
        if (!isDefault)
        {
            uiNum.text = (transform.GetSiblingIndex() + 2).ToString();
        }
    }

    public void clear()
    {
        uiName.text = string.Empty;
        uiAuthor.text = GameEventEditor.nickname;
        uiStory.text = string.Empty;
        if (m_uiRes != null)
        {
            m_uiRes.clear();
            Destroy(m_uiRes.gameObject);
            m_uiRes = null;
        }
        m_result = null;
    }

    public bool check()
    {
        // Commits a still-open, valid editor before testing whether a result exists.
        close();
        return m_result != null;
    }

    public void getValue(ref EventResult result)
    {
        result = m_result;
    }

    public void setValue(EventResult result)
    {
        m_result = result;

        uiName.text = m_result.name;
        uiAuthor.text = m_result.author;
        uiStory.text = m_result.text;
    }

    public void open()
    {
        m_uiRes = Instantiate(objEditor);
        // The editor's OK button runs close, so an invalid edit keeps the editor open.
        m_uiRes.uiOkBtn.onClick.AddListener(() => { close(); });
        if (m_result != null)
        {
            m_uiRes.setValue(m_result);
        }
        m_uiRes.uiNum.text = uiNum.text;
    }

    public void close()
    {
        // Returns without change if no editor exists or its contents fail check.
        if (m_uiRes == null || !m_uiRes.check())
        {
            return;
        }
        m_uiRes.getValue(ref m_result);
        uiName.text = m_result.name;
        uiAuthor.text = m_result.author;
        uiStory.text = m_result.text;
        Destroy(m_uiRes.gameObject);
        m_uiRes = null;
    }
}
