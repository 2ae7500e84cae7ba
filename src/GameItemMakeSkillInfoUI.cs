/*
 * Shows one skill requirement: set binds a player skill and a required level and loads its icon.
 * OnGUI writes the level text and colors it red when the player's skill is below it, and checkLv
 * makes the same comparison.
 */
using GameLogic;
using UnityEngine;
using UnityEngine.UI;

public class GameItemMakeSkillInfoUI : MonoBehaviour
{
	public Text uiTextLv;

	public Image uiImageIcon;

	private int m_skillLv;

	private Skill m_skill;

	public string skillName
	{
		get
		{
			return (m_skill != null) ? m_skill.skillName : string.Empty;
		}
	}

	public bool checkLv()
	{
		return m_skill.level >= m_skillLv;
	}

	public int skillLevel
	{
		get
		{
			return this.m_skillLv;
		}
	}

	public void setSkillLv(int level)
	{
		this.m_skillLv = level;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		// The text is reassigned only when its value has changed.
		if (this.uiTextLv.text != this.m_skillLv.ToString())
		{
			this.uiTextLv.text = this.m_skillLv.ToString();
		}
		if (m_skill.level < m_skillLv)
		{
			uiTextLv.color = Color.red;
		}
		else
		{
			uiTextLv.color = Color.black;
		}
	}

	/// <summary>
	/// When the skill isn't found, a warning is logged and the previous skill, level and icon stay.
	/// </summary>
	public void set(string skillName, int skillLv)
	{
		Skill skill = GameWorld.Player.skillManager.getSkill(skillName);
		if (skill == null)
		{
			Debug.LogWarning("Not found Skill! Name:" + skillName);
			return;
		}
		m_skill = skill;
		this.m_skillLv = skillLv;
		this.uiImageIcon.sprite = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "SkillIcon/" + skill.subData.icon);
	}

	public void clear()
	{
		this.uiImageIcon.sprite = null;
		this.m_skill = null;
		this.m_skillLv = 0;
	}
}
