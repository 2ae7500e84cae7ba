/*
 * Switches a community screen between five UI frames so that one is visible at a time, and each
 * public Open method shows its frame through OpenFrame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommunityMainManager : MonoBehaviour
{
    public GameObject uiDefaultFrame;
    public GameObject uiRegisterFrame0;
    public GameObject uiRegisterFrame1;
    public GameObject uiRegisterFrame2;
    public GameObject uiMainCommunityFrame;

    List<GameObject> AllFrameList = null;

    void Awake()
    {
        AllFrameList = new List<GameObject>
        {
            uiDefaultFrame,uiRegisterFrame0,uiRegisterFrame1,uiRegisterFrame2,uiMainCommunityFrame
        };
    }

    public void OpenuiDefaultFrame()
    {
        OpenFrame(uiDefaultFrame);
    }
    public void OpenRegisterFrame0()
    {
        OpenFrame(uiRegisterFrame0);
    }
    public void OpenRegisterFrame1()
    {
        OpenFrame(uiRegisterFrame1);
    }
    public void OpenRegisterFrame2()
    {
        OpenFrame(uiRegisterFrame2);
    }
    public void OpenMainCommunityFrame()
    {
        OpenFrame(uiMainCommunityFrame);
    }

    void OpenFrame(GameObject Go)
    {
        // Every frame is hidden before the target is shown, so the list built in Awake must hold
        // all five and none may be null.
        foreach (GameObject go in AllFrameList)
        {
            go.SetActive(false);
        }
        Go.SetActive(true);
    }
}
