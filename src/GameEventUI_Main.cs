using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Main event panel with picture, title, author and story.
/// </summary>
public class GameEventUI_Main : MonoBehaviour
{

    /// <summary>
    /// The image.
    /// </summary>
    public Image uiImage;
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
    public Image uiNextText;


    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void set( Sprite pic , string name , string author , string story ) 
    {
        uiImage.sprite = pic;
        uiTextName.text = name;
        uiTextAuthor.text = author;
        uiTextStory.text = story;
    }

    /// <summary>
    /// Only the sprite is released, so the loaded texture can be unloaded. The texts keep their old
    /// values until the next set.
    /// </summary>
    public void clear() 
    {
        uiImage.sprite = null;
    }

}
