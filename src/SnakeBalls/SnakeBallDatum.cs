using UnityEngine;


namespace SnakeBalls
{
    /// <summary>
    /// AlwaysUp is zero, so it is the default orientation mode.
    /// </summary>
    public enum ESnakeOrientationMode
    {
        AlwaysUp,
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
