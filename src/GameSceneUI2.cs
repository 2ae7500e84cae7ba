/*
 * Holds the scene references for the in-game HUD, assigned in the Inspector. These cover the time
 * and age texts, the day-night dial, three attribute sliders with star grids, six need icons, and
 * the buff and tip panels. It also holds buttons for settings, goods, map, skill, make and time
 * speed-up, and the skill, map, event and objective panels. Apart from the size property it has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 @class GameSceneUI2
 @brief 场景UI2类
*/
public class GameSceneUI2 : MonoBehaviour
{
	public InputField uiCommand;
	/** 场景幕布 */
	public Image uiSceneCurtain;
	public SkillUI uiSkill;
	public GameMap uiMap;
	public GameEventUI_Frame uiEvent;
	public GameObjectiveGroupUI uiObjectives;
	/** 游戏设置按钮 */
	public Button uiGameSettingBtn;
	/** 物品按钮 */
	public Button uiGoodsPackBtn;
	public Button uiMapBtn;
	public Button uiSkillBtn;
	public Button uiMakeBtn;
	/** 加速按钮 */
	public Button uiSpeedUpHourBtn;
	/** 加速按钮 */
	public Button uiSpeedUpMinuteBtn;
	/** Buff提示 */
	public RectTransform uiTips;
	/** 状态提示 */
	public RectTransform StatTips;
	/** Buff按钮集组 */
	public RectTransform uiBuffBtnGroup;
	/** Buff网格布局组 */
	public GridLayoutGroup uiBuffBtnGrid;
	/** 年龄文本 */
	public Text uiAge;
	/** 季节文本 */
	public Text uiSeason;
	/** 时间文本 */
	public Text uiTime;
	/** 日夜表盘 */
	public UI_DialPlate uiDayNight;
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
	public UI_NeedIcon uiNeedHunger;
	public UI_NeedIcon uiNeedSleep;
	public UI_NeedIcon uiNeedClean;
	public UI_NeedIcon uiNeedAmusement;
	public UI_NeedIcon uiNeedFeeling;
	public UI_NeedIcon uiNeedSex;
	/** 音乐播放器 */
	public AudioPlayer audioPlayer;
	/** 自动文本滚动器 */
	public UI_AutoTextRoller uiTextRoller;

	/// Function

	/// @property size
	///		UI大小
	public Vector2 size
	{
		// sizeDelta matches the rect's real size only when its anchors meet at one point, and the
		// RectTransform is looked up again on every read.
		get { return GetComponent<RectTransform>().sizeDelta; }
	}
}
