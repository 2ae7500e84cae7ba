using UnityEngine;
using UnityEngine.UI;

/**
 @class GameSceneUI
 @brief 场景UI类
*/
public class GameSceneUI : MonoBehaviour
{
	/// <summary>
	/// Console input field; its handling lives outside this class.
	/// </summary>
	public InputField uiCommand;
	/** 场景幕布 */
	public Image uiSceneCurtain;
	/** 游戏设置按钮 */
	public Button uiGameSettingBtn;
	/** 物品按钮 */
	public Button uiGoodsPackBtn;
	/** 加速按钮 */
	public Button uiSpeedUpHourBtn;
	/** 加速按钮 */
	public Button uiSpeedUpMinuteBtn;
	/** UI移动器 */
	public UI_Mover uiSpeedUpMoverTop;
	/** UI移动器 */
	public UI_Mover uiSpeedUpMoverBottom;
	/** Buff提示 */
	public RectTransform uiTips;
	/** Buff按钮集组 */
	public RectTransform uiBuffBtnGroup;
	/** 任务buff按钮集组*/
	public RectTransform uiTaskBuffBtnGroup;
	/** Buff网格布局组 */
	public GridLayoutGroup uiBuffBtnGrid;
	/** 任务Buff网格布局组 */
	public GridLayoutGroup uiTaskBuffBtnGrid;
	/// <summary>
	/// Target rect for the task buff group; paired with the unfold text below, which shows its
	/// folded or unfolded state.
	/// </summary>
	public RectTransform uiTaskBuffTarget;
	public Text uiTaskBuffUnfoldText;
	/** 年龄文本 */
	public Text uiAge;
	/** 季节文本 */
	public Text uiSeason;
	/** 时间文本 */
	public Text uiTime;
	/** 家庭拥有的金钱文本 */
	public Text uiMoney;
	/** 家庭薪资文本 */
	public Text uiHomeSalary;
	/** 体力滑动条 */
	public Slider uiSurvival;
	/** 快乐滑动条 */
	public Slider uiHappiness;
	/** 智力滑动条 */
	public Slider uiConstitution;
	/** 智慧滑动条 */
	public Slider uiWisdom;
	/** 魅力滑动条 */
	public Slider uiCharisma;
	/** 智力星级 */
	public GridLayoutGroup uiConstitutionStar;
	/** 智慧星级 */
	public GridLayoutGroup uiWisdomStar;
	/** 魅力星级 */
	public GridLayoutGroup uiCharismaStar;
	/** 体力滑动条填充条 */
	public Image uiSurvivalFillBar;
	/** 快乐滑动条填充条 */
	public Image uiHappinessFillBar;
	/** 智力滑动条填充条 */
	public Image uiConstitutionFillBar;
	/** 智慧滑动条填充条 */
	public Image uiWisdomFillBar;
	/** 魅力滑动条填充条 */
	public Image uiCharismaFillBar;
	/** 音乐播放器 */
	public AudioPlayer audioPlayer;
	/** 自动文本滚动器 */
	public UI_AutoTextRoller uiTextRoller;

	/// Function

	/// @property size
	///		UI大小
	public Vector2 size
	{
		// Reads the RectTransform on every access, so the value follows layout changes; sizeDelta
		// equals the on-screen size only when the anchors are not stretched.
		get { return GetComponent<RectTransform>().sizeDelta; }
	}
}
