/*
 * Fills one event-option button with its number, name and condition text, and when the option is
 * disabled it makes the button non-interactive and fades its three texts.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameEventUI_Option : MonoBehaviour
{
    /// <summary>
    /// The name of the text.
    /// </summary>
    public Text uiTextName;
    public Text uiTextNumber;
    public Text uiTextCondition;
    public Button uiBtn;


    public void set( int idx , string name , string condition , bool enabled = true )
    {
        uiTextNumber.text = idx.ToString();
        uiTextName.text = name;
        uiTextCondition.text = condition;
        uiBtn.interactable = enabled;

        // Each text's alpha is multiplied by 0.7, so an opaque text with alpha 1 ends at 0.7, and
        // the colour channels stay the same.
        if (!enabled)
        {
            var c = uiTextName.color;
            c.a *= 0.7f;
            uiTextName.color = c;

            c = uiTextNumber.color;
            c.a *= 0.7f;
            uiTextNumber.color = c;

            c = uiTextCondition.color;
            c.a *= 0.7f;
            uiTextCondition.color = c;
        }
    }

}
