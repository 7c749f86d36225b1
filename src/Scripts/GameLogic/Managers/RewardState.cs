/*
 * Reward availability states with fixed values; HAS_TAKEN is zero, the default.
 */
using JetBrains.Annotations;

namespace Scripts.GameLogic.Managers
{
    [PublicAPI]
    public enum RewardState
    {
        HAS_TAKEN = 0,
        CAN_TAKE = 1,
        CANNOT_TAKE = 2
    }
}
