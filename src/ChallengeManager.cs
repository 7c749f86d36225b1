/*
 * Owns the single active challenge and its position in a group's challenge sequence, and keeps
 * that state saved locally and in step with the server. Init listens for challenge messages and
 * restores state from local storage, and each message marks state dirty. While no game is running
 * or the skin UI is open, Update saves dirty state at most every 0.1 s and, after a save, uploads
 * the stored string at most every 10 s. Completed challenges are rewarded, rewarded ones advance
 * through SwitchNextChallenge, and server data replaces local state only when its order id is
 * ahead.
 */
using System;
using System.Collections;
using Scripts.Core.Message;
using UnityEngine;

public class ChallengeManager
{
	private const float saveChallengeInterval = 0.1f; // 执行挑战保存的最小时间间隔，单位：秒

	private const float uploadChallengeInterval = 10f; // 执行挑战上传的最小时间间隔，单位：秒

	public ChallengeManager()
	{

	}

	/// <summary>
	/// A restore failure is logged and swallowed, so Init always returns; currentChallenge then
	/// stays null until server state is applied.
	/// </summary>
	public void Init()
	{
		// 监听游戏内事件
		MessageHandler.Instance.addListener(Messages.CHALLENGE_START, OnChallengeStart);
		MessageHandler.Instance.addListener(Messages.CHALLENGE_UPDATE, OnChallengeUpdate);
		MessageHandler.Instance.addListener(Messages.CHALLENGE_COMPLETE, OnChallengeComplete);
		MessageHandler.Instance.addListener(Messages.CHALLENGE_REWARD, OnChallengeReward);

		// 初始化成就系统具体内容
		try
		{
			// 根据本地存储信息加载成就系统数据
			LoadChallengeSystemStateInfo();
		}
		catch (Exception ex)
		{
			Debug.LogError("挑战系统初始化出错");
			Debug.LogException(ex);
		}
	}

	public void Release()
	{
		// 移除游戏内事件监听
		MessageHandler.Instance.removeListener(Messages.CHALLENGE_START, OnChallengeStart);
		MessageHandler.Instance.removeListener(Messages.CHALLENGE_UPDATE, OnChallengeUpdate);
		MessageHandler.Instance.removeListener(Messages.CHALLENGE_COMPLETE, OnChallengeComplete);
		MessageHandler.Instance.removeListener(Messages.CHALLENGE_REWARD, OnChallengeReward);

		// 释放当前任务
		if (currentChallenge != null)
		{
			currentChallenge.Release();
		}
	}

	public ChallengeBase GetCurrentChallenge()
	{
		return currentChallenge;
	}

	public void Update(float deltaTime)
	{
		if (currentChallenge != null)
		{
			currentChallenge.Update(deltaTime);
		}

		// Saving and uploading both wait while a game is running, unless the skin UI is open.
		if (!GameManager.isGameStart || GameManager.GetInstance().isSkinUIStarted)
		{
			// 判断是否可以执行挑战保存，玩家进局后禁止保存
			if (hasAnyChallengeChange && Time.realtimeSinceStartup - lastSaveChallengeTime >= saveChallengeInterval)
			{
				hasAnyChallengeChange = false;
				lastSaveChallengeTime = Time.realtimeSinceStartup;

				SaveChallengeSystemStateInfo();
				needUploadChallenge = true;
			}
		}

		if (!GameManager.isGameStart || GameManager.GetInstance().isSkinUIStarted)
		{
			// 判断是否可以执行挑战上传，玩家进局后禁止上传
			if (needUploadChallenge && Time.realtimeSinceStartup - lastUploadChallengeTime >= uploadChallengeInterval)
			{
				needUploadChallenge = false;
				lastUploadChallengeTime = Time.realtimeSinceStartup;

				UploadChallengeSystemStateInfo();
			}
		}
	}

	public bool IsCurrentChallengeCompleted()
	{
		if (currentChallenge != null)
		{
			return currentChallenge.challengeState == ChallengeState.Completed;
		}
		return false;
	}

	public bool IsCurrentChallengeRewarded()
	{
		if (currentChallenge != null)
		{
			return currentChallenge.challengeState == ChallengeState.Rewarded;
		}
		return false;
	}

	public void PickUpReward()
	{
		// 领取已完成的任务奖励
		if (currentChallenge != null && currentChallenge.challengeState == ChallengeState.Completed)
		{
			currentChallenge.PickUpReward();
		}
	}

	/// <summary>
	/// Requires a current challenge. Its order id is read before Release so the next challenge gets
	/// one higher. Example: index 2 of a 3-long sequence becomes 3, so the next group's sequence is
	/// built and the index resets to 0.
	/// </summary>
	public void SwitchNextChallenge()
	{
		currentChallengeIndex++;
		int nextOrderId = currentChallenge.orderId + 1;

		// 若当前任务组已全部完成
		if (currentChallengeIndex >= currentChallengeSequence.Length)
		{
			currentGroupId = ChallengeHelper.GetNextGroupId(currentGroupId);
			currentChallengeSequence = ChallengeHelper.GenerateChallengeSequence(currentGroupId);
			currentChallengeIndex = 0;
		}

		// 切换挑战任务
		int challengeId = currentChallengeSequence[currentChallengeIndex];
		currentChallenge.Release();
		// The new challenge starts in Init with zero progress and no saved custom info.
		currentChallenge = ChallengeFactory.CreateChallenge(
			challengeId,
			new ChallengePersistentInfo()
			{
				orderId = nextOrderId,
				progress = 0,
				challengeState = ChallengeState.Init,
				customInfo = string.Empty
			});

		// 启动当前任务
		currentChallenge.Start();

		// 广播挑战切换事件
		hasAnyChallengeChange = true;
		MessageHandler.Instance.notify(Messages.CHALLENGE_SWITCH);
	}

	public void SaveChallengeSystemStateInfo()
	{
		// 收集成就系统持久化信息
		var challengeSystemPersistentInfo = CollectChallengeSystemStateInfo();

		// 序列化成就系统持久化信息
		var challengeSystemPersistentInfoString = ChallengeHelper.SerializeChallengeSystemPersistentInfo(challengeSystemPersistentInfo);

		// 保存序列化成就系统持久化信息到本地
		ChallengeHelper.SaveChallengeSystemStateInfoString(challengeSystemPersistentInfoString);
	}

	// 根据本地存储信息加载挑战系统数据
	private void LoadChallengeSystemStateInfo()
	{
		// 读取并反序列化挑战系统持久化信息
		var challengeSystemPersistentInfoString = ChallengeHelper.LoadChallengeSystemStateInfoString();
		ChallengeSystemPersistentInfo challengeSystemPersistentInfo = ChallengeHelper.DeserializeChallengeSystemPersistentInfo(challengeSystemPersistentInfoString);

		// 应用挑战系统持久化信息
		ApplyChallengeSystemStateInfo(challengeSystemPersistentInfo);
	}

	/// <summary>
	/// Snapshot of the group, sequence, index and the current challenge's order id, progress, state
	/// and custom info; it needs a current challenge.
	/// </summary>
	private ChallengeSystemPersistentInfo CollectChallengeSystemStateInfo()
	{
		ChallengeSystemPersistentInfo challengeSystemPersistentInfo = new ChallengeSystemPersistentInfo()
		{
			currentGroupId = currentGroupId,
			currentChallengeSequence = currentChallengeSequence,
			currentChallengeIndex = currentChallengeIndex,

			// 收集当前任务信息
			currentChallengePersistentInfo = new ChallengePersistentInfo()
			{
				orderId = currentChallenge.orderId,
				progress = currentChallenge.progress,
				challengeState = currentChallenge.challengeState,
				customInfo = currentChallenge.GetPersistentCustomInfo()
			}
		};

		return challengeSystemPersistentInfo;
	}

	/// <summary>
	/// Replaces group, sequence and index, then rebuilds the challenge at that index from its
	/// persisted info, so the stored index must lie inside the stored sequence.
	/// </summary>
	private void ApplyChallengeSystemStateInfo(ChallengeSystemPersistentInfo challengeSystemPersistentInfo)
	{
		currentGroupId = challengeSystemPersistentInfo.currentGroupId;
		currentChallengeSequence = challengeSystemPersistentInfo.currentChallengeSequence;
		currentChallengeIndex = challengeSystemPersistentInfo.currentChallengeIndex;

		// 应用当前任务信息
		currentChallenge = ChallengeFactory.CreateChallenge(
			currentChallengeSequence[currentChallengeIndex],
			challengeSystemPersistentInfo.currentChallengePersistentInfo);

		// 启动当前任务
		if (currentChallenge.challengeState == ChallengeState.Init || currentChallenge.challengeState == ChallengeState.Processing)
		{
			currentChallenge.Start();
		}
		// 任务已完成，领取奖励
		else if (currentChallenge.challengeState == ChallengeState.Completed)
		{
			currentChallenge.PickUpReward();
		}
		// 任务已奖励，切换下一任务
		else if (currentChallenge.challengeState == ChallengeState.Rewarded)
		{
			SwitchNextChallenge();
		}
	}

	/// <summary>
	/// Sends the string last saved to local storage rather than the live state, so changes that
	/// Update has not saved yet are left out.
	/// </summary>
	public void UploadChallengeSystemStateInfo()
	{
		// 本地存储为空时，不上传
		var challengeSystemPersistentInfoString = ChallengeHelper.LoadChallengeSystemStateInfoString();
		if (!string.IsNullOrEmpty(challengeSystemPersistentInfoString))
		{
			// 上传序列化成就系统持久化信息到服务端
			Network.Instance.UploadAchieveInfo(challengeSystemPersistentInfoString, null);
		}
	}

	public void HandleChallengeSystemStateInfoFromServer(Hashtable serverChallengeSystemStateHashTable)
	{
		// 解包服务端发来的挑战系统持久化信息
		ChallengeSystemPersistentInfo serverChallengeSystemPersistentInfo = ChallengeHelper.UnpackChallengeSystemPersistentInfo(serverChallengeSystemStateHashTable);

		// Order ids decide which side is ahead: server 8 over local 7 replaces local state, server
		// 6 under local 7 pushes the local state up, and equal ids change nothing.
		if (currentChallenge == null || serverChallengeSystemPersistentInfo.currentChallengePersistentInfo.orderId > currentChallenge.orderId)
		{
			// 当角色在本机为新设备或新浏览器时，以服务端同步并覆盖本地
			if (currentChallenge != null)
			{
				currentChallenge.Release();
			}
			ApplyChallengeSystemStateInfo(serverChallengeSystemPersistentInfo);
		}
		else if (serverChallengeSystemPersistentInfo.currentChallengePersistentInfo.orderId < currentChallenge.orderId)
		{
			// 当角色在本地的挑战比服务端同步的进行得更快时，以本地覆盖并上传到服务端
			UploadChallengeSystemStateInfo();
		}
	}

	public void HandleChallengeConfigFromServer(Hashtable config)
	{
		// 处理服务端挑战配置信息
		ChallengeHelper.SyncServerChallengeConfig(config);

		// A reload restarts the current challenge from zero, so it is tried only while the
		// challenge table's anyChange flag is set after the sync.
		if (ChallengeConfigHelper.anyChange)
		{
			ReloadCurrentChallenge();
		}
	}

	/// <summary>
	/// 根据挑战配置文件的修改情况，重载当前任务
	/// </summary>
	private void ReloadCurrentChallenge()
	{
		if (currentChallenge == null)
		{
			return;
		}

		var challengeId = currentChallengeSequence[currentChallengeIndex];
		var challengeConfig = ChallengeConfigHelper.GetConfigById(challengeId);

		// 不匹配任务类型或未被修改时，无需重载
		if (currentChallenge.challengeConfig.challengeId == challengeId && !challengeConfig.anyChange)
		{
			return;
		}

		currentChallenge.Release();
		// The initializer reads orderId from the released challenge before the assignment, so the
		// order id carries over while progress and state restart.
		currentChallenge = ChallengeFactory.CreateChallenge(
			challengeId,
			new ChallengePersistentInfo()
			{
				orderId = currentChallenge.orderId,
				progress = 0,
				challengeState = ChallengeState.Init,
				customInfo = string.Empty
			});

		// 启动当前任务
		currentChallenge.Start();

		// 发送挑战存储指令
		hasAnyChallengeChange = true;
	}

	#region 游戏内事件

	private void OnChallengeStart(object[] args)
	{

	}

	private void OnChallengeUpdate(object[] args)
	{
		// The challenge id argument is read but not used; any of these events only marks the state
		// as dirty.
		var challengeId = (int)args[0];

		// 发送挑战存储指令
		hasAnyChallengeChange = true;
	}

	private void OnChallengeComplete(object[] args)
	{
		var challengeId = (int)args[0];

		// 发送挑战存储指令
		hasAnyChallengeChange = true;
	}

	private void OnChallengeReward(object[] args)
	{
		var challengeId = (int)args[0];

		// 发送挑战存储指令
		hasAnyChallengeChange = true;
	}

	#endregion

	#region 挑战系统具体内容
	private int currentGroupId;
	private int[] currentChallengeSequence;
	private int currentChallengeIndex;
	/// <summary>
	/// Null until a local restore or a server apply succeeds.
	/// </summary>
	private ChallengeBase currentChallenge;

	#endregion

	#region 存储

	/// <summary>
	/// Set by challenge messages, a switch or a reload, and cleared when Update saves.
	/// </summary>
	private bool hasAnyChallengeChange;
	private float lastSaveChallengeTime;

	#endregion

	#region 上传

	private bool needUploadChallenge; // 需要上传挑战
	private float lastUploadChallengeTime; // 最近一次进行上传的时间点

	#endregion
}
