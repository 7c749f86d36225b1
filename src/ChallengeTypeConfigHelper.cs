/*
 * Caches the challenge type table from its text file, finds rows by challenge type, and writes
 * rows back after the three header lines kept from the last successful read. Text columns are
 * split and written with the quote-aware table helpers so commas inside them are kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ChallengeTypeConfigHelper
{
	public static bool anyChange;

	/// <summary>
	/// Returns the first row whose challengeType matches, reading the file on first use, or null
	/// when none does.
	/// </summary>
	public static ChallengeTypeConfigProto GetConfigById(int challengeType)
	{
		ChallengeTypeConfigProto[] configs = GetConfigs();
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeTypeConfigProto cc = configs[i];
			if (cc.challengeType == challengeType)
			{
				return cc;
			}
		}
		return null;
	}

	public static ChallengeTypeConfigProto[] GetConfigs()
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
	private static ChallengeTypeConfigProto[] _localConfigs;

	private static ChallengeTypeConfigProto[] ReadConfigs()
	{
		ConfigurationUtils.InitFile("/Tables/Challenge/challengeType.txt");
		string[] configs = null;
		try
		{
			configs = ConfigurationUtils.ReadFile("/Tables/Challenge/challengeType.txt");
		}
		catch (Exception ex)
		{
			Debug.LogError("Read file fail:/Tables/Challenge/challengeType.txt");
			Debug.LogException(ex);

			// 返回空数组
			return new ChallengeTypeConfigProto[0];
		}

		// Three header lines come first, and line i from 3 on becomes row i - 3, so even an empty
		// table needs those three lines.
		fieldHeaderLine = configs[0];
		typeHeaderLine = configs[1];
		commentHeaderLine = configs[2];
		ChallengeTypeConfigProto[] localConfigs = new ChallengeTypeConfigProto[configs.Length - 3];
		for (int i = 3; i < configs.Length; i++)
		{
			// Each row has five columns: type, description and three parameter strings, and quoted
			// fields may hold commas.
			string[] parts = StringUtils.SplitTableLine(configs[i]);
			ChallengeTypeConfigProto cc = new ChallengeTypeConfigProto();
			cc.challengeType = int.Parse(parts[0]);
			cc.description = parts[1];
			cc.param1 = parts[2];
			cc.param2 = parts[3];
			cc.param3 = parts[4];
			localConfigs[i - 3] = cc;
		}
		return localConfigs;
	}

	private static void WriteConfigs(ChallengeTypeConfigProto[] configs)
	{
		var infos = new List<string>();
		infos.Add(fieldHeaderLine);
		infos.Add(typeHeaderLine);
		infos.Add(commentHeaderLine);
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeTypeConfigProto cc = configs[i];
			// Columns are written in the order ReadConfigs reads them; only the numeric type skips
			// ToTableField.
			infos.Add(string.Join(",", new string[] {
				cc.challengeType.ToString(),
				StringUtils.ToTableField(cc.description),
				StringUtils.ToTableField(cc.param1),
				StringUtils.ToTableField(cc.param2),
				StringUtils.ToTableField(cc.param3)
			}));
		}
		ConfigurationUtils.WriteFile("/Tables/Challenge/challengeType.txt", infos.ToArray());
	}

	#endregion
}
