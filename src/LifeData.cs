/*
 * Tracks an object's remaining durability and lifetime, counts lifetime down through update, and
 * raises the dead event when either value is driven to zero or below. Perpetual objects ignore
 * both setters, and each setter also needs its own flag, which init turns on only for values above
 * zero. The set overloads write the fields and flags directly, with no flag checks, clamping or
 * event.
 */
using System;
using UnityEngine;

[Serializable]
public class LifeData
{
    public delegate void onDead(LifeData ld);
    public enum LifeType
    {
        Perpetual,                //永久类
        Durables,                //耐久类
        Consumables             //消耗类
    }

 
    int _uId;
    int _tempActId;                //动态活动id
    [SerializeField]
    LifeType _type;
    [SerializeField]
    float _durability;
    [SerializeField]
    float _lifeTimer;
    /// <summary>
    /// init only ever sets these flags to true; only the set overloads that take flag arguments can
    /// clear them.
    /// </summary>
    bool _durabilityFlag;
    bool _lifeTimeFlag;

    event onDead _deadEvent;

    public int uId
    {
        get { return _uId; }
    }

    public void registerOnDeadEvent(onDead del)
    {
        _deadEvent += del;
    }
    public void releaseOnDeadEvent(onDead del)
    {
        _deadEvent -= del;
    }

    public LifeType type
    {
        get { return _type; }
    }

    public int tempActId
    {
        get { return _tempActId; }
    }



    public float durability
    {
        get { return _durability; }
        set
        {
            if (_type == LifeType.Perpetual) return;
            if (!_durabilityFlag) return;

             _durability = value;
             // Death clamps both values to zero, not just the one assigned. Every assignment at or
             // below zero raises the event again.
             if (_durability <= 0.0f)
             {
                 _lifeTimer = 0.0f;
                 _durability = 0.0f;
                 if (_deadEvent != null)
                 {
                     _deadEvent(this);
                 }
             }            
        }

    }

    public float lifeTime
    {
        get {return _lifeTimer;}
        set 
        {
            if (_type == LifeType.Perpetual) return;
            if (!_lifeTimeFlag) return;

            _lifeTimer = value;
            if (_lifeTimer <= 0.0f)
            {
                _lifeTimer = 0.0f;
                _durability = 0.0f;
                if (_deadEvent != null)
                {
                    _deadEvent(this);
                }
            }        
        }
    }

    public bool durabilityFlag
    {
        get { return _durabilityFlag; }
    }

    public bool lifeTimeFlag
    {
        get { return _lifeTimeFlag; }
    }
    
    public void init()
    {
        // A value of zero or less at init leaves its flag off, so that value can never be changed
        // through its property afterwards.
        if (_durability > 0.0f)
        {
            _durabilityFlag = true;
        }

        if (_lifeTimer > 0.0f)
        {
            _lifeTimeFlag = true;
        }
    }

    public void init(int uId, int actId, LifeType type, float durability, float lifeTimer)
    {
        _uId = uId;
        _tempActId = actId;
        _type = type;
        _durability = durability;
        _lifeTimer = lifeTimer;

        // Runs after the fields are assigned so the flags reflect the new values.
        init();
    }

    public void init(int uId, LifeType type, float durability, float lifeTimer)
    {
        _uId = uId;
        _type = type;
        _durability = durability;
        _lifeTimer = lifeTimer;

        init();
    }

    public void set(float durability, float lifeTimer)
    {
        _durability = durability;
        _lifeTimer = lifeTimer;
    }

    public void set(float durability, float lifeTimer, bool durFlag, bool lifFlag)
    {
        _durability = durability;
        _lifeTimer = lifeTimer;
        _durabilityFlag = durFlag;
        _lifeTimeFlag = lifFlag;
    }

    public void set(int uId, int actId, LifeType type, float durability, float lifeTimer, bool durFlag, bool lifFlag)
    {
        _uId = uId;
        _tempActId = actId;
        _type = type;
        _durability = durability;
        _lifeTimer = lifeTimer;
        _durabilityFlag = durFlag;
        _lifeTimeFlag = lifFlag;
    }

    public void set(int uId)
    {
        _uId = uId;
    }

    public void update(float deltaTime)
    {
        if (_lifeTimeFlag && _lifeTimer > 0.0f)
        {
            // Goes through the property so that death is detected. For example, a lifetime of 1.0
            // with a deltaTime of 1.5 becomes -0.5, is clamped to 0 and raises the event; the > 0
            // check then stops any further countdown.
            lifeTime -= deltaTime;
        }
    }
    
}
