/*
 * Tracks progress through a cycle of daily sign-in rewards in one lazily created instance.
 * DailyCellInfo holds one day's cell data, and the list of cells comes from SetDailyRewards.
 * InitCurrentProgress sets the taken and target days from a saved count, and TakenReward moves
 * forward and saves to PlayerPrefs. NeedShowDailyReward only reports CanSignToday.
 */
using Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.GameLogic.Managers
{
	public class DailyCellInfo
	{
		public int dayCount;

		public int reward;

		public bool hasTakenReward;

		public bool isSnakeCell;

		public bool canGetReward;

		public RewardState rewardState;
	}

	public class DailyRewardManager
	{
		/// <summary>
		/// One cycle has five days; InitCurrentProgress wraps counts with this value.
		/// </summary>
		public static int DAILY_REWARD_COUNT = 5;

		public bool CanSignToday;

		public List<DailyCellInfo> dailyInfos = new List<DailyCellInfo>();

		private int _takenProgress;

		private int _targetProgress;

		private int _lastRewardDate;

		private static DailyRewardManager _instance;

		public int TakenProgress
		{
			get
			{
				return _takenProgress;
			}
			set
			{
				_takenProgress = value;
			}
		}

		public int TargetProgress
		{
			get
			{
				return _targetProgress;
			}
			set
			{
				_targetProgress = value;
			}
		}

		private DailyRewardManager()
		{
		}

		/// <summary>
		/// The count is not wrapped here and the target is not moved. Example: taken 4 becomes 5
		/// and is saved; a later InitCurrentProgress(5) gives taken 0 and target 1.
		/// </summary>
		public void TakenReward()
		{
			// Each taken reward is stored under "TakenProgress", together with the
			// TimeUtil.DaysToLogin value under "LastRewardDate".
			_takenProgress++;
			PlayerPrefs.SetInt("TakenProgress", _takenProgress);
			_lastRewardDate = TimeUtil.DaysToLogin();
			PlayerPrefs.SetInt("LastRewardDate", _lastRewardDate);
		}

		public void SetDailyRewards(List<DailyCellInfo> dailyRewards)
		{
			dailyInfos = dailyRewards;
		}

		public void InitCurrentProgress(int takenProgress)
		{
			// The taken count wraps into 0..DAILY_REWARD_COUNT-1, and the target is the day after
			// it. For example, 7 gives taken 2 and target 3.
			_takenProgress = takenProgress;
			_takenProgress %= DAILY_REWARD_COUNT;
			_targetProgress = _takenProgress + 1;
		}

		public void Init()
		{
		}

		public static DailyRewardManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DailyRewardManager();
				}
				return _instance;
			}
		}

		public bool NeedShowDailyReward()
		{
			return CanSignToday;
		}
	}
}
