using UnityEngine;


namespace SnakeBalls
{
    /// <summary>
    /// None is zero, so it is the default orientation mode.
    /// </summary>
    public enum ESnakeOrientationMode
    {
        None,
        LookNextBall,
        FollowTangent
    }

    /// <summary>
    /// ByScore is zero, so it is the default speed mode.
    /// </summary>
    public enum EBallSpeedMode
    {
        ByScore,
        ByDistance,
        ByBallCount
    }

}
