using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Formula list button that carries its formula for the viewer's click handler.
/// </summary>
public class GameItemFormulaViewFormulaBtn : MonoBehaviour
{
    /// <summary>
    /// The name.
    /// </summary>
    public Text uiName;

    /// <summary>
    /// The formula data.
    /// </summary>
    private ItemFormulaData m_formulaData;

    // Use this for initialization
    void Start () 
	{
	}

    // Update is called once per frame
    void Update ()
    {
    }

    /// <summary>
    /// setting the specified data.
    /// </summary>
    /// <param name="data">Data.</param>
    public void set( ItemFormulaData data ) 
    {
        m_formulaData = data;
        uiName.text = data.name;
    }

    /// <summary>
    /// Gets the formula data.
    /// </summary>
    /// <value>The formula data.</value>
    public ItemFormulaData formulaData 
    {
        get { return m_formulaData; }
    }

}
