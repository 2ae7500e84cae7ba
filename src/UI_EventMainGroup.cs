using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only references to the name and story text fields.
/// </summary>
public class UI_EventMainGroup : MonoBehaviour
{
    // Use this for initialization
    public Text uiTextName;
    public Text uiTextStory;
	void Start ()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
