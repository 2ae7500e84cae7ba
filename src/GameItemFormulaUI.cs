/*
 * Displays one formula row. set stores the formula, shows its name and base make time, and creates
 * one skill-requirement widget per skill, keyed by skill name. OnGUI shows the current make time
 * as an integer and colours it against the formula's base time. setSkillLv pushes the player's
 * levels into the widgets, and checkSkillLv reports whether every widget's check passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameItemFormulaUI : MonoBehaviour {

    public GameItemMakeSkillInfoUI objMakeSkillInfoUI;

    public Text uiTextName;
    public Text uiTextTime;

    public RectTransform uiSkillInfoGroup;
    public Image uiImgFocus;
    private ItemFormulaData m_formulaData;
    private double m_makeTime;
    // 技能名，技能需求等级
    private Dictionary<string , GameItemMakeSkillInfoUI> m_skillUIList = new Dictionary<string, GameItemMakeSkillInfoUI>();


    public ItemFormulaData formulaData 
    {
        get { return m_formulaData; }
    }

    public double makeTime 
    {
        set { m_makeTime = value; }
        get { return m_makeTime; }
    }

    void OnGUI()
    {
        if (m_formulaData == null)
        {
            return;
        }

        // Text and colour refresh only when the truncated value changes. With a base of 10, a
        // value of 12.7 shows 12 in red. Moving from 10.0 to 10.4 keeps the text 10, so the colour
        // stays black even though 10.4 is above the base.
        if (uiTextTime.text != ((int)m_makeTime).ToString())
        {
            uiTextTime.text = ((int)m_makeTime).ToString();
            if (m_makeTime > m_formulaData.makeTime)
            {
                uiTextTime.color = Color.red;
            }
            else if (m_makeTime < m_formulaData.makeTime)
            {
                uiTextTime.color = Color.blue;
            }
            else
            {
                uiTextTime.color = Color.black;
            }

        }
    }


    // Use this for initialization
    void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}


    /// <summary>
    /// Checks the skill lv.
    /// </summary>
    /// <returns><c>true</c>, if skill lv was checked, <c>false</c> otherwise.</returns>
    public bool checkSkillLv() 
    {
        // Returns true when there are no skill widgets; otherwise it stops at the first widget
        // whose check fails.
        foreach( var i in m_skillUIList.Values ) 
        {
            if ( i.checkLv() == false ) 
            {
                return false;
            }
        }
        return true;
    }

    public void set( ItemFormulaData fd ) 
    {
        m_formulaData = fd;
        uiTextName.text = fd.name;
        m_makeTime = fd.makeTime;
        m_skillUIList.Clear();

        foreach ( var si in fd.skillInfoList ) 
        {
            var skillGo = Instantiate( objMakeSkillInfoUI ) as GameItemMakeSkillInfoUI;
            skillGo.set( si.skillName , si.skillLevel );
            // Dictionary.Add throws if the formula lists the same skill name twice.
            m_skillUIList.Add( si.skillName , skillGo );
            skillGo.transform.SetParent( uiSkillInfoGroup.transform , false );
        }
    }

    public void setSkillLv( Dictionary<string , int> skLvDict ) 
    {
        foreach( var i in skLvDict.Keys ) 
        {
            // Every key in skLvDict must be a skill of the current formula, or the indexer throws
            // KeyNotFoundException.
            m_skillUIList[ i ].setSkillLv( skLvDict[ i ] );
        }
    }

    public void setSelected( bool select ) 
    {
        uiImgFocus.enabled = select;
    }

}
