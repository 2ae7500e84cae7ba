/*
 * Sets up a scene-editing session. Awake creates the world manager, player and paths viewer and
 * hooks the screen touch callbacks; Start loads and builds the scene on this object and makes it
 * current. Each frame the inspector flags player and showPaths choose between panning the camera
 * by drag and following the player. revisePosWithCamera keeps the camera inside the scene bounds,
 * while moveCamera and _updateCameraMovement glide it there over time.
 */
using UnityEngine;

public class GameSceneMaker : MonoBehaviour
{
	private bool m_visibleFlag = true;

	public bool player = false;
	public bool showPaths = false;

	private string gameWorldManagerPath = "Prefabs/Modules/GameWorldManager";
	private string playerPath = "Prefabs/Character/Player";
	private string pathsViewerPath = "Prefabs/Tools/PathsViewer";
	
	private Player m_player;
	private PathsViewer m_pathsViewer;
	
	private GameScene m_scene;
	private TouchEventManager m_touchEventManager;
	
	/// <summary>
	/// World point of the screen's top-right corner, taken once in Awake; revisePosWithCamera
	/// treats its x and y as the camera's half-width and half-height.
	/// </summary>
	private Vector2 m_camSize;
	
	private Vector3 m_screenTouchDownPos;
	/// <summary>
	/// A glide is in progress while m_camMoveTotalTime is above zero; it is set back to zero when
	/// the glide finishes.
	/// </summary>
	private float m_camMoveTimer;
	private float m_camMoveTotalTime;
	private Vector3 m_camMoveDest;
	private Vector3 m_camOldPos;
	
	private void Awake()
	{
		DataPathManager.init();
		PrefabFactory.instance.init();
		
		GameWorldManager gwm = Instantiate<GameWorldManager>(Resources.Load<GameWorldManager>(gameWorldManagerPath));
		
		m_player = Instantiate<Player>(Resources.Load<Player>(playerPath));
		m_player.name = "Player";
		m_player.transform.parent = gwm.transform;
		
		// Set before init is called so the flag is already in place while init runs.
		gwm.SceneMakerMode = true;
		gwm.init();
		
		m_pathsViewer = Instantiate(Resources.Load<GameObject>(pathsViewerPath)).GetComponent<PathsViewer>();
				
		m_scene = GetComponent<GameScene>();
		
		Vector2 pos = new Vector2();
		Camera cam = Camera.main;
		pos.x = Screen.width;
		pos.y = Screen.height;
		m_camSize = cam.ScreenToWorldPoint(pos);
		
		m_touchEventManager = GetComponent<TouchEventManager>();
		m_touchEventManager.registerScreenTouchEvent(_onScreenTouchDown, _onScreenTouchUp, _onScreenTouchDrag, _onScreenDoubleTouched);
	}
	
	private void Start()
	{
		// If local data fails to load, nothing is built and the scene never becomes current.
		if (!m_scene.loadLocalData())
		{
			return;
		}
		m_scene.buildScene(true);
		GameWorldManager.instance.sceneManager.changeScene(m_scene);
		
		// A scene with no parts is not saved.
		if (m_scene.parts.Count > 0)
		{
			m_scene.saveConfigData(DataPathManager.sceneData);
		}
		
		if (m_scene.gateway != null)
		{
			m_player.immediatelyMoveTo(m_scene);
		}
	}
	
	private void Update()
	{
		m_player.gameObject.SetActive(player);
		m_pathsViewer.visible = showPaths;

		_updateVisible();
		_updatePlayerMovement();
		
		// Runs after _updatePlayerMovement, so while a glide is active its position overrides the
		// follow position set there.
		if (m_camMoveTotalTime > 0)
		{
			_updateCameraMovement(Time.deltaTime);
		}
	}
	
	private void _updateVisible()
	{
		// Acts only when the player flag changes: turning it off halts the player, and turning it
		// on glides the camera over 0.25 s to the clamped player position.
		if (m_visibleFlag && !player)
		{
			m_visibleFlag = false;
			m_player.halt();
		}
		else if (!m_visibleFlag && player)
		{
			moveCamera(revisePosWithCamera(m_player.transform.position), 0.25f);
			m_visibleFlag = true;
		}
	}
	
	private void _updatePlayerMovement()
	{
		if (!player)
		{
			return;
		}
		
		m_player.update(Time.deltaTime);
		if (Input.GetMouseButtonDown(0) 
		    || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
		{
			m_player.move();
		}
		
		Camera.main.transform.position = revisePosWithCamera(m_player.transform.position);
	}

	public Vector3 revisePosWithCamera(Vector3 p)
	{
		float sceneMaxY = m_scene.offset.y + m_scene.size.y * 0.5f;
		float sceneMinY = m_scene.offset.y - m_scene.size.y * 0.5f;
		float sceneMaxX = m_scene.offset.x + m_scene.size.x * 0.5f;
		float sceneMinX = m_scene.offset.x - m_scene.size.x * 0.5f;
		
		Vector3 pos = Camera.main.transform.position;
		pos.x = p.x;
		pos.y = p.y;
		// Example: offset (0,0), size (20,10) and m_camSize (4,3) give maxX 10; p.x 8 gives
		// 8+4>10, so x becomes 6.
		if (pos.x + m_camSize.x > sceneMaxX)
		{
			pos.x = sceneMaxX - m_camSize.x;
		}
		// If the scene is narrower than twice m_camSize, both checks fire and this one wins: with
		// size.x 6, p.x 0 becomes -1, then 1.
		if (pos.x - m_camSize.x < sceneMinX)
		{
			pos.x = sceneMinX + m_camSize.x;
		}
		if (pos.y + m_camSize.y > sceneMaxY)
		{
			pos.y = sceneMaxY - m_camSize.y;
		}
		if (pos.y - m_camSize.y < sceneMinY)
		{
			pos.y = sceneMinY + m_camSize.y;
		}
		
		return pos;
	}
	
	public void moveCamera(Vector3 dest, float time = 0)
	{
		dest.z = Camera.main.transform.position.z;
		if (time == 0)
		{
			Camera.main.transform.position = dest;
		}
		else
		{
			m_camMoveTotalTime = time;
			m_camMoveTimer = 0;
			m_camMoveDest = dest;
			m_camOldPos = Camera.main.transform.position;
		}
	}
	
	private void _updateCameraMovement(float deltaTime)
	{
		// With total 0.25 and 0.1 s frames, t runs 0, 0.4, 0.8; then the timer reaches 0.3 and the
		// camera snaps to the destination.
		if (m_camMoveTotalTime - m_camMoveTimer < 0.001f)
		{
			m_camMoveTotalTime = 0;
			Camera.main.transform.position = m_camMoveDest;
		}
		else
		{
			Vector3 v = m_camMoveDest - m_camOldPos;
			float l = v.magnitude;
			v.Normalize();
			// Moves along the straight line from the old position, with the eased fraction of its
			// length taken from the curve.
			Camera.main.transform.position = m_camOldPos + v * Func.curve_fastSlow(m_camMoveTimer/m_camMoveTotalTime, 1f) * l;
		}
		
		m_camMoveTimer += deltaTime;
	}
	
	private void _onScreenTouchDrag(Vector3 touchPos)
	{
		if (player)
		{
			return;
		}
		
		// The camera moves opposite to the finger's offset from the touch-down point, then is
		// clamped to the scene.
		Vector3 detePos = touchPos - m_screenTouchDownPos;
		Vector3 mainPos = Camera.main.transform.position;
		mainPos.x -= detePos.x;
		mainPos.y -= detePos.y;
		
		Camera.main.transform.position = revisePosWithCamera(mainPos);
	}
	
	private void _onScreenTouchDown(Vector3 touchPos)
	{
		if (player)
		{
			return;
		}
		
		m_screenTouchDownPos = touchPos;
	}
	
	private void _onScreenTouchUp(Vector3 touchPos)
	{
		
	}

	private void _onScreenDoubleTouched(Vector3 touchPos)
	{

    }
}
