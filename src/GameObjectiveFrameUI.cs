/*
 * Objective list panel: OpenUI shows the frame and rebuilds one option button per objective in the
 * player's objective dictionary, and CloseUI only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameObjectiveFrameUI : MonoBehaviour
{
    public GameObject UiMainFrame;
    public Transform ObjectOptionArea;
    public GameObject ObjectButton;
    
    void Start()
    {
        
    }
    
    void Update()
    {
        
    }
    
    public void RefreshUI()
    {
        Player _own = GameWorld.Player;

        // Destroy takes effect at the end of the frame, so the old buttons stay until then and the
        // new ones are added after them.
        foreach (Transform child in ObjectOptionArea)
        {
            GameObject.Destroy(child.gameObject);
        }

		foreach (CharacterObjective data in _own.objectiveController.objectiveDict.Values)
        {
            GameObject go = GameObject.Instantiate(ObjectButton);
            go.GetComponent<GameObjectiveOptionUI>().set(data);
            go.transform.SetParent(ObjectOptionArea, false);
        }
    }
    
    public void OpenUI()
    {
        UiMainFrame.SetActive(true);
        RefreshUI();
    }

    public void CloseUI()
    {
        UiMainFrame.SetActive(false);
    }
}
