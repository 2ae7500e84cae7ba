using UnityEngine;

/// <summary>
/// Holds the node button it sits under and the method it stands for, and carries no behaviour of
/// its own.
/// </summary>
public class UI_FuncButton : MonoBehaviour {
    public UI_NodeButton parent;
    public GameLogic.MethodInfo funcData;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
