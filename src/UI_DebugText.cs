using UnityEngine;
using UnityEngine.UI;

public class UI_DebugText : MonoBehaviour {

	// Use this for initialization
	void Start () {

		string addStr = string.Empty;
		// The prefix is always Android_, whatever platform actually runs.
		addStr += "Android_";
		
		GetComponent<Text>().text = addStr + MainGame.instance.versionText;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
