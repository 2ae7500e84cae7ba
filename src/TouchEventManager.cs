/*
 * Turns single-touch input into press, drag, release and double-touch events, sending each either
 * to the game Part that was hit or to callbacks registered for the bare screen. Each frame update
 * is in one of two states: while not pressed it waits for a touch that begins outside any UI
 * element and picks a target through _isPartTouched; while pressed it forwards drags to that same
 * target until the touch ends. m_currentPart fixes the target for a whole gesture, so the receiver
 * never changes midway. All input is ignored while a GameSceneMaker is on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TouchEventManager : MonoBehaviour {
    public delegate void onScreenTouchDownDelegate(Vector3 touchPos);
    public delegate void onScreenTouchUpDelegate(Vector3 touchPos);
    public delegate void onScreenTouchDragDelegate(Vector3 touchPos);
    public delegate void onScreenDoubleTouchedDelegate(Vector3 touchPos);

    /// <summary>
    /// Private multicast events; outside code adds and removes handlers only through
    /// registerScreenTouchEvent and releaseScreenTouchEvent.
    /// </summary>
    private event onScreenTouchDownDelegate _onScreenTouchDownEvent;
    private event onScreenTouchUpDelegate _onScreenTouchUpEvent;
    private event onScreenTouchDragDelegate _onScreenTouchDragEvent;
    private event onScreenDoubleTouchedDelegate _onScreenDoubleTouchedEvent;

    /// <summary>
    /// 如果未开启碰撞板，应用以下鼠标优先级别
    /// </summary>
    public enum ScreenTouchMode {
        FirstPriority,
        LastPriority,
        LeftCtrl_TwoFingers,
    }

    /// <summary>
    /// 触屏事件优先级
    /// 触屏事件驱动中有两种场景物体优先级方式(方式会影响到角色Part的BoxCollider2D)：
    /// 1、画面中所有的GamePart的碰撞盒均不开启(SetActiveBoxCollider(false))
    /// 2、GamePart频繁调用SetActiveBoxCollider
    /// 两种方式存在问题：
    /// 1、较频繁的物体SetActive(false)操作会有很大开销
    /// 2、角色Part在某些情况会与场景物体产生BoxCollider2D冲突，导致模型异常。
    /// ScreenTouchMode的用于在特定场景程序屏蔽Part碰撞盒，以解决以上做出的妥协，清减少使用特殊方案。
    /// </summary>
    public ScreenTouchMode screenTouchMode = ScreenTouchMode.LeftCtrl_TwoFingers;

    // 双击时间间隔
    public float doubleTouchTime = 0.25f;

    /// <summary>
    /// True from an accepted touch-down until the matching touch-up.
    /// </summary>
    private bool m_isMouseDown = false;
    /// <summary>
    /// The Part receiving the current gesture, or null when the gesture goes to the screen
    /// callbacks.
    /// </summary>
    private Part m_currentPart;

    /// <summary>
    /// Real time of the previous accepted touch-down; 0 means none, which disarms the double-touch
    /// check.
    /// </summary>
    private float m_lastTouchTime;

    /// <summary>
    /// 注册触屏事件的三个状态的回调函数
    /// </summary>
    /// <param name="touchDown">按下时</param>
    /// <param name="touchUp">抬起时</param>
    /// <param name="touchDrag">拖动时</param>
    public void registerScreenTouchEvent(onScreenTouchDownDelegate touchDown, onScreenTouchUpDelegate touchUp, onScreenTouchDragDelegate touchDrag, onScreenDoubleTouchedDelegate doubleTouch) {
        _onScreenTouchDownEvent += touchDown;
        _onScreenTouchUpEvent += touchUp;
        _onScreenTouchDragEvent += touchDrag;
        _onScreenDoubleTouchedEvent += doubleTouch;
    }

    /// <summary>
    /// 解除触屏事件回调函数
    /// </summary>
    /// <param name="touchDown">按下时</param>
    /// <param name="touchUp">抬起时</param>
    /// <param name="touchDrag">拖动时</param>
    public void releaseScreenTouchEvent(onScreenTouchDownDelegate touchDown, onScreenTouchUpDelegate touchUp, onScreenTouchDragDelegate touchDrag, onScreenDoubleTouchedDelegate doubleTouch) {
        _onScreenTouchDownEvent -= touchDown;
        _onScreenTouchUpEvent -= touchUp;
        _onScreenTouchDragEvent -= touchDrag;
        _onScreenDoubleTouchedEvent -= doubleTouch;
    }

    /// <summary>
    /// True only while a gesture that began on a Part is held.
    /// </summary>
    public bool IsPointerOverGamePart {
        get { return m_currentPart != null; }
    }

    /// <summary>
    /// Per-frame step, called from Update once each frame.
    /// </summary>
    public void update() {
        // 操作按键
        // 若当前鼠标处于按下状态
        if (m_isMouseDown) {
            // 按扭控件抬起事件
            if (_isTouchUp()) {
                if (m_currentPart == null) {
                    if (_onScreenTouchUpEvent != null) {
                        _onScreenTouchUpEvent(_touchPos);
                    }
                } else {
                    m_currentPart.onMouseUp(_touchPos);
                    // Cleared so the next gesture starts with no target.
                    m_currentPart = null;
                }

                m_isMouseDown = false;
            // 按钮拖拽事件
            } else {
                if (m_currentPart == null) {
                    if (_onScreenTouchDragEvent != null) {
                        _onScreenTouchDragEvent(_touchPos);
                    }
                } else {
                    m_currentPart.onMouseDrag(_touchPos);
                }
            }
        // 若当前没有按下
        } else {
            // 如果当前鼠标按下时，
            if (_isTouchDown()) {
                m_isMouseDown = true;

                // Example: with doubleTouchTime 0.25, touches starting at 10.00 s and 10.20 s are
                // 0.20 apart, so the second raises the double-touch event; one at 10.30 s would be
                // handled as a fresh single touch.
                if ((m_lastTouchTime != 0) && (Time.realtimeSinceStartup - m_lastTouchTime <= doubleTouchTime)) {
                    if (_onScreenDoubleTouchedEvent != null) {
                        _onScreenDoubleTouchedEvent(_touchPos);
                        // Resetting to 0 makes a third quick touch start a new count instead of
                        // pairing with the second. The early return skips target selection, so the
                        // rest of this gesture goes to the screen drag and up callbacks; with no
                        // double-touch handler the touch falls through as a single one.
                        m_lastTouchTime = 0;
                        return;
                    }
                }

                m_lastTouchTime = Time.realtimeSinceStartup;

                // 2 means a Part was hit and stored in m_currentPart, 1 means the screen callbacks
                // take the gesture, 0 means neither.
                int touchType = _isPartTouched(ref m_currentPart);
                if (touchType == 2) {
                    m_currentPart.onMouseDown(_touchPos);
                } else if (touchType == 1) {
                    if (_onScreenTouchDownEvent != null) {
                        _onScreenTouchDownEvent(_touchPos);
                    }
                } else {
                    // The press is dropped when nothing was hit, so no drag or up follows for it,
                    // though m_lastTouchTime still counts it for a double touch.
                    m_isMouseDown = false;
                }
            }
        }
    }
    
    void Update() {
        update();
    }

    bool _isTouchDown() {
        if(GetComponent<GameSceneMaker>() != null) {
            return false;
        }

        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Began) {
                // Touches that begin over a UI element are left to the UI and never start a
                // gesture.
                if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
                    return true;
                }
            }
        }
        return false;
    }

    bool _isTouchUp() {
        if (GetComponent<GameSceneMaker>() != null) {
            return false;
        }
        if (Input.touchCount > 0) {
            TouchPhase phase = Input.GetTouch(0).phase;
            // A gesture that began on the scene ends here even when lifted over a UI element.
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// FirstPriority always routes to the screen, as does LeftCtrl_TwoFingers while left Control is
    /// held; otherwise a 2D ray from the pointer picks a Part, and the method then returns 2 or 0,
    /// never 1.
    /// </summary>
    int _isPartTouched(ref Part part) {
        part = null;
        switch (screenTouchMode) {
            // 第一优先策略检查
            case ScreenTouchMode.FirstPriority: {
                return 1;
            }
            // 特定条件检查(左边CTRL键+双指)
            case ScreenTouchMode.LeftCtrl_TwoFingers: {
                if (Input.GetKey(KeyCode.LeftControl)) {
                    return 1;
                }
            } break;
        }

        // Gathers every 2D collider along the ray under Input.mousePosition, not only the nearest
        // one.
        RaycastHit2D[] raycastHits = Physics2D.GetRayIntersectionAll(Camera.main.ScreenPointToRay(Input.mousePosition));

        int maxSortLayerID = -9999;
        int sortOrder = 0;
        float zSortOrder = 9999;
        // 遍历射线碰撞返回信息
        SortingLayer[] sortingLayers = SortingLayer.layers;
        foreach (RaycastHit2D raycastHit2D in raycastHits) {
            Part target = raycastHit2D.transform.GetComponent<Part>();
            if (target == null) {
                continue;
            }

            // A Player is kept only as a fallback: it never raises maxSortLayerID, so a Goods hit
            // with a SpriteRenderer on a layer above the -9999 start replaces it whether found
            // before or after.
            if (target is Player) {
                if (part == null) {
                    part = target;
                }
                continue;
            }

            if (target is Goods) {
                SpriteRenderer spriteRenderer = raycastHit2D.transform.GetComponent<SpriteRenderer>();
                if (spriteRenderer == null) {
                    // Goods without a SpriteRenderer cannot be ranked and are skipped.
                    continue;
                }
                int targetSortLayerID = SortingLayer.GetLayerValueFromID(spriteRenderer.sortingLayerID);
                // Goods are ranked by sorting layer value, then higher sortingOrder, then smaller
                // z. Example: two hits on one layer with orders 3 and 5 pick order 5; with equal
                // orders and z of -1 and 0, the one at -1 wins.
                if (targetSortLayerID > maxSortLayerID) {
                    maxSortLayerID = targetSortLayerID;
                    sortOrder = spriteRenderer.sortingOrder;
                    zSortOrder = raycastHit2D.transform.position.z;
                    part = target;
                } else if (targetSortLayerID == maxSortLayerID) {
                    if (spriteRenderer.sortingOrder > sortOrder) {
                        maxSortLayerID = targetSortLayerID;
                        sortOrder = spriteRenderer.sortingOrder;
                        zSortOrder = raycastHit2D.transform.position.z;
                        part = target;
                    } else if (spriteRenderer.sortingOrder == sortOrder) {
                        if (raycastHit2D.transform.position.z < zSortOrder) {
                            maxSortLayerID = targetSortLayerID;
                            sortOrder = spriteRenderer.sortingOrder;
                            zSortOrder = raycastHit2D.transform.position.z;
                            part = target;
                        }
                    }
                }
            }
        }

        return (part == null) ? 0 : 2;
    }

    /// <summary>
    /// Pointer position in world space with z forced to 0, so callbacks get a point on the 2D plane
    /// whatever the camera depth.
    /// </summary>
    Vector3 _touchPos {
        get {
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            return pos;
        }
    }
}
