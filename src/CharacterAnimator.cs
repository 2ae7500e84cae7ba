/*
 * Drives a character's sprite animations. At wake-up it gathers every child AnimState, shifts
 * their depths by facing, and shows only one at a time, starting from Idle_Front. play switches
 * the visible state by name or enum. Update copies the active state back into the public state
 * field and reloads face sprites when faceId or faceAgeType change. End-of-animation callbacks are
 * passed to subscribers together with the owning Character. Awake must run before play, Update or
 * faceSprite, since they rely on the dictionary and current animation it builds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterAnimator : MonoBehaviour
{

    [Serializable]
    public class Pose
    {
        public List<AnimState> front = new List<AnimState>();
        public List<AnimState> back = new List<AnimState>();
    }

    public enum FaceType
    {
        Front = 0,
        Back = 1,
    }

    public enum PoseType
    {
        Stand = 0,
        Sitting = 1,
        lying = 2
    }
    public enum State
    {
        Null = 0,
        Idle_Front = 1,
        Idle_Back = 2,
        Run = 3,

        Sit_Front = 4,
        Sit_Back = 5,
        Sitting_Front = 6,
        Sitting_Back = 7,
        Sleep = 8,
        Sleeping = 9
    }

    public enum StateType
    {
        Idle = 0,
        Move = 1,
        Act = 2,
    }

    public delegate void onAnimEnded(AnimState anim, Character character);

    public int faceId;
    public int faceAgeType;
    public Pose stand = new Pose();
    public Pose sitting = new Pose();
    public Pose lying = new Pose();

    /// <summary>
    /// Depth shift applied in Awake: offsetZ lowers the z of front-facing states, while faceOffsetZ
    /// raises heads on front states and lowers them on back states.
    /// </summary>
    public float offsetZ;
    public float faceOffsetZ;

    /// <summary>
    /// Rewritten every Update from the active animation's name, so assigning it does not change the
    /// animation; call play instead.
    /// </summary>
    public State state;

    /// <summary>
    /// Raised from _onAnimEnded with the owning Character; subscribers are added and removed
    /// through registerOnAnimEnded and releaseOnAnimEnded.
    /// </summary>
    private event onAnimEnded _onAnimEndedEvent;
    public void registerOnAnimEnded(onAnimEnded del)
    {
        _onAnimEndedEvent += del;
    }
    public void releaseOnAnimEnded(onAnimEnded del)
    {
        _onAnimEndedEvent -= del;
    }

    //state
    private int m_faceId;
    /// <summary>
    /// Face id and age type last loaded successfully; Update compares the public fields against
    /// these to detect a requested change.
    /// </summary>
    private int m_faceAgeType;
    private AnimState m_currentAnim;
    public List<AnimState> animStateList = new List<AnimState>();
    /// <summary>
    /// Keyed by each AnimState's stateName and filled in Awake; a later child with the same name
    /// replaces an earlier one.
    /// </summary>
    private Dictionary<string, AnimState> m_animStateDict = new Dictionary<string, AnimState>();

    private Character m_character;
    /// <summary>
    /// Groups the state: Run counts as Move, the sit and sleep states count as Act, and anything
    /// else, including Null, counts as Idle.
    /// </summary>
    public StateType currentStateType
    {
        get
        {
            switch (state)
            {
                case State.Run:
                    return StateType.Move;
                case State.Sit_Front:
                case State.Sit_Back:
                case State.Sitting_Front:
                case State.Sitting_Back:
                case State.Sleep:
                case State.Sleeping:
                    return StateType.Act;
                case State.Idle_Front:
                case State.Idle_Back:
                default:
                    return StateType.Idle;
            }
        }
    }

    public AnimState currentAnim
    {
        get
        {
            return m_currentAnim;
        }
    }


    static Dictionary<string, int> kd = null;

    string m_exFacePath = "Face/";

    /// <summary>
    /// Head sprite of the state keyed Idle_Front, a key built from the two enum names; null when no
    /// child carries that name.
    /// </summary>
    public Sprite faceSprite
    {
        get
        {
            if (m_animStateDict.ContainsKey(StateType.Idle.ToString() + "_" + CharacterAnimator.FaceType.Front.ToString()))
            {
                return m_animStateDict[StateType.Idle.ToString() + "_" + CharacterAnimator.FaceType.Front.ToString()].headSprite.sprite;
            }
            return null;
        }
    }

    void Awake()
    {

        // Assumes this object sits under a Character; that component is passed to anim-ended
        // subscribers.
        m_character = transform.parent.GetComponent<Character>();
        //初始化动作状态参数
        for (int i = 0; i < transform.childCount; ++i)
        {
            var animState = transform.GetChild(i).GetComponent<AnimState>();
            if (animState != null)
            {
                animStateList.Add(animState);
                animState.registerEvent(_onAnimStart, _onAnimEnded);
                // Every state starts hidden, and Awake reveals only the initial one at its end.
                animState.gameObject.SetActive(false);
            }
        }

        Vector3 pos, headPos;
        foreach (var animState in animStateList)
        {
            m_animStateDict[animState.stateName] = animState;

            headPos = animState.headSprite.transform.position;
            pos = animState.transform.position;
            // With offsetZ 0.1 and faceOffsetZ 0.01, a front state at z 0 moves to z -0.1 and its
            // head to 0.01. A back state stays put and its head goes to -0.01. Both head values
            // come from positions read before anything moves.
            if (animState.faceType == FaceType.Front)
            {
                pos.z = pos.z - offsetZ;
                headPos.z = headPos.z + faceOffsetZ;
                animState.headSprite.transform.position = headPos;
                animState.transform.position = pos;
            }
            else
            {
                headPos.z = headPos.z - faceOffsetZ;
                animState.headSprite.transform.position = headPos;
            }
        }

        // Throws if no child is named Idle_Front, because the dictionary indexer is used here
        // without a check.
        m_currentAnim = m_animStateDict[StateType.Idle.ToString() + "_" + CharacterAnimator.FaceType.Front.ToString()];
        m_currentAnim.gameObject.SetActive(true);
    }

    void Start()
    {
    }

    void Update()
    {
        // m_faceId and m_faceAgeType start at 0, so nonzero inspector values trigger a load on the
        // first frame. On failure the public fields are put back, so the load is not retried every
        // frame.
        if (m_faceId != faceId || faceAgeType != m_faceAgeType)
        {
            if (!_chageFace(faceId, faceAgeType))
            {
                faceId = m_faceId;
                faceAgeType = m_faceAgeType;
            }
        }

        state = _getState(m_currentAnim.stateName);
    }

    public bool play(State state)
    {
        return play(_getStateName(state));
    }

    /// <summary>
    /// Unknown names are logged and reported as false without touching the current animation.
    /// </summary>
    public bool play(string animName)
    {
        if (!m_animStateDict.ContainsKey(animName))
        {
            Debug.Log("Not found Anim! Name: " + animName);
            return false;
        }

        _play(m_animStateDict[animName]);
        return true;
    }

    /// <summary>
    /// Replaying the active state does nothing, so its animation is not restarted. The new state is
    /// activated before start is called on it.
    /// </summary>
    public void _play(AnimState st)
    {
        if (m_currentAnim == st)
        {
            return;
        }

        m_currentAnim.stop();
        m_currentAnim.gameObject.SetActive(false);
        m_currentAnim = st;
        m_currentAnim.gameObject.SetActive(true);
        m_currentAnim.start();
    }

    private bool _chageFace(int id, int ageType)
    {
        // Id and age type are joined as text, then 0 or 1 picks the front or back sprite. For
        // example, id 12 and age type 3 give face_1230 and face_1231 under the face folder.
        var path = DataPathManager.resPrefabSprites + m_exFacePath + "face_" + id + ageType;
        var faceSpriteFront = PrefabFactory.instance.create<SpriteRenderer>(path + 0);
        var faceSpriteBack = PrefabFactory.instance.create<SpriteRenderer>(path + 1);
        if (faceSpriteFront == null)
        {
            return false;
        }

        // Both sprites must load; a lone front instance is destroyed so it is not left in the
        // scene.
        if (faceSpriteBack == null)
        {
            DestroyImmediate(faceSpriteFront.gameObject);
            return false;
        }

        gameObject.SetActive(true);

        foreach (var anim in animStateList)
        {
            // Each state gets the sprite that matches its own facing.
            anim.changeHead(anim.faceType == FaceType.Front ? faceSpriteFront.sprite : faceSpriteBack.sprite);
        }
        m_faceId = id;
        m_faceAgeType = ageType;

        // Only their sprites are handed on, so the temporary instances are removed once every head
        // is set.
        DestroyImmediate(faceSpriteFront.gameObject);
        DestroyImmediate(faceSpriteBack.gameObject);
        return true;
    }

    void _onAnimStart(AnimState anim)
    {
    }

    void _onAnimEnded(AnimState anim)
    {
        if (_onAnimEndedEvent != null)
        {
            _onAnimEndedEvent(anim, m_character);
        }
    }

    /// <summary>
    /// Turns an AnimState name into its enum value; the names match the enum members exactly, and
    /// any other name gives Null.
    /// </summary>
    private CharacterAnimator.State _getState(string stateName)
    {
        switch (stateName)
        {
            case "Idle_Front":
                return CharacterAnimator.State.Idle_Front;
            case "Idle_Back":
                return CharacterAnimator.State.Idle_Back;
            case "Run":
                return CharacterAnimator.State.Run;
            case "Sit_Front":
                return CharacterAnimator.State.Sit_Front;
            case "Sit_Back":
                return CharacterAnimator.State.Sit_Back;
            case "Sitting_Front":
                return CharacterAnimator.State.Sitting_Front;
            case "Sitting_Back":
                return CharacterAnimator.State.Sitting_Back;
            case "Sleep":
                return CharacterAnimator.State.Sleep;
            case "Sleeping":
                return CharacterAnimator.State.Sleeping;
            default:
                return CharacterAnimator.State.Null;
        }
    }

    /// <summary>
    /// Inverse of _getState. Null has no name here, so it yields string.Empty.
    /// </summary>
    private string _getStateName(CharacterAnimator.State state)
    {
        switch (state)
        {
            case CharacterAnimator.State.Idle_Front:
                return "Idle_Front";
            case CharacterAnimator.State.Idle_Back:
                return "Idle_Back";
            case CharacterAnimator.State.Run:
                return "Run";
            case CharacterAnimator.State.Sit_Front:
                return "Sit_Front";
            case CharacterAnimator.State.Sit_Back:
                return "Sit_Back";
            case CharacterAnimator.State.Sitting_Front:
                return "Sitting_Front";
            case CharacterAnimator.State.Sitting_Back:
                return "Sitting_Back";
            case CharacterAnimator.State.Sleep:
                return "Sleep";
            case CharacterAnimator.State.Sleeping:
                return "Sleeping";
        }

        return string.Empty;
    }
}
