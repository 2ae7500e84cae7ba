/*
 * Clones the obj template into the store grid on click or on request, keeps this button after the
 * new item, and lets subscribers configure each clone through onCreateEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CreateButton : MonoBehaviour
{
    public GridLayoutGroup store;
    public GameObject obj;

    public delegate void onCreate(GameObject go);
    public event onCreate onCreateEvent;

    // Use this for initialization
    void Start()
    {

    }

    public void OnClicked()
    {
        create();
    }

    public GameObject create()
    {
        GameObject temp = GameObject.Instantiate(obj) as GameObject;

        temp.transform.SetParent(store.transform, false);

        // Moving the button to the end keeps it after the newly added item in the grid.
        transform.SetAsLastSibling();

        // The event runs before create returns, so subscribers configure the clone before the
        // caller receives it.
        if (onCreateEvent != null)
        {
            onCreateEvent(temp); 
        }

        return temp;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
