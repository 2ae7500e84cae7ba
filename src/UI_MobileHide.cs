using UnityEngine;

public class UI_MobileHide : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
		// Deactivates the object on load, so it stays hidden until something activates it.
		gameObject.SetActive (false);
	}
}
