public class ChallengeSystemPersistentInfo
{
	/// <summary>
	/// 任务组Id
	/// </summary>
	public int currentGroupId;

	/// <summary>
	/// 当前组任务序列
	/// </summary>
	public int[] currentChallengeSequence;

	/// <summary>
	/// 当前正在执行的任务序列索引
	/// 注意：
	/// 1该索引与任务序号是不同的概念
	/// 2该索引与任务Id是不同的概念
	/// </summary>
	public int currentChallengeIndex;

	/// <summary>
	/// State of the challenge at currentChallengeIndex.
	/// </summary>
	public ChallengePersistentInfo currentChallengePersistentInfo;
}
