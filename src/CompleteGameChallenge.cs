/*
 * Counts finished games: param1 sets the target, a target of 1 gets its own description text, and
 * while the challenge is started each game-end message adds one to progress.
 */
using System.Collections;
using Scripts.Core.Message;

/// <summary>
/// 1.完成1局游戏
/// 2.完成N局游戏
/// </summary>
public class CompleteGameChallenge : ChallengeBase
{

	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		// 处理Json字段
		target = int.Parse(challengeConfig.param1);

		// 1.完成1局游戏
		if (target == 1)
		{
			description = string.Format(LocalizationManager.Instance.LocalizationString("完成1局游戏"), target);
		}
		// 2.完成N局游戏
		else
		{
			description = string.Format(LocalizationManager.Instance.LocalizationString("完成{0}局游戏"), target);
		}
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.GAME_END, OnGameEnd);
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.GAME_END, OnGameEnd);
	}

	private void OnGameEnd(object[] args)
	{
		// Every game end counts, with no check of how the game ended.
		UpdateProgress(1);
	}
}
