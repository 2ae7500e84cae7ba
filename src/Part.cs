/*
 * Base behaviour for objects placed in a scene. It carries the part's ids and type, offers virtual
 * hooks that subclasses override for use, access and per-frame update, and relays mouse input to
 * both a subclass hook and registered listeners. loadData applies name, layer and transform from a
 * BaseData record or a binary stream, then calls the matching _onLoad overload, then _init. _init
 * prepares any RepeatSprite, gives child SpriteRenderers the LightSprite material and finally
 * calls _onInit, so subclasses see loaded data by the time _onInit runs. Saving mirrors this
 * through saveData and the _onSave overloads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using GameLogic;

public class Part : MonoBehaviour
{
    /// <summary>
    /// Plain record of one part's identity and transform. load and save read and write its fields
    /// one by one in the same fixed order.
    /// </summary>
    public class BaseData
    {
        public string tag = string.Empty;
        public int partId;
        public int uId;
        public string objName;
        public int layer;
        public Vector3 position;
        public Vector3 scale;
        public Quaternion rotation;

        public BaseData() { }

        /// <summary>
        /// MapEditor 写入
        /// </summary>
        /// <param name="br"></param>
        public void load(BinaryReader br)
        {
            partId = br.ReadInt32();
            uId = br.ReadInt32();
            objName = br.ReadString();
            tag = br.ReadString();
            layer = br.ReadInt32();
            position.x = br.ReadSingle();
            position.y = br.ReadSingle();
            position.z = br.ReadSingle();
            scale.x = br.ReadSingle();
            scale.y = br.ReadSingle();
            scale.z = br.ReadSingle();
            // Rotation is stored here as x, y, z, w, while the stream form used by Part.loadData
            // and saveData puts w first, so the two layouts are not interchangeable.
            rotation.x = br.ReadSingle();
            rotation.y = br.ReadSingle();
            rotation.z = br.ReadSingle();
            rotation.w = br.ReadSingle();
        }

        public void save(BinaryWriter bw)
        {
            bw.Write(partId);
            bw.Write(uId);
            bw.Write(objName);
            bw.Write(tag);
            bw.Write(layer);
            bw.Write(position.x);
            bw.Write(position.y);
            bw.Write(position.z);
            bw.Write(scale.x);
            bw.Write(scale.y);
            bw.Write(scale.z);
            bw.Write(rotation.x);
            bw.Write(rotation.y);
            bw.Write(rotation.z);
            bw.Write(rotation.w);
        }
    }

    /// <summary>
    /// ID中千位与百位用于存储一个对象的固定结构；
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// PartLibrary switches on these values and casts to the matching subclass, so a part's
        /// type has to agree with its component class.
        /// </summary>
        GATE = -10,
        GATEWAY = -1,
        CHARACTER = 1,
        ROAD = 1000,
        STAIR = 2000,
        DOOR = 3000,
        PLACE = 4000,
        GOODS = 20000,
        BACKGROUND = 10000
    }

    public int uId = 0;
    public int partId = 0;
    public string partName;
    public List<string> nameList = new List<string>();

    /// <summary>
    /// Stays 0 unless assigned, and 0 is not a member of Type, so PartLibrary files such a part
    /// only in its general table.
    /// </summary>
    protected Part.Type m_type;

    #region 鼠标事件

    public delegate void onTouchDownDelegate(Part part, Vector3 touchPos);
    public delegate void onTouchDragDelegate(Part part, Vector3 touchPos);
    public delegate void onTouchUpDelegate(Part part, Vector3 touchPos);
    private event onTouchDownDelegate _onTouchDownEvent;
    private event onTouchUpDelegate _onTouchUpEvent;
    private event onTouchDragDelegate _onTouchDragEvent;

    #endregion

    /// <summary>
    /// Untyped per-part slot. tempDataType reports the runtime type of whatever is stored, or null
    /// when it is empty.
    /// </summary>
    public virtual object tempData { get; set; }

    public System.Type tempDataType
    {
        get { return tempData == null ? null : tempData.GetType(); }
    }

    #region 访问性

    /// <summary>
    /// 获取使用点的位置
    /// </summary>
    /// <returns></returns>
    public virtual Vector3 bookPlace(Character user, bool special = false)
    {
        // The base version ignores both arguments and returns the part's own transform position.
        return transform.position;
    }

    /// <summary>
    /// 用于判断是否饱和；
    /// 床或椅子是否可用；
    /// </summary>
    /// <returns></returns>
    public virtual bool haveEmptyPlace
    {
        get { return true; }
    }

    /// <summary>
    /// 当前是否有人使用；
    /// </summary>
    public virtual bool onUseing
    {
        get { return false; }
    }

    /// <summary>
    /// 角色进入该部件，无动作
    /// </summary>
    /// <param name="user"></param>
    public virtual bool enter(Character user, bool skipAnim = false)
    {
        return true;
    }

    /// <summary>
    /// 角色离开该部件
    /// </summary>
    /// <param name="user"></param>
    public virtual void leave(Character user)
    {
        //do nothing for now!
    }

    /// <summary>
    /// 权限检查
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public virtual bool permission(Character user)
    {
        return true;
    }

    /// <summary>
    /// 部件是否是公共部件
    /// </summary>
    public virtual bool isPublic
    {
        get { return true; }
    }

    /// <summary>
    /// 获得所属场景
    /// </summary>
    public virtual GameScene locatedScene
    {
        get { return null; }
    }
    #endregion

    public Part.Type type
    {
        get { return m_type; }
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    /// <param name="deltaTime"></param>
    public virtual void update(float deltaTime)
    {
        //do nothing for now!
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void _init()
    {
        // Only parts carrying a RepeatSprite get its init call; others go straight to the material
        // pass.
        var sprite = GetComponent<RepeatSprite>();

        if (sprite != null)
        {
            sprite.init();
        }

        foreach (var renderer in GetComponentsInChildren<SpriteRenderer>())
        {
            // GetComponentsInChildren includes this object's own renderer. Every renderer found
            // gets the LightSprite material from Resources, replacing the one the prefab assigned.
            renderer.material = Resources.Load<Material>("LightSprite");
        }

        // Runs last, after transform and subclass data are loaded and the renderers are set up.
        _onInit();
    }


    /// <summary>
    /// Listeners are multicast: registering the same delegate twice makes it fire twice, and each
    /// release removes one registration.
    /// </summary>
    public void registerTouchEventDown(onTouchDownDelegate touchDown)
    {
        _onTouchDownEvent += touchDown;
    }

    public void registerTouchEventUp(onTouchUpDelegate touchUp)
    {
        _onTouchUpEvent += touchUp;
    }

    public void registerTouchEventDrag(onTouchDragDelegate touchDrag)
    {
        _onTouchDragEvent += touchDrag;
    }

    public void releaseTouchEventDown(onTouchDownDelegate touchDown)
    {
        _onTouchDownEvent -= touchDown;
    }

    public void releaseTouchEventUp(onTouchUpDelegate touchUp)
    {
        _onTouchUpEvent -= touchUp;
    }

    public void releaseTouchEventDrag(onTouchDragDelegate touchDrag)
    {
        _onTouchDragEvent -= touchDrag;
    }

    #region 座位事件
    public delegate void onSeatEngagedDelegate(Part target);
    /// <summary>
    /// Protected so subclasses can raise it; this class itself only manages subscription.
    /// </summary>
    protected event onSeatEngagedDelegate _onSeatEngagedEvent;

    public void registerSeatEngagedEvent(onSeatEngagedDelegate del)
    {
        _onSeatEngagedEvent += del;
    }

    public void releaseSeatEngagedEvent(onSeatEngagedDelegate del)
    {
        _onSeatEngagedEvent -= del;
    }
    #endregion

    protected virtual void _onInit()
    {
        //do nothing for now!
    }

    public virtual bool apply()
    {
        return true;
    }

    /// <summary>
    /// Measures in the XY plane only, because casting to Vector2 drops z; a part at (0,0,5) and a
    /// target at (3,4,-2) are 5 apart. An inactive or disabled target yields -1, so callers must
    /// treat negative results as no distance, and target must not be null.
    /// </summary>
    public float getDistance(Part target)
    {
        if (!target.isActiveAndEnabled) //目标在当前场景之外，getDistance无意义
        {
            return -1;
        }

        Vector2 selfPos = (Vector2)transform.position;
        Vector2 targetPos = (Vector2)target.transform.position;

        Vector2 deltaPos = targetPos - selfPos;

        return deltaPos.magnitude;
    }

    #region 生命周期
    public virtual void onGameStart(bool isNewGame) { }

    public virtual void onGameEnded() { }
    #endregion

    #region 响应鼠标事件
    protected virtual void _onMouseDown(Vector3 pos) { }

    protected virtual void _onMouseUp(Vector3 pos) { }

    protected virtual void _onMouseDrag(Vector3 pos) { }

    /// <summary>
    /// The subclass hook runs before external listeners, so listeners see any state _onMouseDown
    /// changed. The null check skips the call when no listener is registered.
    /// </summary>
    public void onMouseDown(Vector3 pos)
    {
        _onMouseDown(pos);

        if (_onTouchDownEvent != null)
        {
            _onTouchDownEvent(this, pos);
        }
    }

    public void onMouseUp(Vector3 pos)
    {
        _onMouseUp(pos);

        if (_onTouchUpEvent != null)
        {
            _onTouchUpEvent(this, pos);
        }
    }

    public void onMouseDrag(Vector3 pos)
    {
        _onMouseDrag(pos);

        if (_onTouchDragEvent != null)
        {
            _onTouchDragEvent(this, pos);
        }
    }
    #endregion

    /// <summary>
    /// Copies uId, name, layer and transform from bd. bd.partId and bd.tag are not applied to the
    /// component, and any further use of bd is left to _onLoad.
    /// </summary>
    public void loadData(BaseData bd)
    {
        uId = bd.uId;
        name = bd.objName;
        gameObject.layer = bd.layer;

        Transform tras = transform;
        tras.position = bd.position;
        tras.rotation = bd.rotation;
        tras.localScale = bd.scale;

        // Runs after the transform is set and before _init, so subclass data is in place when
        // _onInit runs.
        _onLoad(bd);

        _init();
    }

    /// <summary>
    /// Reads name, layer, position, scale, then rotation with w first. _onLoad continues from
    /// wherever this leaves the reader, so an override must consume exactly what its _onSave wrote.
    /// </summary>
    public void loadData(BinaryReader br)
    {
        name = br.ReadString();
        gameObject.layer = br.ReadInt32();

        Vector3 pos = new Vector3();
        Vector3 sca = new Vector3();
        Quaternion rot = new Quaternion();

        Transform tras = transform;
        pos.x = br.ReadSingle();
        pos.y = br.ReadSingle();
        pos.z = br.ReadSingle();
        sca.x = br.ReadSingle();
        sca.y = br.ReadSingle();
        sca.z = br.ReadSingle();
        rot.w = br.ReadSingle();
        rot.x = br.ReadSingle();
        rot.y = br.ReadSingle();
        rot.z = br.ReadSingle();
        tras.position = pos;
        tras.rotation = rot;
        tras.localScale = sca;

        _onLoad(br);

        _init();
    }

    /// <summary>
    /// 保存当前对象的基本信息
    /// </summary>
    /// <param name="bd"></param>
    public void saveData(ref BaseData bd)
    {
        // Fills the caller's record in place; bd.tag is not set here. Passing by ref lets an
        // _onSave override replace bd with another instance, which the caller then receives.
        bd.uId = uId;
        bd.partId = partId;
        bd.objName = this.name;
        bd.layer = gameObject.layer;

        Transform tras = transform;
        bd.position = tras.position;
        bd.rotation = tras.rotation;
        bd.scale = tras.localScale;

        _onSave(ref bd);
    }

    /// <summary>
    /// Writes partId, name, layer, position, scale and rotation with w first, then hands the writer
    /// to _onSave for subclass fields.
    /// </summary>
    public void saveData(BinaryWriter bw)
    {
        bw.Write(partId);
        bw.Write(name);
        bw.Write(gameObject.layer);
        Vector3 pos = transform.position;
        bw.Write(pos.x);
        bw.Write(pos.y);
        bw.Write(pos.z);
        Vector3 sca = transform.localScale;
        bw.Write(sca.x);
        bw.Write(sca.y);
        bw.Write(sca.z);
        Quaternion rot = transform.rotation;
        bw.Write(rot.w);
        bw.Write(rot.x);
        bw.Write(rot.y);
        bw.Write(rot.z);

        _onSave(bw);
    }
    /// <summary>
    /// Stream hooks: whatever an override writes in _onSave(BinaryWriter), its
    /// _onLoad(BinaryReader) must read back in the same order and amount.
    /// </summary>
    protected virtual void _onLoad(BinaryReader reader)
    {
        //do nothing for now!
    }

    protected virtual void _onSave(BinaryWriter writer)
    {
        //do nothing for now!
    }

    #region 基础数据操作

    /// <summary>
    /// The BaseData hook pair works the same way for the record form, and the base versions do
    /// nothing.
    /// </summary>
    protected virtual void _onLoad(BaseData bd)
    {
        //do nothing for now!
    }

    /// <summary>
    /// 子类需重载并保存自定义数据到bd
    /// </summary>
    /// <param name="bd"></param>
    protected virtual void _onSave(ref BaseData bd)
    {
        //do nothing for now!
    }
    #endregion
}
