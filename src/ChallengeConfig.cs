/*
 * Defines challenge kinds built on ChallengeBase that turn game messages and FuryManager or
 * BallSnake events into progress. OnInit reads the target from the config params and builds a
 * localized description. OnStart subscribes and OnEnd unsubscribes the same handlers. Progress
 * moves through UpdateProgress deltas, and per-game challenges hand it to UpdateProgress as
 * -progress after copying it into GameManager.lastChallengeProgress. Classes with counters write
 * them in FillPersistentCustomInfo under the keys OnInit reads back, so both sides must use the
 * same names. OnStart runs CheckOrResetProgress first, so a restored count that already reached
 * its game limit is cleared.
 */
using System.Collections;
using Scripts.Core.Message;
using SnakeBalls;
using UnityEngine;

/// <summary>
/// Progress is the number of fury starts in one game; it is cleared when that game ends.
/// </summary>
public class GetInvincibleChallenge : ChallengeBase
{
	private int playedGameCount;
	private int targetGameCount;

	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		target = int.Parse(challengeConfig.param1);
		// With one game as the limit, any game that was started clears the progress at its end.
		targetGameCount = 1;
		if (customInfoHashTable == null)
		{
			playedGameCount = 0;
		}
		else
		{
			// The cast needs the boxed int that FillPersistentCustomInfo stored under this key.
			playedGameCount = (int)customInfoHashTable["playedGameCount"];
		}
		description = string.Format(LocalizationManager.Instance.LocalizationString("在1局游戏中无敌{0}次以上"), target);
	}

	protected override void FillPersistentCustomInfo(Hashtable customInfoHashTable)
	{
		customInfoHashTable.Add("playedGameCount", playedGameCount);
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.addListener(Messages.GAME_END, OnGameEnd);
		FuryManager.onFuryStart += OnSnakeInvincibleStart;
		CheckOrResetProgress();
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.removeListener(Messages.GAME_END, OnGameEnd);
		FuryManager.onFuryStart -= OnSnakeInvincibleStart;
	}

	private void OnGameStart(params object[] args)
	{
		playedGameCount++;
		UpdateProgress(0);
	}

	private void OnGameEnd(params object[] args)
	{
		CheckOrResetProgress();
	}

	private void OnSnakeInvincibleStart()
	{
		UpdateProgress(1);
	}

	/// <summary>
	/// Example: a game starts (playedGameCount 1) and two fury starts give progress 2. At game end
	/// the count goes back to 0, 2 is kept in lastChallengeProgress, and -2 is passed to
	/// UpdateProgress.
	/// </summary>
	private void CheckOrResetProgress()
	{
		if (targetGameCount > 0 && playedGameCount >= targetGameCount)
		{
			playedGameCount = 0;
			GameManager.GetInstance().lastChallengeProgress = progress;
			UpdateProgress(-progress);
		}
	}
}

public class GetScoreChallenge : ChallengeBase
{
	private int targetGameCount;
	private int playedGameCount;
	private int scoreLowerLimit;
	private int scoreUpperLimit;

	/// <summary>
	/// A new challenge picks one random index and uses it in both param1 game counts and param2
	/// score ranges, so the two lists must line up. A saved challenge instead restores the picked
	/// values, so the random choice is not made again.
	/// </summary>
	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		if (customInfoHashTable == null)
		{
			int[] gameCounts = StringUtils.ToIntArray(challengeConfig.param1);
			string[] scoreRanges = StringUtils.ToStringArray(challengeConfig.param2);
			int index = RandomUtils.random.Next(gameCounts.Length);
			targetGameCount = gameCounts[index];
			string scoreRange = scoreRanges[index];
			// A single number such as "500" gives lower 500, upper -1 and target 500, so the score
			// gained across the games must reach 500. A pair such as "100-200" gives lower 100,
			// upper 200 and target 1, so one game must end with a score in that range.
			string[] limits = scoreRange.Split(new string[1] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (limits.Length == 1)
			{
				scoreLowerLimit = int.Parse(limits[0]);
				scoreUpperLimit = -1;
				target = scoreLowerLimit;
			}
			else if (limits.Length == 2)
			{
				scoreLowerLimit = int.Parse(limits[0]);
				scoreUpperLimit = int.Parse(limits[1]);
				target = 1;
			}
			playedGameCount = 0;
		}
		else
		{
			targetGameCount = (int)customInfoHashTable["targetGameCount"];
			target = (int)customInfoHashTable["target"];
			playedGameCount = (int)customInfoHashTable["playedGameCount"];
			scoreLowerLimit = (int)customInfoHashTable["scoreLowerLimit"];
			scoreUpperLimit = (int)customInfoHashTable["scoreUpperLimit"];
		}
		// A negative upper limit marks the open-ended mode. The single-game keys are used when
		// only one game is allowed.
		if (scoreUpperLimit < 0)
		{
			if (targetGameCount == 1)
			{
				description = string.Format(LocalizationManager.Instance.LocalizationString("在1局中得到{1}分以上"), targetGameCount, scoreLowerLimit);
			}
			else
			{
				description = string.Format(LocalizationManager.Instance.LocalizationString("在{0}局中得到{1}分以上"), targetGameCount, scoreLowerLimit);
			}
		}
		else if (targetGameCount == 1)
		{
			description = string.Format(LocalizationManager.Instance.LocalizationString("在1局中恰好得到{1}~{2}分"), targetGameCount, scoreLowerLimit, scoreUpperLimit);
		}
		else
		{
			description = string.Format(LocalizationManager.Instance.LocalizationString("在{0}局中恰好得到{1}~{2}分"), targetGameCount, scoreLowerLimit, scoreUpperLimit);
		}
	}

	protected override void FillPersistentCustomInfo(Hashtable customInfoHashTable)
	{
		customInfoHashTable.Add("targetGameCount", targetGameCount);
		customInfoHashTable.Add("target", target);
		customInfoHashTable.Add("playedGameCount", playedGameCount);
		customInfoHashTable.Add("scoreLowerLimit", scoreLowerLimit);
		customInfoHashTable.Add("scoreUpperLimit", scoreUpperLimit);
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.addListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.addListener(Messages.SCORE_CHANGED, OnScoreChanged);
		CheckOrResetProgress();
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.removeListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.removeListener(Messages.SCORE_CHANGED, OnScoreChanged);
	}

	private void OnGameStart(params object[] args)
	{
		playedGameCount++;
		UpdateProgress(0);
	}

	private void OnGameEnd(params object[] args)
	{
		// Only the ranged mode scores here, at most 1 per game. For example, with range 100-200 a
		// final score of 150 adds 1, and 201 adds nothing.
		if (scoreUpperLimit >= 0 && GameManager.score >= scoreLowerLimit && GameManager.score <= scoreUpperLimit)
		{
			UpdateProgress(1);
		}
		// The reset is skipped once challengeState has left Processing, so a challenge the
		// UpdateProgress call above moved out of that state keeps its progress.
		if (challengeState == ChallengeState.Processing)
		{
			CheckOrResetProgress();
		}
	}

	/// <summary>
	/// In open-ended mode every positive score change adds up over all games in the window.
	/// Negative changes are ignored. args[0] must be a boxed int.
	/// </summary>
	private void OnScoreChanged(params object[] args)
	{
		int scoreDelta = (int)args[0];
		if (scoreDelta > 0 && scoreUpperLimit < 0)
		{
			UpdateProgress(scoreDelta);
		}
	}

	/// <summary>
	/// Example: with targetGameCount 3, progress builds over three games and is cleared at the end
	/// of the third.
	/// </summary>
	private void CheckOrResetProgress()
	{
		if (targetGameCount > 0 && playedGameCount >= targetGameCount)
		{
			playedGameCount = 0;
			GameManager.GetInstance().lastChallengeProgress = progress;
			UpdateProgress(-progress);
		}
	}
}

/// <summary>
/// Progress is the score gained while BallMovementManager reports Invincible. Each fury stop ends
/// the single allowed invincible run and clears the progress.
/// </summary>
public class GetScoreInInvincibleChallenge : ChallengeBase
{
	private int hasInvincibleCount;
	private int targetInvincibleCount;

	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		target = int.Parse(challengeConfig.param1);
		targetInvincibleCount = 1;
		if (customInfoHashTable == null)
		{
			hasInvincibleCount = 0;
		}
		else
		{
			hasInvincibleCount = (int)customInfoHashTable["hasInvincibleCount"];
		}
		description = string.Format(LocalizationManager.Instance.LocalizationString("在1次无敌中得到{0}分以上"), target);
	}

	protected override void FillPersistentCustomInfo(Hashtable customInfoHashTable)
	{
		customInfoHashTable.Add("hasInvincibleCount", hasInvincibleCount);
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.SCORE_CHANGED, OnScoreChanged);
		FuryManager.onFuryStart += OnSnakeInvincibleStart;
		FuryManager.onFuryStop += OnSnakeInvincibleStop;
		CheckOrResetProgress();
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.SCORE_CHANGED, OnScoreChanged);
		FuryManager.onFuryStart -= OnSnakeInvincibleStart;
		FuryManager.onFuryStop -= OnSnakeInvincibleStop;
	}

	private void OnSnakeInvincibleStart()
	{
		hasInvincibleCount++;
		UpdateProgress(0);
	}

	private void OnSnakeInvincibleStop()
	{
		CheckOrResetProgress();
	}

	private void OnScoreChanged(params object[] args)
	{
		int scoreDelta = (int)args[0];
		// The test reads the Invincible flag, not the fury events, so any positive score change
		// made while that flag is set counts.
		if (BallMovementManager.Instance.Invincible && scoreDelta > 0)
		{
			UpdateProgress(scoreDelta);
		}
	}

	private void CheckOrResetProgress()
	{
		if (targetInvincibleCount > 0 && hasInvincibleCount >= targetInvincibleCount)
		{
			// Example: target 50 and a fury that scores 30 before it stops: 30 goes to
			// lastChallengeProgress and the progress is cleared.
			hasInvincibleCount = 0;
			GameManager.GetInstance().lastChallengeProgress = progress;
			UpdateProgress(-progress);
		}
	}
}

/// <summary>
/// A game counts only if no star block was broken; the whole final score of that game is then added
/// at once.
/// </summary>
public class GetScoreNoStarCubeBrokenChallenge : ChallengeBase
{
	private int playedGameCount;
	private int targetGameCount;
	/// <summary>
	/// Not saved, so a game that was running at save time starts with the flag cleared.
	/// </summary>
	private bool hasAnyStarCubeBroken;

	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		target = int.Parse(challengeConfig.param1);
		targetGameCount = 1;
		if (customInfoHashTable == null)
		{
			playedGameCount = 0;
		}
		else
		{
			playedGameCount = (int)customInfoHashTable["playedGameCount"];
		}
		description = string.Format(LocalizationManager.Instance.LocalizationString("在1局游戏中不撞碎任何星星方块，并获得{0}分以上"), target);
	}

	protected override void FillPersistentCustomInfo(Hashtable customInfoHashTable)
	{
		customInfoHashTable.Add("playedGameCount", playedGameCount);
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.addListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.addListener(Messages.BREAKING_CUBE, OnBreakingCube);
		CheckOrResetProgress();
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.removeListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.removeListener(Messages.BREAKING_CUBE, OnBreakingCube);
	}

	private void OnGameStart(params object[] args)
	{
		playedGameCount++;
		UpdateProgress(0);
	}

	private void OnGameEnd(params object[] args)
	{
		if (!hasAnyStarCubeBroken)
		{
			// Example: target 300, final score 350 and no star block broken: 350 is added. One
			// broken star block adds nothing for that game.
			UpdateProgress(GameManager.score);
		}
		// Cleared at every game end, so the next game starts without the flag.
		hasAnyStarCubeBroken = false;
		if (challengeState == ChallengeState.Processing)
		{
			CheckOrResetProgress();
		}
	}

	private void OnBreakingCube(params object[] args)
	{
		// args[0] must be the Block that broke; only STARBLOCK sets the flag.
		Block block = (Block)args[0];
		if (block._blockType == DATATYPE.STARBLOCK)
		{
			hasAnyStarCubeBroken = true;
		}
	}

	private void CheckOrResetProgress()
	{
		if (targetGameCount > 0 && playedGameCount >= targetGameCount)
		{
			playedGameCount = 0;
			GameManager.GetInstance().lastChallengeProgress = progress;
			UpdateProgress(-progress);
		}
	}
}

/// <summary>
/// Progress is the longest time alive in the current game, in whole seconds. It has no saved info,
/// so it starts at 0 after a restore.
/// </summary>
public class LiveTimeChallenge : ChallengeBase
{
	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		target = int.Parse(challengeConfig.param1);
		description = string.Format(LocalizationManager.Instance.LocalizationString("在1局中存活{0}秒以上"), target);
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.GAME_END, OnGameEnd);
		CheckOrResetProgress();
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.GAME_END, OnGameEnd);
	}

	protected override void OnUpdate(float deltaTime)
	{
		// Time is counted only during a started game, outside the skin UI, and while the snake
		// still has balls.
		if (GameManager.isGameStart && !GameManager.GetInstance().isSkinUIStarted && BallSnake.Instance.BallCount > 0)
		{
			// Progress only rises to match the floored time. Example: SingleGameTime 12.7 with
			// progress 10 adds 2.
			int aliveSeconds = Mathf.FloorToInt(GameManager.GetInstance().SingleGameTime);
			if (aliveSeconds > progress)
			{
				UpdateProgress(aliveSeconds - progress);
			}
		}
	}

	private void OnGameEnd(params object[] args)
	{
		CheckOrResetProgress();
	}

	private void CheckOrResetProgress()
	{
		// Any progress left at game end is handed to lastChallengeProgress and cleared, so each
		// game is judged alone.
		if (progress > 0)
		{
			GameManager.GetInstance().lastChallengeProgress = progress;
			UpdateProgress(-progress);
		}
	}
}

/// <summary>
/// Progress is the greatest snake length reached in the current game, with length BallCount - 1. It
/// is cleared at each game end.
/// </summary>
public class ReachSnakeLengthChallenge : ChallengeBase
{
	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		target = int.Parse(challengeConfig.param1);
		description = string.Format(LocalizationManager.Instance.LocalizationString("在1局中蛇的长度达到{0}以上"), target);
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.addListener(Messages.CREATE_SNAKE, OnCreateSnake);
		BallSnake.onSnakeLengthChange += OnSnakeLengthChanged;
		CheckOrResetProgress();
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.removeListener(Messages.CREATE_SNAKE, OnCreateSnake);
		BallSnake.onSnakeLengthChange -= OnSnakeLengthChanged;
	}

	private void OnGameEnd(params object[] args)
	{
		CheckOrResetProgress();
	}

	private void OnCreateSnake(params object[] args)
	{
		// Snakes made for the skin UI are ignored here and in OnSnakeLengthChanged. A new game
		// snake is measured through DelayToInvoke with a delay of 0 instead of a direct call.
		if (!GameManager.GetInstance().isSkinUIStarted)
		{
			DelayToInvoke.GetInstance().DelayToCall(OnSnakeLengthChanged, 0f);
		}
	}

	private void OnSnakeLengthChanged()
	{
		if (GameManager.GetInstance().isSkinUIStarted)
		{
			return;
		}
		// Example: BallCount 8 gives length 7; with progress 5, 2 is added. A shorter snake later
		// does not lower the progress.
		int snakeLength = BallSnake.Instance.BallCount - 1;
		if (snakeLength > progress)
		{
			UpdateProgress(snakeLength - progress);
		}
	}

	private void CheckOrResetProgress()
	{
		if (progress > 0)
		{
			GameManager.GetInstance().lastChallengeProgress = progress;
			UpdateProgress(-progress);
		}
	}
}
