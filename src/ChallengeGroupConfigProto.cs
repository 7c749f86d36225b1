/// <summary>
/// One row of challengeGroup.txt.
/// </summary>
public class ChallengeGroupConfigProto
{
	/// <summary>
	/// 挑战任务组Id
	/// </summary>
	public int groupId;

	/// <summary>
	/// 挑战任务组是否为随机类型，若非随机，则根据下面的id列表执行，反之则根据(挑战任务类型,挑战任务数量)执行
	/// </summary>
	public bool isRandom;

	/// <summary>
	/// ~挑战任务组的id列表
	/// 当是非随机类型时被读取
	/// </summary>
	public int[] challengeSequence;

	/// <summary>
	/// 本地修改后检测是否需要同步置为true，同步后置为false
	/// </summary>
	public bool anyChange;
}
