using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 方法块存储容器。
/// 因为方法块的挂载只能限制在
/// 场景面板中，设计了这么一个容器。
/// 用于一性挂载方法块。
/// </summary>
public class UI_MethodBtnPanel : MonoBehaviour {
    /// <summary>
    /// 关闭按钮。
    /// </summary>
    public Button uiCloseBtn;
    /// <summary>
    /// 方法块容器。
    /// </summary>
    public GridLayoutGroup uiGrid;
    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
	
	}
}
