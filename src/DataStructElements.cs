/*
 * Shared enums, one serializable tile record and two delegate types that other code uses as a
 * common vocabulary; the file holds only declarations, with no logic or state.
 */
using UnityEngine;
using UnityEngine.Events;

public enum BusLockType { Free, Coin, Level, Stage, StageOrlevel, Map }
public enum eEvent
{
    SessionStartedEvent,
    FirstTimeStarted,
    SessionPlayTime,
    FocusBack,
    SinceLastPlayed,
    LastStartedSince,
    SessionOnOneDay,
    SessionTotalTimeOnOneDay,
    UnlockedScene,
    UnlockedAllInitialScenes,
    UnlockedBus,
    UnlockedAllInitialBuses,
    VideoAdResume,
    VideoAdDoubleCoin,
    VideoAdSeen,
    GamePlayStarted,
    LevelUp
}
public enum MapType
{
    Easy,
    Medium,
    Hard,
    School,
    Tutorial,
    Starter,
    Unknown
}

/// <summary>
/// TileType and MapTileType are separate enums with different members, so a value cast by number
/// from one to the other does not keep its meaning.
/// </summary>
public enum TileType
{
    Free,
    Left,
    Right,
    Middle,
    BarrierLeft,
    BarrierRight,
    Junction,
    FreeNoKid,
    SchoolZone,
    FrontTraffic,
}

public enum EEnableStates
{
    onAwake,
    onStart,
    onEnable,
    onDisable,
    none
}

public enum UserAnalyticsNames
{
    firststartedDate,
    deviceModel,
    operatingSystem,
    systemLanguage,
    SessionStarted,
    SessionsOneDay,
    TotalSessionNumber,
    GamesPlayed,
    PlayTime,
    SceneNthUnlock,
    ScenePlayTimeSinceLastUnlock,
    SceneSessionsSinceLastUnlock,
    ScenePlaysSinceLastUnlock,
    BusNthUnlock,
    BusPlayTimeSinceLastUnlock,
    BusSessionsSinceLastUnlock,
    BusPlaysSinceLastUnlock,
    VideoAdsResumeSeen,
    VideoAdsDoubleCoinSeen,
    /// <summary>
    /// MAX gets the value 19, the count of members above it, because unnumbered enum members count
    /// up from zero.
    /// </summary>
    MAX
}
/// <summary>
/// This attribute applies only to StateAction, the declaration that follows it.
/// </summary>
[System.Serializable]
public enum StateAction { onExit, onEnter, onBoth }
public enum MenuState { Activated, Deactivated, Idle }
public enum MenuControllerState { Idle, Switching }
public enum TutorialStates { None, LaneSwitch, FiveLaneSwitch, KidCollect, Damage, Puzzle, CollectCoin, IngameEnd, FreeGift, BusUnlock, End }
public enum bType { Menu, Restart, Magnet }

public enum EffectType { None, OldTimer }
public enum KidState { Free, PickedUp, DorppedDown }
public enum eQualitySettings { Low, Mid, High }
public enum eUnlockType
{
    puzzle,
    buy,
    scene,
    lunchbox
}

public enum puType
{
    Coin,
    Magnet,
    StopTime,
    Doubling,
    Word,
    Shield,
    Puzzle
}

/// <summary>
/// Serializable so Unity can store MapTile fields and show them in the inspector; kids is a plain
/// count with no range check here.
/// </summary>
[System.Serializable]
public struct MapTile
{
    public MapTileType type;
    public int kids;
}

/// <summary>
/// Unity stores enum fields as their integer values, so inserting or reordering members here
/// changes what saved MapTile data means.
/// </summary>
public enum MapTileType
{
    Free,
    FreeFlipped,
    LeftOnly,
    RightOnly,
    Middle,
    MiddleFlipped,
    LeftBarrier,
    RightBarrier,
    Junction,
    SchoolZone,
    FrontTraffic,
    Unknown,
}

public delegate void MenuSwitchHandler();
public delegate void SecetionChanged(int index);
