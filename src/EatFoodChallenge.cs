/*
 * Counts balls eaten: param1 sets the target, and param2 lists ball numbers, one of which is drawn
 * at random and saved in custom info. A number of 0 counts every ball, and a positive number
 * counts only balls whose Value equals it.
 */
using System.Collections;
using Scripts.Core.Message;
using SnakeBalls;

/// <summary>
/// 1.吃1个数字为S的球
/// 2.总共吃N个数字为S的球
/// </summary>
public class EatFoodChallenge : ChallengeBase
{
	private int foodNumber;

	protected override void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable)
	{
		// 处理Json字段
		target = int.Parse(challengeConfig.param1);
		// A fresh challenge rolls its number, while a restored one reuses the saved number so the
		// task stays the same across sessions.
		if (customInfoHashTable == null)
		{
			int[] foodNumbers = StringUtils.ToIntArray(challengeConfig.param2);
			int index = RandomUtils.random.Next(foodNumbers.Length);
			foodNumber = foodNumbers[index];
		}
		else
		{
			foodNumber = (int)customInfoHashTable["foodNumber"];
		}

		// A negative number sets no description and counts no balls.
		if (foodNumber == 0)
		{
			// 1.吃1个小球
			if (target == 1)
			{
				description = string.Format(LocalizationManager.Instance.LocalizationString("吃{0}个球"), target);
			}
			// 2.总共吃N个小球
			else
			{
				description = string.Format(LocalizationManager.Instance.LocalizationString("总共吃{0}个球"), target);
			}
		}
		else if (foodNumber > 0)
		{
			// 3.吃1个数字为S的小球
			if (target == 1)
			{
				description = string.Format(LocalizationManager.Instance.LocalizationString("吃{0}个数字为{1}的球"), target, foodNumber);
			}
			// 4.总共吃N个数字为S的小球
			else
			{
				description = string.Format(LocalizationManager.Instance.LocalizationString("总共吃{0}个数字为{1}的球"), target, foodNumber);
			}
		}
	}

	protected override void FillPersistentCustomInfo(Hashtable customInfoHashTable)
	{
		// The key must match the one OnInit reads back.
		customInfoHashTable.Add("foodNumber", foodNumber);
	}

	protected override void OnStart()
	{
		MessageHandler.Instance.addListener(Messages.EAT_FOOD, OnEatFood);
	}

	protected override void OnEnd()
	{
		MessageHandler.Instance.removeListener(Messages.EAT_FOOD, OnEatFood);
	}

	private void OnEatFood(object[] args)
	{
		var food = (BallItem)args[0];

		// 1.吃1个小球
		// 2.总共吃N个小球
		if (foodNumber == 0)
		{
			UpdateProgress(1);
		}
		// 3.吃1个数字为S的小球
		// 4.总共吃N个数字为S的小球
		else if (foodNumber > 0)
		{
			var foodValue = food.Value;
			// Exact match only: with number 5, a ball of value 5 counts and a ball of value 6 does
			// not.
			if (foodNumber == foodValue)
			{
				UpdateProgress(1);
			}
		}
	}
}
