/// <summary>
/// One settings row: a reward lower and upper limit plus a change flag.
/// </summary>
public class ChallengeSettingsConfigProto
{
	public int rewardLowerLimit;

	public int rewardUpperLimit;

	/// <summary>
	/// 本地修改后检测是否需要同步置为true，同步后置为false
	/// </summary>
	public bool anyChange;
}
