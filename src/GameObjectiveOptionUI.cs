/*
 * Fills one row of the objective list: name, time, main description, a visibility toggle tied to
 * the objective's visible flag, and reward icons taken from the completion effects. Reward icons
 * are added only when the objective has exactly one completion option. set never clears
 * uiRewardArea, so calling it twice on the same row adds the icons again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLogic;

public class GameObjectiveOptionUI : MonoBehaviour
{
    public Text uiName;
    public Text uiTime;
    public Text uiDesc;
    public RectTransform uiRewardArea;
    public Toggle uiVisible;

	public GameObject RewardButton;

	public Sprite MoneyIcon;

    private bool m_isVisible;
	private CharacterObjective m_objtive;

	public bool isVisible
	{
		get
		{
			return this.m_isVisible;
		}
	}

	/// <summary>
	/// Copies the toggle into the field and, once set has run, onto the objective's visible flag.
	/// </summary>
	public void updateVisible()
	{
		this.m_isVisible = this.uiVisible.isOn;
		if (this.m_objtive != null)
		{
			this.m_objtive.visible = this.m_isVisible;
		}
	}

	public void set(CharacterObjective obj)
	{
		this.m_objtive = obj;
		this.uiName.text = obj.objectiveName;
		this.uiTime.text = obj.timeDesc;
		this.uiDesc.text = obj.mainDesc;

		// Sets the toggle and the field from the objective, so the row starts in step with the
		// objective.
		this.m_isVisible = (this.uiVisible.isOn = obj.visible);
		List<ObjectiveData.CompleteOption> CompleteOptionList = obj.currentObjective.comleteOptionList;
        if (CompleteOptionList.Count > 0)
        {
            // With zero or several completion options, no reward icons are shown.
            if (CompleteOptionList.Count == 1)
            {
                List<FunctionEntry> funlist = CompleteOptionList[0].completeEffects;
                int iCount2 = 0;
                foreach (FunctionEntry function in funlist)
                {
                    if (function.funcName == "添加道具" || function.funcName == "添加道具及属性")
                    {
                        ItemData itemdata;
                        // The item id is taken from args.str, and an id missing from ItemFactory
                        // adds no icon.
                        if (ItemFactory.instance.itemDict.TryGetValue(function.args.str, out itemdata))
                        {
                            // The cap of three counts only item icons; money and placeholder icons
                            // are added without limit.
                            if (iCount2 >= 3) break; //限制3个奖励图片
                            SetOption(PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + itemdata.id), itemdata.name);
                            iCount2++;
                        }
                    }
                    else if ( function.target !=null && function.target.name == "金钱" &&
                        function.funcName == "增加")
                    {
                        // Money shows its numeric amount, with the font 10 points larger.
                        SetOption(MoneyIcon, function.args.value.ToString(),10);
                    }
                    else if (function.funcName == "移除道具" || function.funcName == "移除道具(属性)")
                    {
                        //忽略
                    }
                    else
                    {
                        // Any other effect shows the mvp0 icon with "????".
                        SetOption(PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + "mvp0"), "????",10);
                    }
                }
            }
        }
    }

	/// <summary>
	/// The prefab must have Icon and Desc children. The font size is changed relative to the
	/// prefab's own size.
	/// </summary>
	private void SetOption(Sprite sp, string str, int ReviseFontsize=0)
	{
		GameObject RewardIcon = UnityEngine.Object.Instantiate<GameObject>(this.RewardButton);

		Image Icon = RewardIcon.transform.FindChild("Icon").GetComponent<Image>();
        Text Desc = RewardIcon.transform.FindChild("Desc").GetComponent<Text>();

		Icon.sprite = sp;
		Desc.text = str;
        Desc.fontSize += ReviseFontsize;
        RewardIcon.transform.SetParent(this.uiRewardArea, false);
    }
}
