/*
 * Removes the object that this button sits inside, notifying subscribers with that object just
 * before it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

public class UI_DestroyButton : MonoBehaviour
{
    public delegate void onDestroy(GameObject go);
    public event onDestroy onDestroyEvent;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Nothing happens when the button has no parent.
    /// </summary>
    public void onClicked()
    {
        Transform parentObj = transform.parent;

        if (parentObj != null)
        {
            if (onDestroyEvent != null)
            {
                onDestroyEvent(parentObj.gameObject);
            }

            GameObject.Destroy(parentObj.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
