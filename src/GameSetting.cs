/*
 * Settings panel that copies its sliders and toggle into the world's system config and stores them
 * in config.ini in the save folder. init caches the zoom sliders' ranges and pushes the current
 * control values through the change handlers. It then loads the file or applies defaults, and
 * closes, which also writes the file. open pauses world time and resets the time rate to 1, and
 * close hides the panel, unpauses and saves again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class GameSetting : MonoBehaviour
{
	public Text uiTextVersion;
	public Text uiTextBgm;
	public Text uiTextSoundEffect;
	public Text uiTextUIZoom;
	public Text uiTextHorizonZoom;
	public Slider uiSliderBgm;
	public Slider uiSliderSoundEffect;
	public Slider uiSliderUIZoom;
	public Slider uiSliderHorizonZoom;
	public Toggle uiToggleGameGuide;

	private float m_uiZoomMinRate;
	private float m_uiZoomMaxRate;
	private float m_horizonZoomMinRate;
	private float m_horizonZoomMaxRate;

	private CanvasScaler m_canvasScaler;
	private bool m_opened;
	private bool m_reviewGameGuideFlag;
	private GameWorldManager m_world;

	// Life time
	void Awake ()
	{
		// Awake reads the world and MainGame singletons, so both must exist before this object
		// wakes.
		m_world = GameWorldManager.instance;
		uiTextVersion.text = MainGame.instance.versionText;
		m_canvasScaler = GetComponent<CanvasScaler>();
		m_canvasScaler.referenceResolution = new Vector2(1920, 1080) / 1;
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	// Property
	public bool opened
	{
		get { return m_opened;  }
	}

	// Function
	public void init()
	{
		// The ranges are cached first because set and load clamp zoom values against them, and
		// before init they are still zero.
		m_uiZoomMinRate = uiSliderUIZoom.minValue;
		m_uiZoomMaxRate = uiSliderUIZoom.maxValue;
		m_horizonZoomMinRate = uiSliderHorizonZoom.minValue;
		m_horizonZoomMaxRate = uiSliderHorizonZoom.maxValue;

		onSpeedChanged();
		onBgmChanged();
		onSoundEffectChanged();
		onUIZoomChanged();
		onHorizonZoomChanged();
		onSpeedUpBottomChanged();
		onGameGuideChanged();

		// With no config file, the defaults go through set, which clamps them into the cached
		// slider ranges.
		if (!load(DataPathManager.saveData + "config.ini"))
		{
			set(1f, 0.8f, true, true);
		}
		
		// close saves straight away, so config.ini exists after the first init.
		close();
	}

	public void reset()
	{
		onSpeedChanged();
		onBgmChanged();
		onSoundEffectChanged();
		onUIZoomChanged();
		onHorizonZoomChanged();
		onSpeedUpBottomChanged();
		onGameGuideChanged();
	}

	public void set(float uiZoom, float horizonZoom, bool speedUpBottom, bool gameGuide)
	{
		uiSliderUIZoom.value = Func.getValueInRange(uiZoom, m_uiZoomMinRate, m_uiZoomMaxRate);
		uiSliderHorizonZoom.value = Func.getValueInRange(horizonZoom, m_horizonZoomMinRate, m_horizonZoomMaxRate);
		uiToggleGameGuide.isOn = gameGuide;

		onUIZoomChanged();
		onHorizonZoomChanged();
		onSpeedUpBottomChanged();
		onGameGuideChanged();
	}

	public void open()
	{
		m_reviewGameGuideFlag = false;
		m_opened = true;
		// Time is paused and its rate reset to 1 while the panel is open, and close lifts only the
		// pause.
		m_world.system.pause = true;
		m_world.system.rate_gameTime = 1;
		gameObject.SetActive(true);
	}

	public void close()
	{
		gameObject.SetActive(false);
		m_world.system.pause = false;
		m_opened = false;
		save(DataPathManager.saveData + "config.ini");
	}

	public void onSpeedChanged()
	{
	}

	public void onBgmChanged()
	{
		// _reviseSlider snaps the slider to a whole step, and the volume is that step in tenths: a
		// slider at 6.6 becomes 7 and sets 0.7.
		int volume = (int)_reviseSlider(uiSliderBgm);
		m_world.system.audio_BgmVolume = (float)volume / 10;
		uiTextBgm.text = volume.ToString();
	}

	public void onSoundEffectChanged()
	{
		int volume = (int)_reviseSlider(uiSliderSoundEffect);
		m_world.system.audio_SoundEffectVolume = (float)volume / 10;
		uiTextSoundEffect.text = volume.ToString();
	}

	public void onUIZoomChanged()
	{
		m_world.system.ui_zoomRate = uiSliderUIZoom.value = 1;
		uiTextUIZoom.text = System.Math.Round(m_world.system.ui_zoomRate, 1).ToString();
	}

	public void onHorizonZoomChanged()
	{
		m_world.system.horizon_zoomRate = uiSliderHorizonZoom.value;
		uiTextHorizonZoom.text = System.Math.Round(m_world.system.horizon_zoomRate, 1).ToString();
		MainGame.instance.setMainCameraScale(m_world.system.horizon_zoomRate);
	}

	public void onSpeedUpBottomChanged()
	{
	}

	public void onGameGuideChanged()
	{
		m_world.system.ui_newGameGuide = uiToggleGameGuide.isOn;
	}

	public void onReviewGameGuide()
	{
		// This guard stops a second click from spawning another guide prefab until the first guide
		// reports its end.
		if (m_reviewGameGuideFlag)
		{
			return;
		}
		m_reviewGameGuideFlag = true;
		GameGuideUI ui = PrefabFactory.instance.create<GameGuideUI>(DataPathManager.resPrefabLoadPath + "UI/GameGuide");
		ui.onEndedEvent += _onReviewGameGuideEnded;
		ui.play();

	}

	private void _onReviewGameGuideEnded()
	{
		m_reviewGameGuideFlag = false;
		// The guide unpaused the game, but time stays held while this panel is still open.
		m_world.system.pause = m_opened;
	}

	// Message
	public void onBackButtonClicked()
	{
		close();
	}

	public void onExitButtonClicked()
	{
		// The config and game data are saved and the logs sent before Application.Quit, and
		// quitGame is raised before those saves run.
		save(DataPathManager.saveData + "config.ini");
		MainGame game = MainGame.instance;
		game.quitGame = true;
		game.xml_saveGameData();
		game.sendGameLogData();
		Application.Quit();
	}

	public void onLobbyButtonClicked()
	{
		// close saves the config and unpauses before MainGame.exit runs.
		close();
		MainGame.instance.exit();
	}

	private float _reviseSlider(Slider sl)
	{
		// Halves round up, so 3.5 gives 4 and 3.49 gives 3, and the rounded value is written back
		// into the slider as well as returned.
		int intValue = (int)sl.value;
		sl.value = (sl.value - intValue >= 0.5f) ? intValue + 1 : intValue;
		return sl.value;
	}

	public void save(string filename)
	{
		FileInfo fileInfo = new FileInfo(filename);
		// FileMode.Create truncates an existing file, so each save rewrites the whole file.
		FileStream sw = fileInfo.Open(FileMode.Create);
		sw.SetLength(0);

		StreamWriter sr = new StreamWriter(sw);

		// Values are written as key = value lines under a single [System] header, which is the
		// layout load parses.
		sr.WriteLine("[System]");
		sr.WriteLine("bgm = " + uiSliderBgm.value);
		sr.WriteLine("soundEffect = " + uiSliderSoundEffect.value);
		sr.WriteLine("uiZoom = " + uiSliderUIZoom.value);
		sr.WriteLine("horizonZoom = " + uiSliderHorizonZoom.value);
		sr.WriteLine("speedUpBottom = " + (m_world.system.ui_speedUpBottom ? 1 : 0));
		sr.WriteLine("gameGuide = " + (m_world.system.ui_newGameGuide ? 1 : 0));

		sr.Close();
		sr.Dispose();
		sw.Close();
		sw.Dispose();
	}

	public bool load(string filename)
	{
		if (!File.Exists(filename))
		{
			return false;
		}

		FileStream sw = File.OpenRead(filename);
		StreamReader sr = new StreamReader(sw);
		
		do
		{
			string lineStr = sr.ReadLine();
			if (lineStr == "[System]")
			{
				do
				{
					lineStr = sr.ReadLine();
						
					if (lineStr.Contains("bgm") && lineStr.Contains("="))
					{
						// Splitting on '=' and spaces with empty entries removed turns "bgm = 7"
						// into ["bgm", "7"], so data[1] is the value, and a non-integer there
						// makes Convert.ToInt32 throw.
						string[] data = lineStr.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
						if (data.Length >= 2)
						{
							int value = System.Convert.ToInt32(data[1]);
							// The volume is clamped to 0..10, the same whole steps onBgmChanged
							// divides into tenths.
							uiSliderBgm.value = Func.getValueInRange(value, 0, 10);
						}
					}
					else if (lineStr.Contains("soundEffect") && lineStr.Contains("="))
					{
						string[] data = lineStr.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
						if (data.Length >= 2)
						{
							int value = System.Convert.ToInt32(data[1]);
							uiSliderSoundEffect.value = Func.getValueInRange(value, 0, 10);
						}
					}
					else if (lineStr.Contains("uiZoom") && lineStr.Contains("="))
					{
						uiSliderUIZoom.value = 1;
					}
					else if (lineStr.Contains("horizonZoom") && lineStr.Contains("="))
					{
						string[] data = lineStr.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
						if (data.Length >= 2)
						{
							float value = System.Convert.ToSingle(data[1]);
							uiSliderHorizonZoom.value = Func.getValueInRange(value, m_horizonZoomMinRate, m_horizonZoomMaxRate);
						}
					}
					else if(lineStr.Contains("gameGuide") && lineStr.Contains("="))
					{
						string[] data = lineStr.Split(new char[] { '=', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
						if (data.Length >= 2)
						{
							// Any non-zero integer turns the guide on.
							bool value = (System.Convert.ToInt32(data[1]) == 0) ? false : true;
							uiToggleGameGuide.isOn = value;
						}
					}
				} while (!sr.EndOfStream && (!lineStr.Contains("[") && !lineStr.Contains("]")));
			}
		} while (!sr.EndOfStream);
		
		sr.Close();
		sr.Dispose();
		sw.Close();
		sw.Dispose();

		return true;
	}
}
