using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shows the chosen result. uiBtnClose is wired by GameEventUI_Frame to close the dialog.
/// </summary>
public class GameEventUI_Result : MonoBehaviour
{

    /// <summary>
    /// The name of the text.
    /// </summary>
    public Text uiTextName;

    /// <summary>
    /// The text author.
    /// </summary>
    public Text uiTextAuthor;

    /// <summary>
    /// The text story.
    /// </summary>
    public Text uiTextStory;

    public Button uiBtnClose;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }


    public void set( string name , string author , string story )
    {
        uiTextName.text = name;
        uiTextAuthor.text = author;
        uiTextStory.text = story;
    }

}
