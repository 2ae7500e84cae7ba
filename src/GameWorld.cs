/// <summary>
/// 游戏世界，玩法与生活
/// </summary>


using UnityEngine;

/// <summary>
/// 游戏世界
/// </summary>
public static class GameWorld
{
    /// <summary>
    /// References cached by init. Until init runs, every accessor below returns null.
    /// </summary>
    private static GameWorldManager _world;

    private static Player _player;
    private static GameWorldManager.GameTime _time;
    private static GameWorldManager.SystemConfig _system;
    private static GameSceneManager _sceneManager;
    private static GameCharacterManager _characterManager;
    private static GameEventManager _eventManager;

    private static GameLogic.LogicManager _logic;

    /// <summary>
    /// 初始化
    /// </summary>
    public static void init()
    {
        // Copies the managers' current sub-objects once; if GameWorldManager later swaps its
        // player, time or system object, these accessors keep returning the old references.
        _world = GameWorldManager.instance;

        _player = _world.player;
        _time = _world.gameTime;
        _system = _world.system;
        _characterManager = _world.characterManager;
        _sceneManager = _world.sceneManager;
        _eventManager = _world.eventManager;
        _logic = GameLogic.LogicManager.instance;
    }

    /// <summary>
    /// Read-only shortcut to the player cached from GameWorldManager at init time.
    /// </summary>
    public static Player Player
    {
        get
        {
            return _player;
        }
    }

    /// <summary>
    /// 获取时间
    /// </summary>
    public static GameWorldManager.GameTime Time
    {
        get
        {
            return _time;
        }
    }

    /// <summary>
    /// 获取系统设置
    /// </summary>
    public static GameWorldManager.SystemConfig System
    {
        get
        {
            return _system;
        }
    }

    /// <summary>
    /// Logic manager singleton captured by init, separate from GameWorldManager.
    /// </summary>
    public static GameLogic.LogicManager Logic
    {
        get
        {
            return _logic;
        }
    }
}
