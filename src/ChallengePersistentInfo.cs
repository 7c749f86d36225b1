public class ChallengePersistentInfo
{
	/// <summary>
	/// 任务序号必须为持久化信息之一
	/// 目的：
	/// 1不允许重复完成任务
	/// 2做新老玩家的数据判断依据，若是新玩家，从当前任务序号开始计算，若是老玩家，此字段则没有用处
	/// </summary>
	public int orderId;

	/// <summary>
	/// Counted towards the challenge's target.
	/// </summary>
	public int progress;
	public ChallengeState challengeState;
	/// <summary>
	/// Per-type state, serialized by the challenge itself.
	/// </summary>
	public string customInfo;
}
