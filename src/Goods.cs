/*
 * Models a usable scene object that characters book a place at, walk to, enter, run actions on and
 * then leave. Places come from the object's own userPlaceList, from member objects grouped under a
 * manager, or from a special place, with a shared waiting place as the fallback. When a manager is
 * set, booking overflow, entering, leaving, place lookup and empty-place notices all go through
 * it. Actions are built from ActPart configuration in _onInit and merged with pack-item and
 * NPC-pushed options for each user. Use counts drive a child light and audio, and configuration is
 * saved to a delimited tag string in two chunks and parsed back from it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using GameLogic;


[AddComponentMenu("场景/可使用物件")]
public class Goods : Part, ICharacterUseable, IGoodsPackOwner
{
    #region 外部引用类定义
    /// <summary>
    /// Configuration for one action the object offers. It holds the condition that gates the
    /// action, the text said when the action cannot be used, and an optional cost read from
    /// consume.
    /// </summary>
    [System.Serializable]
    public class ActPart : GameLogic.IActionChecker
    {
        public string actionId;
        /// <summary>
        /// Condition id that check tests against the player.
        /// </summary>
        public int condition;
        public string word = string.Empty;
        /// <summary>
        /// When true, getEnabledActOptList keeps the option enabled for a player even if check
        /// fails, and onActionStart queues word for the user.
        /// </summary>
        public bool hardAct;
        /// <summary>
        /// Empty means the action has no cost. Otherwise it holds an item id present in
        /// ItemFactory.instance.itemDict, or a money amount followed by G or g. For example, "150G"
        /// costs 150 money.
        /// </summary>
        public string consume = string.Empty;
        public string consumeWord = string.Empty;
        /// <summary>
        /// Exposed through actDelayTime, and saved and loaded as a double.
        /// </summary>
        public double delayTime;
        /// <summary>
        /// Leaves every field at its default so that binary_load can fill it afterwards.
        /// </summary>
        public ActPart()
        { }

        public ActPart(string actId, int cond, bool hardAct, string word, string consume = "", string consumeWord = "", double delayTime = 0)
        {
            this.actionId = actId;
            this.condition = cond;
            this.hardAct = hardAct;
            this.word = word;
            this.consume = consume;
            this.consumeWord = consumeWord;
            this.delayTime = delayTime;
        }

        public double actDelayTime { get { return this.delayTime; } }
        /// <summary>
        /// Fixed values: a part never sets an end time and never stops its action when it ends.
        /// </summary>
        public double actEndTime { get { return 0; } }
        public bool endStopAct { get { return false; } }

        /// <summary>
        /// Only GameWorld.Player's conditions are tested, because no user is passed in. condRevise
        /// is forwarded to CheckCondition with 0 as the second argument.
        /// </summary>
        public bool check(IEnumerable<GameLogic.ConditionSet> condRevise)
        {
            if (GameWorld.Player.CheckCondition(condition, 0, condRevise))
                return true;
            return false;
        }

        /// <summary>
        /// Cache filled the first time consume resolves, either to an item id or to a money amount.
        /// Once set, later calls skip parsing and go straight to the matching branch.
        /// </summary>
        private string _consumeItemId = null;
        private double _consumeCost = 0;
        /// <summary>
        /// Resolves the cost and checks that the player can pay it; with isConsume true it also
        /// takes the item or money. It returns true when there is no cost, when consume is neither
        /// a known item nor a valid amount, or when the player can pay. Otherwise the player says
        /// consumeWord and it returns false. Example: "30g" parses to 30; a player with 25 money
        /// fails, and one with 40 drops to 10 when isConsume is true.
        /// </summary>
        public bool checkConsumeItemOrMoney(bool isConsume)
        {
            var player = GameWorld.Player;
            // Item cost already resolved on an earlier call, so ItemFactory is not consulted
            // again.
            if (this._consumeItemId != null)
            {
                if (player.goodsPack.findItemGoods(this._consumeItemId, false) != null)
                {
                    if (isConsume)
                        player.destroyItem(this._consumeItemId);
                    return true;
                }
                player.say(this.consumeWord, 6);
                return false;
            }
            // Money cost already resolved on an earlier call. A parsed amount of 0 never takes
            // this branch, so that text is parsed again on every call.
            if (this._consumeCost > 0)
            {
                if (player.money >= this._consumeCost)
                {
                    if (isConsume)
                        player.money -= this._consumeCost;
                    return true;
                }
                player.say(this.consumeWord, 6);
                return false;
            }

            if (this.consume != string.Empty)
            {
                if (ItemFactory.instance.itemDict.ContainsKey(consume))
                {
                    this._consumeItemId = consume;
                    if (player.goodsPack.findItemGoods(this._consumeItemId, false) != null)
                    {
                        if (isConsume)
                            player.destroyItem(this._consumeItemId);
                        return true;
                    }
                    player.say(this.consumeWord, 6);
                    return false;
                }
                else
                {
                    // Not a known item id, so the last character decides whether consume is a
                    // money amount. The text before that character must parse as a double, which
                    // means a lone "G" fails to parse.
                    char endChar = this.consume[this.consume.Length - 1];
                    if (endChar == 'G' || endChar == 'g')
                    {
                        // TryParse writes straight into the cache. On failure it leaves
                        // _consumeCost at 0, so the next call repeats this path.
                        if (double.TryParse(this.consume.Substring(0, this.consume.Length - 1), out _consumeCost))
                        {
                            if (player.money >= this._consumeCost)
                            {
                                if (isConsume)
                                    player.money -= this._consumeCost;
                                return true;
                            }
                            player.say(this.consumeWord, 6);
                            return false;
                        }
                        // A malformed amount is logged and then treated as having no cost by the
                        // return below.
                        Debug.LogWarning("行为消费配置有误! ActID:" + this.actionId + "/" + this.consume);
                    }
                }
            }
            // Reached for an empty consume, for text that is neither an item id nor G-suffixed,
            // and after a logged parse failure.
            return true;
        }

        public bool unusableHardAct { get { return this.hardAct; } }
        public string unusableWord { get { return this.word; } }

        /// <summary>
        /// The write order must match binary_load exactly, because the stream holds no field
        /// markers.
        /// </summary>
        public void binary_save(System.IO.BinaryWriter bw)
        {
            bw.Write(this.actionId);
            bw.Write(this.condition);
            bw.Write(this.hardAct);
            bw.Write(this.word);

            bw.Write(this.consume);
            bw.Write(this.consumeWord);
            bw.Write(this.delayTime);
        }
        /// <summary>
        /// Reads the fields in the order binary_save writes them, and returns this so the call can
        /// follow a constructor.
        /// </summary>
        public ActPart binary_load(System.IO.BinaryReader br)
        {
            this.actionId = br.ReadString();
            this.condition = br.ReadInt32();
            this.hardAct = br.ReadBoolean();
            this.word = br.ReadString();
            this.consume = br.ReadString();
            this.consumeWord = br.ReadString();
            this.delayTime = br.ReadDouble();
            return this;
        }
    }

    /// <summary>
    /// One spot a character can occupy. It has an optional begin animation at beginPos, the process
    /// animation at processPos during use, and an optional end animation at endPos. Positions and
    /// offsets are relative to the owning object and are mirrored in _onInit when that object is
    /// flipped.
    /// </summary>
    [System.Serializable]
    public class UserPlace
    {
        public CharacterAnimator.State processAnim;
        public Vector2 processPos;
        public Vector2 processAnimOffset;
        public CharacterAnimator.State beginAnim;
        public Vector2 beginPos;
        public Vector2 beginAnimOffset;
        public CharacterAnimator.State endAnim;
        public Vector2 endPos;
        public Vector2 endAnimOffset;

        /// <summary>
        /// Character currently occupying the place; null means the place is free. Booking does not
        /// set this field, enter does.
        /// </summary>
        [HideInInspector]
        public Character user;
        /// <summary>
        /// Characters that booked this place and are on their way to it. notifyUserOnPlaceEngaged
        /// and notifyUserOnPlaceEmpty notify everyone in the list and then clear it.
        /// </summary>
        [HideInInspector]
        public List<Character> bookList = new List<Character>();
        /// <summary>
        /// Object whose position, facing and sort layer the place uses. It is set in _onInit, so a
        /// member's place reached through the manager still uses the member's transform.
        /// </summary>
        [HideInInspector]
        public Goods goods;
        /// <summary>
        /// Set only on the waiting place. enter reads it to tell a waiting booking apart from a
        /// real seat.
        /// </summary>
        [HideInInspector]
        public bool tag;
    }

    /// <summary>
    /// A single extra place that bookPlace reserves when special is true. It is not counted in
    /// placeNum or m_userList. With unmanned false, a Shop or SellShop offers nothing until someone
    /// occupies this place.
    /// </summary>
    [System.Serializable]
    public class SpecialPlace
    {
        public bool unmanned = false;
        public UserPlace userPlace;
        /// <summary>
        /// Saved and loaded in chunk 1.
        /// </summary>
        public int userId;
        public bool useFacingRight = true;
    }

    /// <summary>
    /// In play mode, _onInit adds the matching GoodsExt component for each value except Null.
    /// curItemList compares by order, so only Null and Storage expose pack items; new values must
    /// keep that ordering in mind.
    /// </summary>
    public enum StoreType
    {
        Null,
        Storage,
        Shop,
        SellShop,
        Trash,
    }
    
    /// <summary>
    /// Saved as its integer value in chunk 2, so reordering the members changes what existing saves
    /// load as.
    /// </summary>
    public enum InteractPriorityType
    {
        Nothing,
        Make,
        MakeOrStorage,
        Storage,
        StorageOrMake,
    }

    /// <summary>
    /// Signatures for the events below. onSave takes the data by ref so handlers can extend its tag
    /// after both chunks are written.
    /// </summary>
    public delegate void onEnterDel(Character user);
    public delegate void onLeaveDel(Character user);
    public delegate void onActionStartDel(Action act, Character user);
    public delegate void onActionDoingDel(Action act, Character user);
    public delegate void onActionEndedDel(Action act, Character user);
    public delegate void onGameTimeUpdateDel(float gameDeltaTime);
    public delegate void onMinuteChangedDel(int addMinute);
    public delegate void onHourChangedDel(int addHour);
    public delegate void onAddItemDel(ItemGoods item);
    public delegate void onRemoveItemDel(ItemGoods item);
    public delegate void onSave(ref BaseData bd);
    public delegate void onLoad(BaseData bd);
    #endregion

    public int classID;
    public int level;
    /// <summary>
    /// Passed to Character.setLayer when a user takes a place on this object.
    /// </summary>
    public bool useSitFront = true;
    /// <summary>
    /// Facing for places on this object. It is inverted at play time when the object's x scale is
    /// negative.
    /// </summary>
    public bool useFacingRight = true;
    /// <summary>
    /// When true, haveAction reports something to do for a player even if no other option exists,
    /// so the player can still enter.
    /// </summary>
    public bool userPackActionEnabled;
    /// <summary>
    /// Lets goodsPack items contribute options in actOptions, haveAction and getEnabledActOptList.
    /// It also controls whether curPlayerItemList returns the player's items.
    /// </summary>
    public bool packActionEnabled = true;
    public bool packStoreEnabled = true;
    public InteractPriorityType interactType = Goods.InteractPriorityType.MakeOrStorage;
    /// <summary>
    /// Condition a player must meet to enter. useConditionWord is said when the check fails. NPCs
    /// are not checked.
    /// </summary>
    public int useCondition;
    public string useConditionWord = string.Empty;
    public List<string> featureSubClassLibrary = new List<string>();
    public List<int> featureLibrary = new List<int>();
    /// <summary>
    /// Indexed by the language number; the text is said when a user finds nothing to do here. A
    /// language without an entry says nothing.
    /// </summary>
    public List<string> noActDesc;
    public List<ActPart> actPartList = new List<ActPart>();
    public List<UserPlace> userPlaceList = new List<UserPlace>();
    public SpecialPlace speciaPlace = new SpecialPlace();
    public string speciaActName;
    public string speciaBtnName;
    public GoodsPack goodsPack = new GoodsPack();
    public StoreType storeType = StoreType.Null;
    /// <summary>
    /// Saved and loaded together with groupId and index in chunk 1.
    /// </summary>
    public bool isManager;
    public int groupId;
    public int index;
    /// <summary>
    /// Empty means anyone may use the object. Containing -1 means every character except the
    /// player. Otherwise only the listed character ids may use it (see permission).
    /// </summary>
    public List<int> ownerIdList = new List<int>();
    public List<ItemInitData> itemInitList = new List<ItemInitData>();
    public string itemMakeActName = string.Empty;
    /// <summary>
    /// A non-empty list alone makes haveAction true for a player. Each entry is saved in chunk 2.
    /// </summary>
    public List<ItemMakeFormulaMask> itemMakeClassList = new List<ItemMakeFormulaMask>();
    public event onEnterDel onEnterEvent;
    public event onLeaveDel onLeaveEvent;
    public event onActionStartDel onActStartEvent;
    public event onActionDoingDel onActDoingEvent;
    public event onActionEndedDel onActEndedEvent;
    public event onGameTimeUpdateDel onGameTimeUpdateEvent;
    public event onMinuteChangedDel onMinuteChangedEvent;
    public event onHourChangedDel onHourChangedEvent;
    public event onAddItemDel onAddItemEvent;
    public event onRemoveItemDel onRemoveItemEvent;
    public event onSave onSaveEvent;
    public event onLoad onLoadEvent;
    
    /// <summary>
    /// When set, this object acts as a member of the manager. Overflow booking, enter, leave,
    /// findPlace, empty-place notices and NPC pushes are handed to the manager.
    /// </summary>
    protected Goods m_manager;
    /// <summary>
    /// Objects grouped under this one when it is a manager. Their places count in placeNum and are
    /// searched by bookPlace, findPlace and notifyUserOnPlaceEmpty.
    /// </summary>
    protected List<Goods> m_memberList = new List<Goods>();
    /// <summary>
    /// Characters entered on normal places, including places on members, because members route
    /// enter to the manager. The special place is not tracked here. The count also offsets the sort
    /// layer.
    /// </summary>
    protected List<Character> m_userList = new List<Character>();
    protected List<Goods> m_dynamicMemberList = new List<Goods>();
    /// <summary>
    /// Fallback returned by bookPlace when every seat is taken. The user walks to the object's own
    /// position and waits to be told when a place frees up.
    /// </summary>
    protected UserPlace m_wiatPlace = new UserPlace();
    /// <summary>
    /// Sources whose action options a player can use here. When a manager is set, pushes change
    /// only the manager's list.
    /// </summary>
    protected List<ICharacterUseable> m_pushActNpcList = new List<ICharacterUseable>();
    protected List<Feature> m_featureList = new List<Feature>();
    /// <summary>
    /// Built from actPartList in _onInit and kept in step by addAction and removeAction, index for
    /// index.
    /// </summary>
    protected List<ActionOption> m_actOptionList = new List<ActionOption>();
    /// <summary>
    /// Runtime additions and removals are recorded here in addition to actPartList. This class only
    /// ever adds to these lists.
    /// </summary>
    protected List<ActPart> m_tempAddActPartList = new List<ActPart>();
    protected List<string> m_tempRemoveActList = new List<string>();
    private string memberTag;
    private AudioPlayer m_audioPlayer;
    private Light m_light;
    /// <summary>
    /// Light intensity captured at init. The intensity shown is whatever part of this value exceeds
    /// the ambient light.
    /// </summary>
    private float m_lightValue;
    private bool m_onMouseDown;
    /// <summary>
    /// Number of running actions, raised in onActionStart and lowered in onActionEnd. A value above
    /// zero means the object is in use.
    /// </summary>
    private int m_onUsedCount;
    /// <summary>
    /// Set in Awake when the object sits on the MainLight layer. Such objects also count
    /// mainLightValue as ambient light.
    /// </summary>
    private bool m_indoorLightFlag;
    /// <summary>
    /// True when the child light carries a LightController. That light is then left to the
    /// controller, and its groupId is saved in chunk 1.
    /// </summary>
    private bool m_haveLightController = false;

    public Goods()
    {
        // Every Goods gets the GOODS part type and the same fixed partId.
        this.m_type = Part.Type.GOODS;
        this.partId = 20000;
    }

    public Goods manager
    {
        get { return this.m_manager; }
        set { this.m_manager = value; }
    }
    #region ICharacterUseable 实现
    public string uName { get { return this.partName; } }
    public string uDesc { get { return string.Empty; } }
    /// <summary>
    /// Level computed from features by _onInit, addFeature, removeFeature and reloadFeatureData. It
    /// is separate from the serialized level field, which only seeds the random feature build.
    /// </summary>
    public int uLevel
    {
        get { return this.m_level; }
        set
        {
            this.m_level = value;
        }
    }
    public Sprite uIcon { get { return GetComponent<SpriteRenderer>().sprite; } }
    protected int m_level;

    public List<Feature> features
    {
        get { return this.m_featureList; }
    }

    /// <summary>
    /// Returns a new list. It holds this object's own options that the player can act on, followed
    /// by every pack item's options, unfiltered, unless the object is a Storage or pack actions are
    /// off. Member objects contribute nothing here.
    /// </summary>
    public List<ActionOption> actOptions
    {
        get
        {
            var result = new List<ActionOption>();
            result.AddRange(this.m_actOptionList.Where((act) => { return GameWorld.Player.canAct(act); }));
            if (storeType != StoreType.Storage && this.packActionEnabled)
            {
                foreach (var item in this.goodsPack.itemList)
                {
                    result.AddRange(item.actOptions);
                }
            }
            return result;
        }
    }

    public List<ActPart> tempAddActPartList { get { return this.m_tempAddActPartList; } }
    public List<string> tempRemoveActList { get { return this.m_tempRemoveActList; } }

    public List<ICharacterUseable> curCharacterList { get { return this.m_pushActNpcList; } }

    public List<ICharacterUseable> curItemList
    {
        get
        {
            // Pack items are exposed only for StoreType Null and Storage, compared by enum order.
            // Shops, sell shops and trash return an empty list.
            return this.storeType <= StoreType.Storage ? new List<ICharacterUseable>(this.goodsPack.itemList.Select((v) => { return (ICharacterUseable)v; })) : new List<ICharacterUseable>();
        }
    }
    public List<ICharacterUseable> curPlayerItemList
    {
        get
        {
            // The player's own items, wrapped in a new list, whenever pack actions are enabled on
            // this object.
            return this.packActionEnabled ? new List<ICharacterUseable>(GameWorld.Player.goodsPack.itemList.Select((v) => { return (ICharacterUseable)v; })) : new List<ICharacterUseable>();
        }
    }
    #endregion

    public override GameScene locatedScene
    {
        get
        {
            // Walks from this object up through its parents and returns the first GameScene
            // component found, or null after the root.
            for (GameObject obj = this.gameObject; obj != null; obj = obj.transform.parent != null ? obj.transform.parent.gameObject : null)
            {
                var myscene = obj.GetComponent<GameScene>();
                if (myscene != null)
                    return myscene;
            }
            return null;
        }
    }

    /// <summary>
    /// Each listed user raises the depth by 0.001. enter adds the user to the list before calling
    /// this, so the first user sits at layerZ + 0.001 and the second at layerZ + 0.002.
    /// </summary>
    public void setCharacterSortingLayer(Character character, bool sitFront)
    {
        character.setLayer(this.layerZ + this.m_userList.Count * 0.001f, sitFront);
    }

    public void resetCharacterSortingLayer(Character character)
    {
        character.resetLayer();
    }

    public override bool haveEmptyPlace
    {
        get
        {
            // A member defers to its manager. The manager compares every place, its own plus its
            // members', with the users it tracks; for example, 2 own places, 3 member places and 4
            // users leave one free.
            if (this.m_manager != null)
                return this.m_manager.haveEmptyPlace;
            return this.placeNum > this.m_userList.Count;
        }
    }

    /// <summary>
    /// Looks only at this object's own places, ignoring members and the manager. bookPlace uses it
    /// to decide whether a member must defer to its manager.
    /// </summary>
    public bool haveLocalEmptyPlace
    {
        get
        {
            foreach (var ownPlace in this.userPlaceList)
            {
                if (ownPlace.user == null)
                    return true;
            }
            return false;
        }
    }
    public List<Character> userList { get { return m_userList; } }

    public override bool onUseing { get { return m_onUsedCount > 0; } }

    /// <summary>
    /// Own places plus the places of direct members; the special place is not counted.
    /// </summary>
    public int placeNum
    {
        get
        {
            int num = userPlaceList.Count;
            foreach (var item in this.m_memberList)
            {
                num += item.userPlaceList.Count;
            }
            return num;
        }
    }

    public bool haveCharacter(Character character)
    {
        return this.m_userList.Contains(character);
    }

    /// <summary>
    /// Examples: {-1} admits any NPC but refuses the player; {5, 7} admits only characters with cId
    /// 5 or 7; an empty list admits everyone.
    /// </summary>
    public override bool permission(Character user)
    {
        if (this.ownerIdList.Count == 0)
            return true;
        if (this.ownerIdList.Contains(-1))
        {
            if (user is Player)
                return false;
            else
                return true;
        }
        return this.ownerIdList.Contains(user.cId);
    }
    public override bool isPublic { get { return this.ownerIdList.Count == 0; } }

    /// <summary>
    /// Returns the first free own place, or null. Unlike bookPlace, it does not clear stale users
    /// first.
    /// </summary>
    public UserPlace getEmptyPlace()
    {
        foreach (var place in this.userPlaceList)
        {
            if (place.user == null)
                return place;
        }
        return null;
    }

    public List<Goods> memberList { get { return this.m_memberList; } }

    /// <summary>
    /// The object's local z plus the local z of a GoodsForeground child when one exists.
    /// </summary>
    public float layerZ
    {
        get
        {
            float z = this.transform.localPosition.z;
            var sceneForeground = GetComponentInChildren<GoodsForeground>();
            if (sceneForeground != null)
                z += sceneForeground.transform.localPosition.z;
            return z;
        }
    }

    /// <summary>
    /// Binds the pack to this object and names it after the part. Item action changes are routed to
    /// _onPackItemActChanged so users refresh.
    /// </summary>
    void Awake()
    {
        this.goodsPack.bind(this);
        this.goodsPack.packName = this.partName;

        if (this.gameObject.layer == LayerMask.NameToLayer("MainLight"))
        {
            this.m_indoorLightFlag = true;
        }
        this.goodsPack.onItemActChangedEvent += this._onPackItemActChanged;
    }

    void Update()
    {
        // Follows the system sound-effect volume every frame; distance falloff is applied
        // separately in _audioDecay.
        if (this.m_audioPlayer != null)
            this.m_audioPlayer.volumeSystemRate = GameWorldManager.instance.system.audio_SoundEffectVolume;
    }

    protected override void _onInit()
    {
        // Looks up the first Light among this object and its children.
        this.m_light = this.transform.GetComponentInChildren<Light>();
        // A light run by a LightController is not toggled here. m_light is cleared so that update
        // leaves it alone.
        if (this.m_light != null && this.m_light.GetComponent<LightController>() != null)
        {
            this.m_haveLightController = true;
            this.m_light = null;
        }
        this.m_audioPlayer = GetComponent<AudioPlayer>();

        if (this.m_light != null)
        {
            this.m_lightValue = this.m_light.intensity;
            // The light starts off. update turns it on only while the object is in use or the
            // special place is occupied.
            this.m_light.gameObject.SetActive(false);
        }

        foreach (var ownPlace in this.userPlaceList)
        {
            ownPlace.goods = this;
            // Negates the x of every position and offset for a flipped object, so places stay on
            // the correct side. Each run negates them again, so this must happen once per object.
            if (this.transform.localScale.x < 0)
            {
                ownPlace.beginPos = new Vector2(ownPlace.beginPos.x * -1, ownPlace.beginPos.y);
                ownPlace.processPos = new Vector2(ownPlace.processPos.x * -1, ownPlace.processPos.y);
                ownPlace.endPos = new Vector2(ownPlace.endPos.x * -1, ownPlace.endPos.y);
                ownPlace.beginAnimOffset = new Vector2(ownPlace.beginAnimOffset.x * -1, ownPlace.beginAnimOffset.y);
                ownPlace.processAnimOffset = new Vector2(ownPlace.processAnimOffset.x * -1, ownPlace.processAnimOffset.y);
                ownPlace.endAnimOffset = new Vector2(ownPlace.endAnimOffset.x * -1, ownPlace.endAnimOffset.y);
            }
        }
        // Requires speciaPlace.userPlace to be set, because its goods field is assigned
        // unconditionally.
        this.speciaPlace.userPlace.goods = this;
        var special = this.speciaPlace.userPlace;
        if (this.transform.localScale.x < 0)
        {
            special.beginPos = new Vector2(special.beginPos.x * -1, special.beginPos.y);
            special.processPos = new Vector2(special.processPos.x * -1, special.processPos.y);
            special.endPos = new Vector2(special.endPos.x * -1, special.endPos.y);
            special.beginAnimOffset = new Vector2(special.beginAnimOffset.x * -1, special.beginAnimOffset.y);
            special.processAnimOffset = new Vector2(special.processAnimOffset.x * -1, special.processAnimOffset.y);
            special.endAnimOffset = new Vector2(special.endAnimOffset.x * -1, special.endAnimOffset.y);
        }

        // The waiting place belongs to this object and is tagged so that enter recognizes it.
        this.m_wiatPlace.goods = this;
        this.m_wiatPlace.tag = true;
        // Store extensions are added only in play mode, not in scene maker mode.
        if (GameWorldManager.instance.SceneMakerMode == false)
        {
            switch (this.storeType)
            {
                case StoreType.Storage:
                    this.gameObject.AddComponent<GoodsExt_Storage>().init();
                    break;
                case StoreType.Shop:
                    this.gameObject.AddComponent<GoodsExt_Shop>().init();
                    break;
                case StoreType.SellShop:
                    this.gameObject.AddComponent<GoodsExt_SellShop>().init();
                    break;
                case StoreType.Trash:
                    this.gameObject.AddComponent<GoodsExt_Trash>().init();
                    break;
            }
        }

        foreach (var actpart in this.actPartList)
        {
            // If a manager is already set at this point, it is passed in place of this object as
            // the second argument. The manager must therefore be assigned before _onInit for that
            // to apply.
            this.m_actOptionList.Add(new ActionOption(actpart.actionId, this.m_manager == null ? this : this.m_manager, this, actpart));
        }

        int lv = this.level;
        // The configured level, 3 and 1 go into the random feature build, which can change lv by
        // reference. That result becomes m_level, while the level field keeps its configured value
        // for saving.
        m_featureList = FeatureFactory.instance.buildRandomFeatures(ref lv, 3, this.featureLibrary, this.featureSubClassLibrary, 1);
        m_level = lv;
    }

    public override void update(float deltaTime)
    {
        var msm = GameWorldManager.instance;

        if (this.m_light != null)
        {
            // The light is on while any action runs or someone stands in the special place.
            if (this.onUseing || this.speciaPlace.userPlace.user != null)
            {
                this.m_light.gameObject.SetActive(true);
            }
            else
            {
                this.m_light.gameObject.SetActive(false);
            }

            if (this.m_light.isActiveAndEnabled)
            {
                // Ambient light is the world value, plus the main light value for indoor objects.
                // Example: start intensity 1.2, world 0.5 and main 0.3 indoors give 0.4; ambient
                // of 1.2 or more gives 0.
                float prlv = msm.worldLightValue;
                if (this.m_indoorLightFlag)
                    prlv += msm.mainLightValue;

                this.m_light.intensity = this.m_lightValue > prlv ? this.m_lightValue - prlv : 0;
            }
        }

        // Volume falloff runs every tick, even when the object has no light.
        this._audioDecay();
    }

    public void onGameTimeUpdate(float gameDeltaTime)
    {
        // The pack receives the time step before any handlers attached to this object.
        this.goodsPack.onGameTimeUpdate(gameDeltaTime);
        if (this.onGameTimeUpdateEvent != null)
        {
            this.onGameTimeUpdateEvent(gameDeltaTime);
        }
    }

    public void onMinuteChanged(int addMinute)
    {
        if (this.onMinuteChangedEvent != null)
        {
            this.onMinuteChangedEvent(addMinute);
        }
    }

    public void onHourChanged(int addHour)
    {
        if (this.onHourChangedEvent != null)
        {
            this.onHourChangedEvent(addHour);
        }
    }

    /// <summary>
    /// Items added while save data loads do not raise onAddItemEvent. An item with actions still
    /// makes current users refresh, through the manager when one is set.
    /// </summary>
    public void onAddItem(ItemGoods item, bool isLoadData)
    {
        if (this.onAddItemEvent != null && isLoadData == false)
            this.onAddItemEvent(item);
        if (item.haveAction())
        {
            if (this.manager != null)
            {
                this.m_manager.notifyUserOnActUpdated();
            }
            else
                this.notifyUserOnActUpdated();
        }
    }

    public void onRemoveItem(ItemGoods item)
    {
        // Captured before the event is raised, so the refresh decision uses the item's state at
        // the moment of removal.
        bool actSet = item.haveAction();
        if (this.onRemoveItemEvent != null)
            this.onRemoveItemEvent(item);
        if (actSet)
        {
            if (this.manager != null)
                this.m_manager.notifyUserOnActUpdated();
            else
                this.notifyUserOnActUpdated();
        }
    }

    public void onItemStateChanged(ItemGoods ig, List<Feature> oldFeatures, List<Feature> newFeatures)
    {
    }

    /// <summary>
    /// Takes effect immediately. Every player already using the object who now fails the condition
    /// has the action stopped with Compel and says the word if one is given. NPC users are
    /// unaffected.
    /// </summary>
    public void setUseCondition(int conditionId, string word = "")
    {
        this.useCondition = conditionId;
        this.useConditionWord = word;
        for (int i = this.m_userList.Count - 1; i >= 0; --i)
        {
            if (this.m_userList[i] is Player)
            {
                var player = this.m_userList[i] as Player;
                if (player.CheckCondition(conditionId) == false)
                {
                    player.actController.stopAction(ActionController.ActionEndType.Compel, true);
                    if (word != string.Empty)
                    {
                        player.sayRandomWord(word, 6);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing if actId is already in actPartList. Otherwise the part is added to the
    /// configuration, the runtime add record and the option list, and current users refresh,
    /// through the manager when one is set.
    /// </summary>
    public void addAction(string actId, int cond = 0, bool hardAct = false, string word = "", string consume = "", string consumeWord = "", double delayTime = 0)
    {
        foreach (var partA in this.actPartList)
        {
            if (partA.actionId == actId)
                return;
        }

        var part = new ActPart(actId, cond, hardAct, word, consume, consumeWord, delayTime);
        this.actPartList.Add(part);
        this.m_tempAddActPartList.Add(part);
        this.m_actOptionList.Add(new ActionOption(actId, this.m_manager != null ? this.m_manager : this, this, part));
        if (this.manager != null)
            this.m_manager.notifyUserOnActUpdated();
        else
            this.notifyUserOnActUpdated();
    }

    /// <summary>
    /// Removes the last part with this id, records the id, and refreshes users even when nothing
    /// matched.
    /// </summary>
    public void removeAction(string actId)
    {
        for (int i = this.actPartList.Count - 1; i >= 0; --i)
        {
            if (this.actPartList[i].actionId == actId)
            {
                this.actPartList.Remove(this.actPartList[i]);
                this.m_tempRemoveActList.Add(actId);
                // Removes the option at the same index, which relies on m_actOptionList keeping
                // the order of actPartList.
                this.m_actOptionList.RemoveAt(i);
                break;
            }
        }

        if (this.manager != null)
            this.m_manager.notifyUserOnActUpdated();
        else
            this.notifyUserOnActUpdated();
    }
    private void _onPackItemActChanged(ItemGoods ig)
    {
        if (this.m_manager != null)
            this.m_manager.notifyUserOnActUpdated();
        else
            this.notifyUserOnActUpdated();
    }
    public void onClearPack()
    {
    }

    /// <summary>
    /// Frees a place whose recorded user has since entered other goods, meaning their
    /// currentEnterGoods is neither this object nor its manager. The user is dropped from
    /// m_userList and waiting bookers are woken.
    /// </summary>
    private void _clearDirtyPlace(UserPlace pl)
    {
        if (pl.user == null) return;
        var par = this.manager == null ? this : this.manager;
        if (par == pl.user.currentEnterGoods)
            return;
        Debug.Log("Clear dirty place. /uID:" + this.uId + ", User:" + pl.user.name);
        this.m_userList.Remove(pl.user);
        pl.user = null;
        this.notifyUserOnPlaceEmpty();
    }
    /// <summary>
    /// Reserves a place for user and returns the world position to walk to. A member with no free
    /// own place defers to its manager. Special bookings get the special place's processPos.
    /// Otherwise the first free own place is taken, then the first free member place, each after
    /// clearing stale users. If none is free, the user waits at this object's position. A place
    /// starts at beginPos when it has a begin animation, otherwise at processPos.
    /// </summary>
    public override Vector3 bookPlace(Character user, bool special = false)
    {
        if (this.m_manager != null && this.haveLocalEmptyPlace == false)
            return this.m_manager.bookPlace(user, special);
        // Any current action ends before targetPlace is replaced.
        user.actController.stopAction(ActionController.ActionEndType.ActEnd, true);

        if (special)
        {
            if (this.speciaPlace.userPlace.bookList.Contains(user) == false)
                this.speciaPlace.userPlace.bookList.Add(user);
            user.targetPlace = this.speciaPlace.userPlace;
            // The special place always returns processPos, even if it has a begin animation.
            return (Vector3)this.speciaPlace.userPlace.processPos + transform.position;
        }

        foreach (var ownPlace in this.userPlaceList)
        {
            this._clearDirtyPlace(ownPlace);
            if (ownPlace.user == null)
            {
                if (ownPlace.bookList.Contains(user) == false)
                    ownPlace.bookList.Add(user);
                user.targetPlace = ownPlace;
                return ownPlace.beginAnim != CharacterAnimator.State.Null ? (Vector3)ownPlace.beginPos + transform.position : (Vector3)ownPlace.processPos + transform.position;
            }
        }

        foreach (var member in this.memberList)
        {
            foreach (var ownPlace in member.userPlaceList)
            {
                this._clearDirtyPlace(ownPlace);
                if (ownPlace.user == null)
                {
                    if (ownPlace.bookList.Contains(user) == false)
                        ownPlace.bookList.Add(user);
                    user.targetPlace = ownPlace;
                    return ownPlace.beginAnim != CharacterAnimator.State.Null ? (Vector3)ownPlace.beginPos + member.transform.position : (Vector3)ownPlace.processPos + member.transform.position;
                }
            }
        }
        if (this.m_wiatPlace.bookList.Contains(user) == false)
            this.m_wiatPlace.bookList.Add(user);
        user.targetPlace = this.m_wiatPlace;
        return transform.position;
    }

    public override bool enter(Character user, bool skipAnim = false)
    {
        // Only players are held to useCondition; the word is said only when it is set.
        if (user is Player)
        {
            var player = user as Player;
            if (player.CheckCondition(this.useCondition) == false)
            {
                if (this.useConditionWord != string.Empty)
                    player.sayRandomWord(this.useConditionWord, 6);
                return false;
            }
        }
        // A user who only reached the waiting place is not entered. If nothing is available to
        // them they hear the no-action text; otherwise onGoodsEngaged is called. Either way the
        // method returns false.
        if (user.targetPlace.tag == true)
        {
            if (this.haveAction(user) == false)
            {
                this._onNoActDesc(user);
                return false;
            }

            user.onGoodsEngaged(this);
            return false;
        }
        // Permission is checked against this object's owner list before any manager routing.
        // Refused users also drop their booking.
        if (this.permission(user) == false)
        {
            this._onNoActDesc(user);
            user.cancelBook();
            return false;
        }

        // A member hands entering to its manager, which runs the checks above again with its own
        // settings.
        if (this.m_manager != null)
            return this.m_manager.enter(user, skipAnim);

        if (this.m_userList.Contains(user))
        {
            user.cancelBook();
            return false;
        }
        // Someone else took the place between booking and arrival.
        if (user.targetPlace.user != null)
        {
            user.onGoodsEngaged(this);
            return false;
        }
        var prviousPlace = user.targetPlace;
        var useFacingRight = this.speciaPlace.useFacingRight;
        // The special place is not added to m_userList, and its facing comes from speciaPlace
        // rather than from the place's goods.
        if (prviousPlace != this.speciaPlace.userPlace)
        {
            this.m_userList.Add(user);
            useFacingRight = prviousPlace.goods.useFacingRight;
        }
        prviousPlace.bookList.Remove(user);
        prviousPlace.user = user;
        user.currentEnterGoods = this;
        // Sort layer and sit-front come from the goods that owns the place, which may be a member
        // rather than this manager.
        prviousPlace.goods.setCharacterSortingLayer(user, prviousPlace.goods.useSitFront);

        // Without a begin animation, or when skipAnim is set, processing starts at once. Otherwise
        // _onUserEnter runs from the animation-ended callback. A negative x scale on the owning
        // object inverts the facing, so useFacingRight true then plays facing left.
        if (user.targetPlace.beginAnim == CharacterAnimator.State.Null || skipAnim)
        {
            this._onUserEnter(user);
        }
        else
        {
            user.animator.registerOnAnimEnded(this._onActBeginAnimEnded);
            user.playAnim(prviousPlace.beginAnim, prviousPlace.beginAnimOffset, prviousPlace.goods.transform.localScale.x < 0 ? !useFacingRight : useFacingRight, false);
        }
        // Everyone else who booked this place is told it is taken, and its book list is cleared.
        this.notifyUserOnPlaceEngaged(prviousPlace);
        return true;
    }

    /// <summary>
    /// A member forwards to its manager. Releasing the begin callback first keeps a user who leaves
    /// during the entry animation from getting _onUserEnter afterwards. With an end animation,
    /// _onUserLeave waits for _onActEndAnimEnded.
    /// </summary>
    public override void leave(Character user)
    {
        if (this.m_manager != null)
        {
            this.m_manager.leave(user);
            return;
        }

        user.animator.releaseOnAnimEnded(this._onActBeginAnimEnded);

        var userPlace = this.findPlace(user);
        if (userPlace != null)
        {
            var useFacingRight = this.speciaPlace.useFacingRight;
            if (userPlace != this.speciaPlace.userPlace)
            {
                useFacingRight = userPlace.goods.useFacingRight;
            }
            if (userPlace.endAnim == CharacterAnimator.State.Null)
            {
                this._onUserLeave(user);
            }
            else
            {
                user.animator.registerOnAnimEnded(this._onActEndAnimEnded);
                user.playAnim(userPlace.endAnim, userPlace.endAnimOffset, userPlace.goods.transform.localScale.x < 0 ? !useFacingRight : useFacingRight, false);
            }
        }
        else
            Debug.LogError("on Leave :" + user.name);
    }

    /// <summary>
    /// Searches own places, then member places, then the special place. A member delegates the
    /// search to its manager.
    /// </summary>
    public UserPlace findPlace(Character user)
    {
        if (this.m_manager != null)
        {
            return this.m_manager.findPlace(user);
        }
        foreach (var ownPlace in this.userPlaceList)
        {
            if (ownPlace.user == user)
                return ownPlace;
        }
        foreach (var member in this.memberList)
        {
            foreach (var ownPlace in member.userPlaceList)
            {
                if (ownPlace.user == user)
                    return ownPlace;
            }
        }
        if (this.speciaPlace.userPlace.user == user)
            return this.speciaPlace.userPlace;
        return null;
    }

    private void _onActBeginAnimEnded(AnimState anim, Character user)
    {
        user.animator.releaseOnAnimEnded(this._onActBeginAnimEnded);
        // _onUserEnter reads targetPlace and then clears it, so it runs only while targetPlace is
        // still set.
        if (user.targetPlace != null)
        {
            this._onUserEnter(user);
        }
    }

    private void _onActEndAnimEnded(AnimState anim, Character user)
    {
        user.animator.releaseOnAnimEnded(this._onActEndAnimEnded);
        this._onUserLeave(user);
    }

    /// <summary>
    /// Plays the process animation at the target place, clears targetPlace and hands the user to
    /// onEnterGoods. A player with nothing available hears the no-action text and stops before
    /// onEnterEvent; NPCs always enter.
    /// </summary>
    protected void _onUserEnter(Character user)
    {
        var useFacingRight = this.speciaPlace.useFacingRight;
        if (user.targetPlace != this.speciaPlace.userPlace)
        {
            useFacingRight = user.targetPlace.goods.useFacingRight;
        }

        user.playAnim(user.targetPlace.processAnim, user.targetPlace.processAnimOffset, user.targetPlace.goods.transform.localScale.x < 0 ? !useFacingRight : useFacingRight, false);
        // Cleared only after the lines above have used it for position and facing.
        user.targetPlace = null;

        if (user is Npc)
        {
            user.onEnterGoods(this);
        }
        else
        {
            if (this.haveAction(user) == false)
            {
                this._onNoActDesc(user);
                return;
            }

            user.onEnterGoods(this);
        }

        if (this.onEnterEvent != null)
            this.onEnterEvent(user);
    }

    /// <summary>
    /// If any onLeaveEvent handler is attached, it replaces the default cleanup completely. Without
    /// its own cleanup, the place stays occupied and the user stays listed.
    /// </summary>
    protected void _onUserLeave(Character user)
    {
        if (this.onLeaveEvent != null)
            this.onLeaveEvent(user);
        else
        {
            user.currentEnterGoods = null;
            user.idle();
            this.resetCharacterSortingLayer(user);
            this.m_userList.Remove(user);
            // findPlace locates the place by its user, so this must run before anything else
            // clears place.user.
            this.findPlace(user).user = null;
            this.notifyUserOnPlaceEmpty();
            user.onLeaveGoods(this);
        }
    }

    /// <summary>
    /// Users who entered through members are listed on the manager, which is why callers notify the
    /// manager when one is set.
    /// </summary>
    public void notifyUserOnActUpdated()
    {
        for (int i = this.m_userList.Count - 1; i >= 0; --i)
        {
            this.m_userList[i].onUsedGoodsActUpdate(this);
        }
    }

    public void notifyUserOnPlaceEngaged(UserPlace place)
    {
        // The book list is copied and cleared before notifying. Callbacks that book again
        // therefore add to a fresh list that is neither iterated nor wiped here.
        var list = new List<Character>();
        list.AddRange(place.bookList);
        place.bookList.Clear();
        foreach (var item in list)
        {
            item.onBookPlaceEngaged(this);
        }
    }

    /// <summary>
    /// Collects waiting and place bookers across the manager and all members, clears those lists,
    /// and then tells each booker to retry. Special-place bookers are not included.
    /// </summary>
    public void notifyUserOnPlaceEmpty()
    {
        if (this.m_manager != null)
        {
            this.m_manager.notifyUserOnPlaceEmpty();
            return;
        }
        var list = new List<Character>();
        list.AddRange(this.m_wiatPlace.bookList);
        this.m_wiatPlace.bookList.Clear();
        foreach (var place in this.userPlaceList)
        {
            list.AddRange(place.bookList);
            place.bookList.Clear();
        }
        foreach (var member in this.memberList)
        {
            list.AddRange(member.m_wiatPlace.bookList);
            member.m_wiatPlace.bookList.Clear();
            foreach (var place in member.userPlaceList)
            {
                list.AddRange(place.bookList);
                place.bookList.Clear();
            }
        }
        foreach (var item in list)
        {
            item.onBookPlaceEmpty(this);
        }
    }

    private void _onNoActDesc(Character user)
    {
        // The language enum's integer value indexes noActDesc. For example, language 1 needs at
        // least two entries; otherwise nothing is said.
        int lan = (int)MainGame.instance.language;
        if (this.noActDesc.Count > lan)
            user.say(this.noActDesc[lan], 0);
    }

    /// <summary>
    /// Duplicate pushes are ignored. The list that changes is the manager's when one is set.
    /// </summary>
    public void pushActByNpc(ICharacterUseable npc)
    {
        var par = m_manager != null ? m_manager : this;
        if (par.m_pushActNpcList.Contains(npc) == false)
            par.m_pushActNpcList.Add(npc);
    }

    public void stopPushActByNpc(ICharacterUseable npc)
    {
        var par = m_manager != null ? m_manager : this;
        if (par.m_pushActNpcList.Contains(npc) == true)
            par.m_pushActNpcList.Remove(npc);
    }

    /// <summary>
    /// The action is counted before the event and audio run, so onUseing is already true here and
    /// clip 0 plays on every start. The word queue is reset, and a hard act queues its unusable
    /// word for later saying.
    /// </summary>
    public virtual void onActionStart(Character user, Action act)
    {
        m_onUsedCount++;
        if (this.onActStartEvent != null)
            this.onActStartEvent(act, user);
        if (this.m_audioPlayer != null)
        {
            if (this.onUseing)
            {
                this.m_audioPlayer.playAudio(0);
            }
        }


        user.clearRandomWordQueue();
        if (act.checker.unusableHardAct == true)
        {
            user.addRandomWordQueue(act.checker.unusableWord);
        }
    }

    public virtual void onActionDoing(Character user, Action act)
    {
        if (this.onActDoingEvent != null)
            this.onActDoingEvent(act, user);
    }

    /// <summary>
    /// Once the count falls to zero, clip 1 plays, or the audio stops when playAudio(1) returns
    /// false.
    /// </summary>
    public virtual void onActionEnd(Character user, Action act, ActionController.ActionEndType endType)
    {
        m_onUsedCount--;
        if (this.onActEndedEvent != null)
            this.onActEndedEvent(act, user);
        if (this.m_audioPlayer != null)
        {
            if (!this.onUseing)
            {
                if (!this.m_audioPlayer.playAudio(1))
                {
                    this.m_audioPlayer.stopAudio();
                }
            }
        }
    }

    /// <summary>
    /// Says from the queue built in onActionStart, with arguments 6 and 1; onActionHardDoing uses 6
    /// and 0.08.
    /// </summary>
    public void onActionConditionFailed(Character user, Action act)
    {
        user.sayWordWithRandomWordQueue(6, 1);
    }

    public void onActionHardDoing(Character user, Action act)
    {
        user.sayWordWithRandomWordQueue(6, 0.08);
    }

    /// <summary>
    /// Refuses an id that is already present. The level moves by the feature's level, downward for
    /// negative features; for example, level 4 plus a negative level-2 feature gives 2.
    /// </summary>
    public virtual bool addFeature(string featureId, int lv)
    {
        foreach (var feature in this.m_featureList)
        {
            if (feature.id == featureId)
                return false;
        }
        var feat = new Feature(featureId, lv);
        if (feat != null)
        {
            this.m_featureList.Add(feat);
            this.m_level += feat.negative ? -feat.level : feat.level;
            return true;
        }
        return false;
    }

    public virtual bool removeFeature(string featureId)
    {
        for (int i = this.m_featureList.Count - 1; i >= 0; --i)
        {
            var feature = this.m_featureList[i];
            if (feature.id == featureId)
            {
                this.m_featureList.RemoveAt(i);

                // The level change made when the feature was added is undone, so removing a
                // negative feature raises the level by its own level.
                this.m_level -= feature.negative ? -feature.level : feature.level;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds from zero, so the level becomes the signed sum of the given features alone. Unlike
    /// _onInit, it does not start from the level field.
    /// </summary>
    public void reloadFeatureData(Dictionary<string, int> featureIdDict)
    {
        this.m_level = 0;
        this.m_featureList.Clear();
        foreach (var kvp in featureIdDict)
        {
            this.addFeature(kvp.Key, kvp.Value);
        }
    }

    /// <summary>
    /// Recurses into members, and through them into their own members.
    /// </summary>
    public bool haveActionClass(int classId)
    {
        foreach (var act in this.m_actOptionList)
        {
            if (act.classId == classId)
                return true;
        }
        foreach (var goods in this.m_memberList)
        {
            if (goods.haveActionClass(classId))
                return true;
        }
        return false;
    }

    /// <summary>
    /// checkPack applies only to this object's own pack; members are searched without their packs.
    /// </summary>
    public bool haveAction(string actId, bool checkPack = false)
    {
        foreach (var act in this.actPartList)
        {
            if (act.actionId == actId)
                return true;
        }
        if (checkPack && this.goodsPack.haveAction(actId))
            return true;
        foreach (var goods in this.m_memberList)
        {
            if (goods.haveAction(actId))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Decides whether a user has anything to do here. Store objects always qualify, except a
    /// staffed Shop or SellShop whose special place is empty. Otherwise the checks are any usable
    /// own option; then, for players only, make classes, userPackActionEnabled or a usable
    /// NPC-pushed option; then pack actions when enabled; then members recursively.
    /// </summary>
    public bool haveAction(Character user)
    {
        if (this.storeType != StoreType.Null)
        {
            if (this.storeType == StoreType.SellShop || this.storeType == StoreType.Shop)
            {
                if (this.speciaPlace.unmanned == false && this.speciaPlace.userPlace.user == null)
                    return false;
            }
            return true;
        }
        foreach (var opt in this.m_actOptionList)
        {
            if (user.canAct(opt))
            {
                return true;
            }
        }

        if (user is Player)
        {
            if (this.itemMakeClassList.Count > 0)
                return true;
            if (this.userPackActionEnabled)
                return true;
            if (this.m_pushActNpcList.Count > 0)
            {
                foreach (var ca in this.m_pushActNpcList)
                {
                    foreach (var opt in ca.actOptions)
                    {
                        if (user.canAct(opt))
                            return true;
                    }
                }
            }
        }

        if (this.packActionEnabled && this.goodsPack.haveAction())
            return true;
        foreach (var goods in this.m_memberList)
        {
            if (goods.haveAction(user))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first match among own options, then among direct members' options, or null.
    /// </summary>
    public ActionOption getActOpt(string actId)
    {
        foreach (var act in this.m_actOptionList)
        {
            if (act.actionId == actId)
                return act;
        }
        foreach (var goods in this.m_memberList)
        {
            foreach (var act in goods.m_actOptionList)
            {
                if (act.actionId == actId)
                    return act;
            }
        }
        return null;
    }

    /// <summary>
    /// Rebuilds user.actEnabledDict_Goods and returns one option per action id. The first source
    /// wins, in this order: own options, member options, pack options, NPC-pushed options. For a
    /// player, an option must pass canAct and then its checker, or be a hard act. Every canAct
    /// option is recorded with its flag, even when an earlier option with the same id is kept. NPCs
    /// skip the checker and always get true.
    /// </summary>
    public List<ActionOption> getEnabledActOptList(Character user, bool packItems = true)
    {
        // Cleared first, so afterwards the dictionary reflects only this object and its sources.
        user.actEnabledDict_Goods.Clear();

        var actOptDict = new Dictionary<string, ActionOption>();
        if (user is Player)
        {
            var player = user as Player;
            foreach (var act in this.m_actOptionList)
            {
                if (user.canAct(act))
                {
                    // check(null) tests the player's conditions. A hard act stays listed even when
                    // that test fails.
                    bool able = act.checker.check(null) || act.checker.unusableHardAct;
                    user.actEnabledDict_Goods[act] = able;
                    if (able)
                    {
                        if (!actOptDict.ContainsKey(act.actionId))
                        {
                            actOptDict[act.actionId] = act;
                        }
                    }
                }
            }
            foreach (var goods in this.m_memberList)
            {
                foreach (var act in goods.m_actOptionList)
                {
                    if (user.canAct(act))
                    {
                        bool able = act.checker.check(null) || act.checker.unusableHardAct;
                        user.actEnabledDict_Goods[act] = able;
                        if (able)
                        {
                            if (!actOptDict.ContainsKey(act.actionId))
                            {
                                actOptDict[act.actionId] = act;
                            }
                        }
                    }
                }
            }
            // Pack options are included only when the caller asks for them and pack actions are
            // enabled on this object.
            if (packItems && this.packActionEnabled)
            {
                foreach (var opt in this.goodsPack.getActOpts())
                {
                    if (user.canAct(opt))
                    {
                        bool able = opt.checker.check(null) || opt.checker.unusableHardAct;
                        user.actEnabledDict_Goods[opt] = able;
                        if (able)
                        {
                            if (!actOptDict.ContainsKey(opt.actionId))
                            {
                                actOptDict[opt.actionId] = opt;
                            }
                        }
                    }
                }
            }
            if (this.itemMakeClassList.Count > 0)
            {
                foreach (var m in this.itemMakeClassList)
                {
                    if (player.haveItemFormulaClass(m.makeClassName) && 
                        (m.itemFormulaIdList.Count == 0 || m.itemFormulaIdList.Intersect(player.subInfo.itemFormulaList).Count() > 0))
                        break; 
                }
            }
            if (this.m_pushActNpcList.Count > 0)
            {
                foreach (var ca in this.m_pushActNpcList)
                {
                    foreach (var opt in ca.actOptions)
                    {
                        if (user.canAct(opt))
                        {
                            bool able = opt.checker.check(null) || opt.checker.unusableHardAct;
                            user.actEnabledDict_Goods[opt] = able;
                            if (able)
                            {
                                if (!actOptDict.ContainsKey(opt.actionId))
                                {
                                    actOptDict[opt.actionId] = opt;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            foreach (var act in this.m_actOptionList)
            {
                if (user.canAct(act))
                {
                    user.actEnabledDict_Goods[act] = true;
                    if (!actOptDict.ContainsKey(act.actionId))
                    {
                        actOptDict[act.actionId] = act;
                    }
                }
            }
            foreach (var goods in this.m_memberList)
            {
                foreach (var act in goods.m_actOptionList)
                {
                    if (user.canAct(act))
                    {
                        user.actEnabledDict_Goods[act] = true;
                        if (!actOptDict.ContainsKey(act.actionId))
                        {
                            actOptDict[act.actionId] = act;
                        }
                    }
                }
            }
            if (packItems && this.packActionEnabled)
            {
                foreach (var opt in this.goodsPack.getActOpts())
                {
                    if (user.canAct(opt))
                    {
                        user.actEnabledDict_Goods[opt] = true;
                        if (!actOptDict.ContainsKey(opt.actionId))
                        {
                            actOptDict[opt.actionId] = opt;
                        }
                    }
                }
            }
            if (this.m_pushActNpcList.Count > 0)
            {
                foreach (var ca in this.m_pushActNpcList)
                {
                    foreach (var opt in ca.actOptions)
                    {
                        if (user.canAct(opt))
                        {
                            user.actEnabledDict_Goods[opt] = true;
                            if (!actOptDict.ContainsKey(opt.actionId))
                            {
                                actOptDict[opt.actionId] = opt;
                            }
                        }
                    }
                }
            }
        }
        return new List<ActionOption>(actOptDict.Values);
    }

    /// <summary>
    /// Keeps the first option for each classId, in the order getEnabledActOptList returns them. A
    /// class with several enabled actions therefore maps to just one of them.
    /// </summary>
    public Dictionary<int, ActionOption> getEnabledActDictWithClass(Character user, bool packItems = true)
    {
        var result = new Dictionary<int, ActionOption>();
        var actList = this.getEnabledActOptList(user, packItems);
        foreach (var act in actList)
        {
            int classId = act.classId;
            if (!result.ContainsKey(classId))
            {
                result[classId] = act;
            }
        }
        return result;
    }

    protected override void _onMouseDown(Vector3 pos)
    {
        this.m_onMouseDown = true;
    }

    /// <summary>
    /// A click counts only when the press and the release both reach this object, and only on a
    /// GameSceneStage. The player drops all actions and walks to a booked place, halting and
    /// cancelling again if moveTo returns -1.
    /// </summary>
    protected override void _onMouseUp(Vector3 pos)
    {
        if (this.m_onMouseDown == true)
        {
            this.m_onMouseDown = false;
            var msm = MainGame.instance;
            if (msm != null && (msm.currentStage as GameSceneStage) != null)
            {
                var player = GameWorld.Player;
                if (player.canDoAct)
                {
                    player.cancelAllAct();
                    if (player.moveTo((Vector2)this.bookPlace(player), null) == -1)
                    {
                        player.halt();
                        player.cancelAllAct();
                    }
                }
            }
        }
    }

    protected override void _onMouseDrag(Vector3 pos)
    {
    }

    /// <summary>
    /// Linear falloff by distance from the player: full volume below audio_rangeMin, silence at
    /// audio_rangeMax or beyond. Example: min 2, max 10 and distance 6 give 1 - 4/8 = 0.5.
    /// </summary>
    private void _audioDecay()
    {
        if (this.m_audioPlayer == null)
            return;
        var gwm = GameWorldManager.instance;
        var distance = this.getDistance(gwm.player);
        if (distance < gwm.system.audio_rangeMin)
        {
            m_audioPlayer.volumeRate = 1;
        }
        else if (distance >= gwm.system.audio_rangeMax)
        {
            m_audioPlayer.volumeRate = 0;
        }
        else
        {
            m_audioPlayer.volumeRate =
                1 - (distance - gwm.system.audio_rangeMin) / (gwm.system.audio_rangeMax - gwm.system.audio_rangeMin);
        }
    }
    
    /// <summary>
    /// Builds chunk 1 from fields wrapped in pairs of marker characters. On load, each field is
    /// read between the first and last occurrence of its marker, so no value may contain any marker
    /// character. Example: owners 3 and 5, a manager, group 2 and index 0 start as
    /// ||||{3,5,{}1}&lt;2&lt;&gt;0&gt;.
    /// </summary>
    string _saveDataChunk1()
    {
        string tag = "||||";// chunk1
        tag += "{";
        foreach (var id in this.ownerIdList)
        {
            tag += id + ",";
        }
        tag += "{";
        tag += "}" + (this.isManager ? "1" : "0") + "}";
        tag += "<" + this.groupId + "<";
        tag += ">" + this.index + ">";
        tag += "$";
        foreach (var item in this.itemInitList)
        {
            tag += item.itemId + "," + item.level.ToString() + ";";
        }
        tag += "$";
        tag += "`";
        foreach (var sc in this.goodsPack.storeClassList)
        {
            tag += sc.ToString() + ",";
        }
        tag += "`";
        tag += "#" + this.speciaPlace.userId.ToString() + "#";
        tag += "=" + ((int)this.storeType).ToString() + "=";
        tag += "[" + this.speciaActName + "[";
        tag += "]" + this.speciaBtnName + "]";
        tag += "&";
        foreach (var part in this.actPartList)
        {
            // Empty texts are written as null so that a comma split keeps seven entries. hardAct
            // is written as True or False for bool.Parse.
            tag += part.actionId + "," + part.condition.ToString() + "," + part.hardAct.ToString() + "," +
                   (part.word == string.Empty ? "null" : part.word) + "," +
                   (part.consume == string.Empty ? "null" : part.consume) + "," +
                   (part.consumeWord == string.Empty ? "null" : part.consumeWord) + "," +
                   part.delayTime.ToString() + ";";
        }
        tag += "&";
        // The controller group is appended only when a LightController is present; loading reads
        // it back under the same check.
        if (this.m_haveLightController)
        {
            LightController lc = this.transform.GetComponentInChildren<Light>().GetComponent<LightController>();
            tag += "@" + lc.groupId + "@";
        }
        return tag;
    }

    /// <summary>
    /// Each field is read between the first and last occurrence of its marker. A missing marker, or
    /// two adjacent occurrences, leaves the field unchanged, so an empty owner list in the data
    /// keeps whatever list is already configured.
    /// </summary>
    void _loadDataChunk1(string data)
    {
        string id = string.Empty;
        int beg0 = data.IndexOf('{') + 1;
        int end0 = data.LastIndexOf('{');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.ownerIdList.Clear();
            string[] idArray = id.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in idArray)
            {
                this.ownerIdList.Add(System.Convert.ToInt32(s));
            }
        }
        beg0 = data.IndexOf('}') + 1;
        end0 = data.LastIndexOf('}');
        if (beg0 > -1 && end0 > beg0)
        {
            int isMg = System.Convert.ToInt32(data.Substring(beg0, end0 - beg0));
            this.isManager = isMg == 1 ? true : false;
        }
        beg0 = data.IndexOf('<') + 1;
        end0 = data.LastIndexOf('<');
        if (beg0 > -1 && end0 > beg0)
        {
            this.groupId = System.Convert.ToInt32(data.Substring(beg0, end0 - beg0));
        }
        beg0 = data.IndexOf('>') + 1;
        end0 = data.LastIndexOf('>');
        if (beg0 > -1 && end0 > beg0)
        {
            this.index = System.Convert.ToInt32(data.Substring(beg0, end0 - beg0));
        }
        beg0 = data.IndexOf('$') + 1;
        end0 = data.LastIndexOf('$');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.itemInitList.Clear();
            string[] idArray = id.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in idArray)
            {
                string[] intData = s.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                // Each entry is itemId,level, and the level must parse as an int.
                this.itemInitList.Add(new ItemInitData(intData[0], int.Parse(intData[1])));
            }
        }
        beg0 = data.IndexOf('`') + 1;
        end0 = data.LastIndexOf('`');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.goodsPack.storeClassList.Clear();
            string[] idArray = id.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in idArray)
            {
                this.goodsPack.storeClassList.Add(System.Convert.ToInt32(s));
            }
        }
        beg0 = data.IndexOf('#') + 1;
        end0 = data.LastIndexOf('#');
        if (beg0 > -1 && end0 > beg0)
        {
            this.speciaPlace.userId = System.Convert.ToInt32(data.Substring(beg0, end0 - beg0));
        }
        beg0 = data.IndexOf('=') + 1;
        end0 = data.LastIndexOf('=');
        if (beg0 > -1 && end0 > beg0)
        {
            this.storeType = (StoreType)System.Convert.ToInt32(data.Substring(beg0, end0 - beg0));
        }
        beg0 = data.IndexOf('[') + 1;
        end0 = data.LastIndexOf('[');
        if (beg0 > -1 && end0 > beg0)
        {
            this.speciaActName = data.Substring(beg0, end0 - beg0);
        }
        beg0 = data.IndexOf(']') + 1;
        end0 = data.LastIndexOf(']');
        if (beg0 > -1 && end0 > beg0)
        {
            this.speciaBtnName = data.Substring(beg0, end0 - beg0);
        }
        beg0 = data.IndexOf('&') + 1;
        end0 = data.LastIndexOf('&');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.actPartList.Clear();
            string[] idArray = id.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            // 行为List加载
            foreach (string s in idArray)
            {
                var strs = s.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                // Entries without exactly seven values are skipped with a warning. Empty entries
                // are removed by the split, so a blank value also leaves the count short.
                if (strs.Length == 7)
                {
                    this.actPartList.Add(
                        new ActPart(strs[0], int.Parse(strs[1]), bool.Parse(strs[2]), (strs[3] == "null" ? string.Empty : strs[3])
                        , (strs[4] == "null" ? string.Empty : strs[4]), (strs[5] == "null" ? string.Empty : strs[5]), double.Parse(strs[6])));
                }
                else
                {
                    Debug.LogWarning("物件行为配置有误! :" + this.locatedScene.name + "/" + this.name);
                }
            }
        }
        if (this.m_haveLightController)
        {
            // _onInit sets m_light to null when a LightController is present, so the child light
            // is looked up again here.
            LightController lc = this.transform.GetComponentInChildren<Light>().GetComponent<LightController>();
            beg0 = data.IndexOf('@') + 1;
            end0 = data.LastIndexOf('@');
            if (beg0 > -1 && end0 > beg0)
            {
                lc.groupId = System.Convert.ToInt32(data.Substring(beg0, end0 - beg0));
            }
        }
    }

    /// <summary>
    /// Builds chunk 2 with the same marker scheme. Each make class is written as name;ids,| with
    /// null standing for an empty name or empty id list. For example, class A with formulas f1 and
    /// f2 becomes A;f1,f2,|.
    /// </summary>
    string _saveDataChunk2()
    {
        string data = "||||";
        // An empty make action name is saved as null and restored to empty on load.
        data += "{" + (this.itemMakeActName == string.Empty ? "null" : this.itemMakeActName) + "{";
        data += "}";
        foreach (var mc in this.itemMakeClassList)
        {
            data += (mc.makeClassName == string.Empty ? "null" : mc.makeClassName) + ";";
            if (mc.itemFormulaIdList.Count > 0)
            {
                foreach (var mid in mc.itemFormulaIdList)
                {
                    data += mid + ",";
                }
            }
            else
                data += "null";
            data += "|";
        }
        data += "}";

        data += "<" + this.useCondition.ToString() + "<";
        data += ">" + this.useConditionWord + ">";
        data += "$" + this.level.ToString() + "$";
        data += "`";
        foreach (var lib in this.featureLibrary)
        {
            data += lib.ToString() + ",";
        }
        data += "`";
        data += "#";
        foreach (var sclib in this.featureSubClassLibrary)
        {
            // Empty subclass names are left out, so the loaded list never contains blanks.
            if (sclib != string.Empty)
                data += sclib + ",";
        }
        data += "#";
        // Booleans are written as True or False for bool.Parse on load.
        data += "[" + this.packActionEnabled.ToString() + "[";
        data += "]" + ((int)this.interactType).ToString() + "]";
        data += "&" + this.packStoreEnabled.ToString() + "&";
        return data;
    }

    void _loadDataChunk2(string data)
    {
        string id = string.Empty;
        int beg0 = data.IndexOf('{') + 1;
        int end0 = data.LastIndexOf('{');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            // The literal null restores an empty name.
            this.itemMakeActName = id == "null" ? string.Empty : id;
        }
        beg0 = data.IndexOf('}') + 1;
        end0 = data.LastIndexOf('}');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.itemMakeClassList.Clear();
            string[] idArray = id.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string mid in idArray)
            {
                var mstrs = mid.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                // A class saved with the name null is dropped. A formula list saved as null
                // becomes an empty list.
                if (mstrs[0] != "null")
                {
                    this.itemMakeClassList.Add(new ItemMakeFormulaMask(mstrs[0], mstrs[1] == "null" ? null : mstrs[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)));
                }
            }
        }
        beg0 = data.IndexOf('<') + 1;
        end0 = data.LastIndexOf('<');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.useCondition = int.Parse(id);
        }
        beg0 = data.IndexOf('>') + 1;
        end0 = data.LastIndexOf('>');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.useConditionWord = id;
        }
        beg0 = data.IndexOf('$') + 1;
        end0 = data.LastIndexOf('$');
        if (beg0 > -1 && end0 > beg0)
        {
            id = data.Substring(beg0, end0 - beg0);
            this.level = int.Parse(id);
        }
        beg0 = data.IndexOf('`') + 1;
        end0 = data.LastIndexOf('`');
        if (beg0 > -1 && end0 > beg0)
        {
            this.featureLibrary.Clear();
            id = data.Substring(beg0, end0 - beg0);
            string[] array = id.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in array)
            {
                this.featureLibrary.Add(int.Parse(s));
            }
        }
        beg0 = data.IndexOf('#') + 1;
        end0 = data.LastIndexOf('#');
        if (beg0 > -1 && end0 > beg0)
        {
            this.featureSubClassLibrary.Clear();
            id = data.Substring(beg0, end0 - beg0);
            string[] array = id.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in array)
            {
                this.featureSubClassLibrary.Add(s);
            }
        }
        beg0 = data.IndexOf('[') + 1;
        end0 = data.LastIndexOf('[');
        if (beg0 > -1 && end0 > beg0)
        {
            this.packActionEnabled = bool.Parse(data.Substring(beg0, end0 - beg0));
        }
        beg0 = data.IndexOf(']') + 1;
        end0 = data.LastIndexOf(']');
        if (beg0 > -1 && end0 > beg0)
        {
            // The saved integer is cast back to the enum, so it depends on the member order.
            this.interactType = (InteractPriorityType)(int.Parse(data.Substring(beg0, end0 - beg0)));
        }
        beg0 = data.IndexOf('&') + 1;
        end0 = data.LastIndexOf('&');
        if (beg0 > -1 && end0 > beg0)
        {
            this.packStoreEnabled = bool.Parse(data.Substring(beg0, end0 - beg0));
        }
    }

    /// <summary>
    /// Appends chunk 1 and then chunk 2, each starting with ||||, to whatever the tag already
    /// holds, and then lets handlers extend it.
    /// </summary>
    protected override void _onSave(ref BaseData bd)
    {
        bd.tag += this._saveDataChunk1();
        bd.tag += this._saveDataChunk2();
        if (this.onSaveEvent != null)
            this.onSaveEvent(ref bd);
    }

    protected override void _onLoad(BaseData bd)
    {
        // Nothing is loaded in scene maker mode, not even the position change below.
        if (GameWorldManager.instance.SceneMakerMode == true)
            return;

        var pos = this.transform.position;
        // z is lowered by 0.1 on every load, before the data is parsed.
        pos.z -= 0.1f;
        this.transform.position = pos;

        // After empty parts are removed, the first part is parsed as chunk 1 and the second as
        // chunk 2. Any text the tag held before the first |||| would therefore shift both chunks.
        string[] datas = bd.tag.Split(new string[] { "||||" }, System.StringSplitOptions.RemoveEmptyEntries);
        this._loadDataChunk1(datas[0]);
        this._loadDataChunk2(datas[1]);

        if (this.onLoadEvent != null)
            this.onLoadEvent(bd);
    }

    /// <summary>
    /// Gives the pack the component's own transform through the owner interface.
    /// </summary>
    Transform IGoodsPackOwner.transform { get { return this.transform; } }
    /// <summary>
    /// Item id and level pair, saved in chunk 1 as id,level; entries.
    /// </summary>
    [System.Serializable]
    public class ItemInitData
    {
        public string itemId;
        public int level;
        public ItemInitData(string id, int lv)
        {
            this.itemId = id;
            this.level = lv;
        }
    }

    /// <summary>
    /// Make class name with optional formula ids. A null array leaves the list empty, which is how
    /// a saved null is restored.
    /// </summary>
    [System.Serializable]
    public class ItemMakeFormulaMask
    {
        public string makeClassName = string.Empty;
        public List<string> itemFormulaIdList = new List<string>();
        public ItemMakeFormulaMask(string className, string[] formulaIdArray)
        {
            this.makeClassName = className;
            this.itemFormulaIdList.Clear();
            if(formulaIdArray != null)
                this.itemFormulaIdList.AddRange(formulaIdArray);
        }
    }
}
