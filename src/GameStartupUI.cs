using UnityEngine;
using UnityEngine.UI;
using GameLogic;

/**
 @class GameStartupUI
 @brief 游戏开机UI组件类
*/
public class GameStartupUI : MonoBehaviour
{
	/** 新游戏按钮 */
	public Button uiNewGameBtn;
	/** 旧游戏按钮 */
	public Button uiOldGameBtn;
	/** 新游戏确认按钮 */
	public Button uiNewGameYesBtn;
	/** 新游戏取消按钮 */
	public Button uiNewGameNoBtn;
	/** 新游戏确认 */
	public RectTransform uiNewGameConfirm;
	/** 社区按钮 */
	public Button uiCommunityBtn;
	/** 游戏开机展示 */
	public GameStartupShow startupShow;

}
