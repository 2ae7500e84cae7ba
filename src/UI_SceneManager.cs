/*
 * Keeps two grids of scene options: other holds candidates and current holds the chosen scenes. An
 * option moves between them by reparenting, and its remove button is shown only while it is in
 * current. Awake fills other from LogicManager's scene dictionary. getValue reads the ids left in
 * current, and clear and setValue move options back and forth without creating new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameLogic;

public class UI_SceneManager : MonoBehaviour
{
    public GridLayoutGroup current;
    public GridLayoutGroup other;
    public UI_SceneOption objSceneObt;

    // Use this for initialization
    void Awake()
    {
        //填充other
        Dictionary<string, EditableDataDictItem> sceneDict = LogicManager.instance.sceneQueryDict;

        foreach (EditableDataDictItem sceneItem in sceneDict.Values)
        {
            // The scene with id "1" is never offered.
            if (sceneItem.id == "1")//不允许设置万里无云
            {
                continue;
            }

            UI_SceneOption sc = Instantiate(objSceneObt);
            // The id is parsed as an integer, so a non-numeric id throws here.
            sc.sceneId = int.Parse(sceneItem.id);
            sc.sceneName.text = sceneItem.name;
            sc.name = sceneItem.name;

            // Clicking an option adds it to current; its remove button sends it back to other.
            sc.GetComponent<Button>().onClick.AddListener(() => { onOtherSceneListBtnClicked(sc); });
            sc.removeBtn.onClick.AddListener(() => { onCurrentSceneListBtnClicked(sc); });
            sc.transform.SetParent(other.transform, false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void clear()
    {
        UI_SceneOption[] opts = current.GetComponentsInChildren<UI_SceneOption>(true);
        foreach (UI_SceneOption opt in opts)
        {
            // Moving every chosen option back is how the selection is emptied.
            onCurrentSceneListBtnClicked(opt);
        }
        if (other.isActiveAndEnabled)
        {
            other.gameObject.SetActive(false);
        }
    }

    public void getValue(ref List<int> resultSceneList)
    {
        resultSceneList = new List<int>();

        UI_SceneOption[] opts = current.GetComponentsInChildren<UI_SceneOption>(true);
        foreach (UI_SceneOption opt in opts)
        {
            resultSceneList.Add(opt.value);
        }
    }

    public void setValue(List<int> list)
    {
        clear();

        foreach (int scId in list)
        {
            // Each id is looked up among the candidates. Ids not found are ignored, and a repeated
            // id finds nothing because its option already moved. No sort happens here, so current
            // follows the list's order.
            UI_SceneOption[] scList = other.GetComponentsInChildren<UI_SceneOption>(true);
            foreach (UI_SceneOption sc in scList)
            {
                if (scId == sc.value)
                {
                    sc.setDestroyBtnActive(true);
                    sc.transform.SetParent(current.transform, false);
                }
            }
        }

        if (other.isActiveAndEnabled)
        {
            other.gameObject.SetActive(false);
        }
    }

    //添加场景按钮被点击
    public void onAddSceneBtnClicked()
    {
        if (other.isActiveAndEnabled)
        {
            other.gameObject.SetActive(false);
        }
        else
        {
            other.gameObject.SetActive(true);
        }
    }

    //候选列表选中项被点击
    public void onOtherSceneListBtnClicked(UI_SceneOption so)
    {
        so.setDestroyBtnActive(true);
        so.transform.SetParent(current.transform, false);
        other.gameObject.SetActive(false);

        _sort(current);
    }

    //已选列表选中项被点击
    public void onCurrentSceneListBtnClicked(UI_SceneOption so)
    {
        so.setDestroyBtnActive(false);
        so.transform.SetParent(other.transform, false);

        _sort(other);
    }

    private void _sort(GridLayoutGroup grid)
    {
        // Without the true argument, only active options are collected and reordered.
        List<UI_SceneOption> opts = new List<UI_SceneOption>(grid.GetComponentsInChildren<UI_SceneOption>());
        if (opts.Count <= 1)
        {
            return;
        }
        // Sort uses CompareTo, so the sibling indices set below arrange options by ascending
        // sceneId.
        opts.Sort();

        int siblingId = 0;
        foreach (UI_SceneOption opt in opts)
        {
            opt.transform.SetSiblingIndex(siblingId++);
        }
    }
}
