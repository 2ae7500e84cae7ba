using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Item entry with name and icon. uiOr marks an alternative to the previous entry.
/// </summary>
public class GameItemFormulaViewItemBtnUI : MonoBehaviour
{
    /// <summary>
    /// The or.
    /// </summary>
    public Text uiOr;

    /// <summary>
    /// The name.
    /// </summary>
    public Text uiName;

    /// <summary>
    /// The icon.
    /// </summary>
    public Image uiIcon;

    // Use this for initialization
    void Start () 
	{
	}

    // Update is called once per frame
    void Update ()
    {
    }

    /// <summary>
    /// Set the specified name, icon and isOr.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="icon">Icon.</param>
    /// <param name="isOr">If set to <c>true</c> is or.</param>
    public void set( string name , Sprite icon , bool isOr ) 
    {
        uiOr.enabled = isOr;
        uiName.text = name;
        uiIcon.sprite = icon;
    }
}
