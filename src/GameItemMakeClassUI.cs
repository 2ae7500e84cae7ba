/*
 * Unity UI entry for one item make class: set stores the class name and loads that class's icon
 * sprite from the skill icon folder, and setSelect toggles the selection background.
 */
using System.Collections.Generic;
using GameLogic;
using UnityEngine;
using UnityEngine.UI;

public class GameItemMakeClassUI : MonoBehaviour
{
	public Image uiImage;

	public Button uiBtn;

	public Image uiSelectBkg;

	private string m_makeClassName;

	private List<string> m_itemFormulaMaskList = new List<string>();

	private string m_makeClassIconResPath = DataPathManager.resPrefabLoadPath + "SkillIcon/";

	public List<string> itemFormulaMaskList
	{
		get
		{
			return this.m_itemFormulaMaskList;
		}
		// Assigning null empties the current list instead of storing null; any other list is kept
		// as the same reference.
		set
		{
			if (value == null)
			{
				this.m_itemFormulaMaskList.Clear();
			}
			else
			{
				this.m_itemFormulaMaskList = value;
			}
		}
	}

	public string makeClass
	{
		get
		{
			return this.m_makeClassName;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void set(string makeClassName)
	{
		this.m_makeClassName = makeClassName;
		string icon = ItemMakeClassManager.instance.itemMakeClassDict[this.m_makeClassName].Icon;
		this.uiImage.sprite = PrefabFactory.instance.getSprite(this.m_makeClassIconResPath + icon);
	}

	public void setSelect(bool isSelect)
	{
		this.uiSelectBkg.enabled = isSelect;
	}
}
