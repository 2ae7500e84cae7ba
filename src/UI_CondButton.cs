using UnityEngine;
using GameLogic;

/// <summary>
/// Links a condition's method data to its owning node button.
/// </summary>
public class UI_CondButton : MonoBehaviour
{
    public UI_NodeButton parent;
    public MethodInfo condData;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
