/*
 * Counts deaths on star blocks: param1 sets the target and chooses between the one-time and the
 * N-times description. While started, each snake-death message whose block is a star block adds
 * one to progress.
 */
using System.Collections;
using SnakeBalls;
using Scripts.Core.Message;

/// <summary>
/// 1.撞死在星星方块上1次
/// 2.撞死在星星方块上N次
/// </summary>
public class DieInStarCubeChallenge : ChallengeBase
{
	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		// 处理Json字段
		target = int.Parse(challengeConfig.param1);

		// 1.撞死在星星方块上1次
		if (target == 1)
		{
			description = string.Format(LocalizationManager.Instance.LocalizationString("撞死在星星方块上1次"), target);
		}
		// 2.撞死在星星方块上N次
		else
		{
			description = string.Format(LocalizationManager.Instance.LocalizationString("撞死在星星方块上{0}次"), target);
		}
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.SNAKE_DIE, OnSnakeDie);
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.SNAKE_DIE, OnSnakeDie);
	}

	private void OnSnakeDie(object[] args)
	{
		// The first argument is the block the snake died on; a null block does not count.
		var blockDie = (Block)args[0];

		if (blockDie != null && blockDie._blockType == DATATYPE.STARBLOCK)
		{
			UpdateProgress(1);
		}
	}
}
