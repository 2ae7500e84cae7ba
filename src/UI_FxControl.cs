/*
 * Lets callers destroy this component's GameObject through DestroySelf.
 */
using UnityEngine;

public class UI_FxControl : MonoBehaviour {
		
	public void DestroySelf () {
		GameObject.Destroy(transform.gameObject);
	}
}
