/*
 * Lists the message identifiers used throughout the game; the PublicAPI attribute tells JetBrains
 * analyzers not to flag members as unused. Only the first member sets a value, so each one takes
 * the next integer in declared order, and inserting or reordering entries changes the numbers of
 * every later member.
 */
using JetBrains.Annotations;

namespace Scripts.Core.Message
{
    [PublicAPI]
    public enum Messages
    {
        REWARD_AD_SUCCESS = 0,
        SCORE_CHANGED,
        TOGGLE_SCORE,
        BOMB_BLOCK_TRIGGERED,
        MAGNET_TRIGGERED,

        CHALLENGE_SWITCH,
        CHALLENGE_START,
        CHALLENGE_UPDATE,
        CHALLENGE_COMPLETE,
        CHALLENGE_REWARD,

        GAME_START,
        GAME_REBORN,
        GAME_RESULT,
        GAME_END,

        BREAKING_CUBE,
        CREATE_SNAKE,
        EAT_FOOD,
        SNAKE_DIE,
        SKIN_SPEED_UP,
        SWITCH_SKIN,
        START_CAMERA_ANIMATION,

        RECYCLE_ITEM,
        HIDE_ITEM,
        SKIN_UPDATED,
        SKIN_CHANGED,

        TAKEN_DAILY_REWARD,
        TAKEN_DAILY_REWARD_CELL,
        TOTAL_COIN_CHANGED,

        TOGGLE_SNAKE_SWIPE,
        WATCH_VIDEO_SKIN_SUCCESS,
        CLICK_DAILY_REWARD,

        BUY_SKIN_COST_UPDATE,
        SCENE_MODE_CHANGED,
    }

}
