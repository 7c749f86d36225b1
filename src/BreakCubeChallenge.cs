/*
 * Tracks a block-breaking challenge that counts broken blocks of a kind set by param3: star
 * blocks, any block, or blocks whose start value reaches a threshold. The count is either a
 * running total or a count within a window of N games. OnInit sets the target, the window size and
 * the kind, and builds the description. OnStart subscribes to game start, game end and block-break
 * messages. Game starts advance a played-game counter that is saved with the challenge, and at a
 * game end a used-up window clears both that counter and the progress.
 */
using System.Collections;
using Scripts.Core.Message;
using SnakeBalls;
using UnityEngine;

/// <summary>
/// 1.在N局中撞碎M个数字为S的方块及以上，重新进入游戏，此时任务计数仍然有效
/// 2.总共撞碎M个数字为S的方块及以上
/// </summary>
public class BreakCubeChallenge : ChallengeBase
{
	/// <summary>
	/// Zero means a running total over all games; above zero, it is the number of games after which
	/// unfinished progress is cleared.
	/// </summary>
	private int targetGameCount;
	/// <summary>
	/// Read from param3 on every init and not saved in custom info: -1 counts star blocks, 0 counts
	/// any block, and a positive value counts blocks whose StartValue is at least that value; other
	/// negatives count nothing.
	/// </summary>
	private int cubeType;

	#region 局部任务信息
	private int playedGameCount;
	#endregion

	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		// 处理Json字段
		if (customInfoHashTable == null)
		{
			int[] targetGameCounts = StringUtils.ToIntArray(challengeConfig.param1);
			int[] targets = StringUtils.ToIntArray(challengeConfig.param2);
			// One index is drawn from the first list's length and used in both lists, so each game
			// count is paired with the target at the same position.
			int index = RandomUtils.random.Next(targetGameCounts.Length);
			targetGameCount = targetGameCounts[index];
			target = targets[index];
			playedGameCount = 0; // 初始化已过局数
		}
		else
		{
			// Restored state keeps the rolled pair and the games already played, so re-entering
			// the game continues the same window.
			targetGameCount = (int)customInfoHashTable["targetGameCount"];
			target = (int)customInfoHashTable["target"];
			playedGameCount = (int)customInfoHashTable["playedGameCount"];
		}

		cubeType = int.Parse(challengeConfig.param3);

		// 2.总共撞碎M个数字为S的方块及以上
		if (targetGameCount == 0)
		{
			if (target == 1)
			{
				if (cubeType == -1)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("撞碎{0}个星星方块"), target);
				}
				else if (cubeType == 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("撞碎{0}个方块"), target);
				}
				else if (cubeType > 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("撞碎{0}个数字大于{1}的方块"), target, cubeType);
				}
			}
			else if (target > 1)
			{
				if (cubeType == -1)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("总共撞碎{0}个星星方块"), target);
				}
				else if (cubeType == 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("总共撞碎{0}个方块"), target);
				}
				else if (cubeType > 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("总共撞碎{0}个数字大于{1}的方块"), target, cubeType);
				}
			}
		}
		// 1.在N局中撞碎M个数字为S的方块及以上
		else if (targetGameCount > 0)
		{
			if (targetGameCount == 1)
			{
				if (cubeType == -1)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("在1局中撞碎{1}个星星方块以上"), targetGameCount, target);
				}
				else if (cubeType == 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("在1局中撞碎{1}个方块以上"), targetGameCount, target);
				}
				else if (cubeType > 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("在1局中撞碎{1}个数字大于{2}的方块以上"), targetGameCount, target, cubeType);
				}
			}
			else
			{
				if (cubeType == -1)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("在{0}局中撞碎{1}个星星方块以上"), targetGameCount, target);
				}
				else if (cubeType == 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("在{0}局中撞碎{1}个方块以上"), targetGameCount, target);
				}
				else if (cubeType > 0)
				{
					description = string.Format(LocalizationManager.Instance.LocalizationString("在{0}局中撞碎{1}个数字大于{2}的方块以上"), targetGameCount, target, cubeType);
				}
			}
		}
	}

	/// <summary>
	/// Keys must match the ones OnInit reads back; cubeType is left out because OnInit re-reads it
	/// from config each time.
	/// </summary>
	protected override void FillPersistentCustomInfo(Hashtable customInfoHashTable)
	{
		customInfoHashTable.Add("targetGameCount", targetGameCount);
		customInfoHashTable.Add("target", target);
		customInfoHashTable.Add("playedGameCount", playedGameCount);
	}

	/// <summary>
	/// Listeners are added here and removed in OnEnd; the reset check runs at once so restored
	/// state whose window is already used up is cleared before play.
	/// </summary>
	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.addListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.addListener(Messages.BREAKING_CUBE, OnBreakingCube);

		// 若服务端返回了局部任务状态需处理
		CheckOrResetProgress();
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.GAME_START, OnGameStart);
		MessageHandler.Instance.removeListener(Messages.GAME_END, OnGameEnd);
		MessageHandler.Instance.removeListener(Messages.BREAKING_CUBE, OnBreakingCube);
	}

	private void OnGameStart(object[] args)
	{
		// Counted when a game starts, so the game under way is already inside the window; with N =
		// 3, the end of the third game finds playedGameCount at 3 and resets.
		playedGameCount++;

		// 会触发挑战服务端存储操作
		UpdateProgress(0);
	}

	private void OnGameEnd(object[] args)
	{
		// 检测是否重置任务进度
		CheckOrResetProgress();
	}

	private void OnBreakingCube(object[] args)
	{
		// The message's first argument is the broken Block.
		var block = (Block)args[0];

		if (cubeType == -1 && block._blockType == DATATYPE.STARBLOCK)
		{
			UpdateProgress(1);
		}
		else if (cubeType == 0)
		{
			UpdateProgress(1);
		}
		else if (cubeType > 0 && block.StartValue >= cubeType)
		{
			UpdateProgress(1);
		}
	}

	/// <summary>
	/// 检测是否重置任务进度
	/// </summary>
	private void CheckOrResetProgress()
	{
		// Only windowed challenges reset. Example: N = 2 with progress 7 of 10 when the second
		// game ends: playedGameCount 2 ≥ 2, so the count returns to 0, 7 is stored in
		// lastChallengeProgress, and a step of -7 brings progress to 0.
		if (targetGameCount > 0 && playedGameCount >= targetGameCount)
		{
			playedGameCount = 0;
			GameManager.GetInstance().lastChallengeProgress = progress;
			// 重置任务进度
			UpdateProgress(-progress);
		}
	}
}
