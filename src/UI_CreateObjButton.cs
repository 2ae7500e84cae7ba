/*
 * On click, instantiates createObj and, when parent is set, places the copy under it with its
 * local layout kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CreateObjButton : MonoBehaviour
{
	public GameObject createObj;
	public GameObject parent;

	public UI_CreateObjButton ()
	{

	}
	
	public void onClicked()
	{
		GameObject u = GameObject.Instantiate (createObj);

		if (parent != null)
		{
			u.transform.SetParent(parent.transform, false);
		}
	}
}
