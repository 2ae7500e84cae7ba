/*
 * Shows a text label whose image is tinted negativeColor when flagged negative, otherwise
 * normalColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_FeatureLabel : MonoBehaviour
{
	public Color normalColor;
	public Color negativeColor;
	public Text uiText;
	public Image uiImg;

	public void set(string text, bool negative) {
		uiText.text = text;
		uiImg.color = negative ? negativeColor : normalColor;
	}
}
