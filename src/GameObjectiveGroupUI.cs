/*
 * Shows one title-and-description item for each objective in every class of the player's objective
 * controller. reset rebuilds the items from scratch, and update, which the caller must invoke,
 * keeps each item's visibility and text in step with its objective and shows frameBtn only while
 * at least one item exists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameObjectiveGroupUI : MonoBehaviour
{
	public RectTransform objDescItem;
	public GameObjectiveFrameUI uiFrame;
	public Button frameBtn;

	private Dictionary<CharacterObjective, RectTransform> m_objDict = new Dictionary<CharacterObjective, RectTransform>();

	public GameObjectiveGroupUI()
	{
	}

    public void reset()
    {
		// Removes the old items before building new ones, so repeated resets do not pile up.
		Func.clearChildren(base.gameObject);
		this.m_objDict.Clear();
		Dictionary<string, List<CharacterObjective>> oDict = GameWorld.Player.objectiveController.objectiveClassDict;
		foreach (List<CharacterObjective> cls in oDict.Values)
		{
			foreach (CharacterObjective co in cls)
			{
				RectTransform rt = UnityEngine.Object.Instantiate<RectTransform>(this.objDescItem);
				this._setObjUIText(rt,co);
				rt.transform.SetParent(base.transform, false);
				// Dictionary.Add throws ArgumentException if the same objective appears in two
				// class lists.
				this.m_objDict.Add(co, rt);
			}
		}
    }

	public void update()
	{
		if (this.m_objDict.Count > 0)
		{
			if (!this.frameBtn.isActiveAndEnabled)
			{
				this.frameBtn.gameObject.SetActive(true);
			}
		}
		else if (this.frameBtn.isActiveAndEnabled)
		{
			this.frameBtn.gameObject.SetActive(false);
		}
		foreach (KeyValuePair<CharacterObjective, RectTransform> kvp in this.m_objDict)
		{
			CharacterObjective co = kvp.Key;
			RectTransform rt = kvp.Value;
			// SetActive is called only when the state differs, and text is refreshed only for
			// visible objectives.
			if (co.visible != rt.gameObject.activeSelf)
			{
				rt.gameObject.SetActive(co.visible);
			}
			if (co.visible)
			{
				this._setObjUIText(rt, co);
			}
		}
	}

	private void _setObjUIText(RectTransform rt, CharacterObjective co)
	{
		// The item prefab must have children named Title and Desc that carry Text components.
		rt.FindChild("Title").GetComponent<Text>().text = co.objectiveName;
		Text text = rt.FindChild("Desc").GetComponent<Text>();
		text.text = co.desc;
	}
}
