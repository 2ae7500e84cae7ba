/*
 * Shows either a text tip or a network tip by activating this object and the matching child.
 * IsTextTips records which kind was opened last, so closeTextTips does nothing after
 * openNetWorkTip, while closeNetWorkTip hides this object whichever tip is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Tips : MonoBehaviour {

    public GameObject uiTextTip;
    public Text uiText;
    public GameObject uiNetTips;
    bool IsTextTips=true;
 
    public void openTextTip(string text)
    {
        IsTextTips = true;
        uiText.text = text;
        gameObject.SetActive(true);
        uiTextTip.SetActive(true);
    }

    public void openNetWorkTip()
    { 
        IsTextTips = false;
        gameObject.SetActive(true);
        uiNetTips.SetActive(true);
    }
    public void closeNetWorkTip()
    {

        gameObject.SetActive(false);
        uiNetTips.SetActive(false);
            
    }
    public void closeTextTips()
    {
        if(IsTextTips)
        {
            gameObject.SetActive(false);
            uiTextTip.SetActive(false);
        }


    }
}
