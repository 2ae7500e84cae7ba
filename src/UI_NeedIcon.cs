using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_NeedIcon : MonoBehaviour {

	public Image img;
	
	[SerializeField]
	public List<Color> colorList;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI () {
	}

	public void onValueUpdate (float val) {
		img.fillAmount = val;

		// Fill is floored at 0.005, so the icon never fully empties.
		if (img.fillAmount < 0.005f) {
			img.fillAmount = 0.005f;
		}
	}

	public void onGradeUpdate (int grade) {
		// grade is 1-based: grade 1 uses colorList[0].
		img.color = colorList[grade - 1];
	}
}
