using UnityEngine;
using UnityEngine.UI;

public class UI_DialPlate : MonoBehaviour {

	public Image mainImg;
	public Sprite imgDay;
	public Sprite imgNight;
	public float hour;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI () {
		// Day covers hours 6 to 18 inclusive; any other value, including out-of-range hours, shows
		// night.
		if (hour >= 6f && hour <= 18f) {
			// OnGUI can run several times a frame, so the sprite is assigned only when it changes.
			if (mainImg.sprite != imgDay) {
				mainImg.sprite = imgDay;
			}
		}
		else{
			if (mainImg.sprite != imgNight) {
				mainImg.sprite = imgNight;
			}
		}
	}
}
