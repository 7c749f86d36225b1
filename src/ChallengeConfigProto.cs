/// <summary>
/// One row of challenge.txt; the param fields are raw text, parsed by each challenge type.
/// </summary>
public class ChallengeConfigProto
{
	/// <summary>
	/// 挑战任务Id
	/// </summary>
	public int challengeId;

	/// <summary>
	/// 挑战任务类型
	/// </summary>
	public int challengeType;

	/// <summary>
	/// 描述文字
	/// </summary>
	public string description;

	/// <summary>
	/// 参数1，JSON字符串
	/// </summary>
	public string param1;

	/// <summary>
	/// 参数2，JSON字符串
	/// </summary>
	public string param2;

	/// <summary>
	/// 参数3，JSON字符串
	/// </summary>
	public string param3;

	/// <summary>
	/// 本地修改后检测是否需要同步置为true，同步后置为false
	/// </summary>
	public bool anyChange;
}
