/*
 * Caches the challenge group table from its text file, finds groups by id, and writes them back
 * behind the three header lines saved by the last successful read. Each row holds a group id, a
 * random flag and a sequence of challenge ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ChallengeGroupConfigHelper
{
	public static bool anyChange;

	/// <summary>
	/// Returns the first group with the id, reading the file on first use, or null if none matches.
	/// </summary>
	public static ChallengeGroupConfigProto GetConfigById(int groupId)
	{
		ChallengeGroupConfigProto[] configs = GetConfigs();
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeGroupConfigProto cc = configs[i];
			if (cc.groupId == groupId)
			{
				return cc;
			}
		}
		return null;
	}

	public static ChallengeGroupConfigProto[] GetConfigs()
	{
		if (_localConfigs == null)
		{
			_localConfigs = ReadConfigs();
		}

		return _localConfigs;
	}

	public static void LoadConfigs()
	{
		_localConfigs = ReadConfigs();
	}

	public static void SaveConfig()
	{
		// A failed read leaves an empty table and no headers: writing them would wipe the file.
		if (string.IsNullOrEmpty(fieldHeaderLine)) return;
		WriteConfigs(_localConfigs);
	}

	#region 读写本地配置文件

	private static string fieldHeaderLine = string.Empty;
	private static string typeHeaderLine = string.Empty;
	private static string commentHeaderLine = string.Empty;
	private static ChallengeGroupConfigProto[] _localConfigs;

	private static ChallengeGroupConfigProto[] ReadConfigs()
	{
		ConfigurationUtils.InitFile("/Tables/Challenge/challengeGroup.txt");
		string[] configs = null;
		try
		{
			configs = ConfigurationUtils.ReadFile("/Tables/Challenge/challengeGroup.txt");
		}
		catch (Exception ex)
		{
			Debug.LogError("Read file fail:/Tables/Challenge/challengeGroup.txt");
			Debug.LogException(ex);

			// 返回空数组
			return new ChallengeGroupConfigProto[0];
		}

		fieldHeaderLine = configs[0];
		typeHeaderLine = configs[1];
		commentHeaderLine = configs[2];
		ChallengeGroupConfigProto[] localConfigs = new ChallengeGroupConfigProto[configs.Length - 3];
		for (int i = 3; i < configs.Length; i++)
		{
			// Unlike the tables with text columns, rows here are split on plain commas with no
			// quote handling.
			string[] parts = configs[i].Split(new string[] { "," }, StringSplitOptions.None);
			ChallengeGroupConfigProto cc = new ChallengeGroupConfigProto();
			cc.groupId = int.Parse(parts[0]);
			// bool.Parse accepts True or False in any letter case, and WriteConfigs writes
			// bool.ToString, which gives True or False, so the column reads back.
			cc.isRandom = bool.Parse(parts[1]);
			cc.challengeSequence = StringUtils.ToIntArray(parts[2]);
			localConfigs[i - 3] = cc;
		}
		return localConfigs;
	}

	private static void WriteConfigs(ChallengeGroupConfigProto[] configs)
	{
		var infos = new List<string>();
		infos.Add(fieldHeaderLine);
		infos.Add(typeHeaderLine);
		infos.Add(commentHeaderLine);
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeGroupConfigProto cc = configs[i];
			// The sequence column is written with StringUtils.BuildString and read back with
			// StringUtils.ToIntArray.
			infos.Add(string.Join(",", new string[] {
				cc.groupId.ToString(),
				cc.isRandom.ToString(),
				StringUtils.BuildString(cc.challengeSequence)
			}));
		}
		ConfigurationUtils.WriteFile("/Tables/Challenge/challengeGroup.txt", infos.ToArray());
	}

	#endregion
}
