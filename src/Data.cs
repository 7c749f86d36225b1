using UnityEngine;

/// <summary>
/// Unknown is zero, so an unset challenge type stays distinguishable from a real one.
/// </summary>
public enum ChallengeType
{
    Unknown = 0,
    CompleteGame = 1,
    BreakCube,
    ReachSnakeLength,
    EatFood,
    LiveTime,
    GetScore,
    GetScoreInInvincible,
    DieInStarCube,
    GetScoreNoStarCubeBroken,
    GetInvincible
}
/// <summary>
/// Values rise as a challenge advances, from Init to Rewarded.
/// </summary>
public enum ChallengeState
{
    Init = 0,
    Processing,
    Completed,
    Rewarded
}
/// <summary>
/// Starts at one, so a zero value matches no skin class.
/// </summary>
public enum SkinClass
{
    PURE = 1,
    GRADUAL,
    TEXTURE
}
/// <summary>
/// EMPTY is zero: an empty cell, and the flag of a default RowData.
/// </summary>
public enum DATATYPE
{
    EMPTY = 0,
    BLOCK = 1,    //普通格子
    WALL,    //墙
    FOOD,    //食物
    WALLFOOD,
    BLOCKWALL,
    STARBLOCK,//星星格子
    BOMBBLOCK,  //爆炸格子
    MAGNETBLOCK,//磁铁格子
    DEATHBLOCK  //死亡格子
}

public enum SceneMode
{
    DARK = 1,
    LIGHT
}

public enum EFFECTTYPE
{
    HIT = 1,
    BROKEN,
    DEATH,
    EAT,
    GETFURY,
    STARTFURY,
    GAMESTART,
    BGM
}

/// <summary>
/// Internal to this assembly, unlike the other enums here.
/// </summary>
enum GUIDETYPE
{
    CONTROL = 0,
    TOUCHFOOD,
    TOUCHBLOCK,
    TOUCHSTARBLOCK,
    GOODLUCK
}

public enum CameraType
{
    NORMAL = 1,
    SKIN
}
