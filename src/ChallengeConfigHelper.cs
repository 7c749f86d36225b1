/*
 * Loads the challenge table from a text file into a cached array of ChallengeConfigProto, looks
 * rows up by challenge id, and writes the cache back in the same layout. The three header lines
 * captured by a read are replayed on write so the file keeps its header block.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ChallengeConfigHelper
{
	public static bool anyChange;

	/// <summary>
	/// Linear scan that returns the first row with the id, or null when none matches; the first
	/// call triggers the file read.
	/// </summary>
	public static ChallengeConfigProto GetConfigById(int challengeId)
	{
		ChallengeConfigProto[] configs = GetConfigs();
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeConfigProto cc = configs[i];
			if (cc.challengeId == challengeId)
			{
				return cc;
			}
		}
		return null;
	}

	public static ChallengeConfigProto[] GetConfigs()
	{
		// Read lazily on first use; LoadConfigs forces a fresh read that replaces the cache.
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

	/// <summary>
	/// Writes the cached table; nothing is written while no read has got the file's headers.
	/// </summary>
	public static void SaveConfig()
	{
		if (string.IsNullOrEmpty(fieldHeaderLine)) return;
		WriteConfigs(_localConfigs);
	}

	#region 读写本地配置文件

	private static string fieldHeaderLine = string.Empty;
	private static string typeHeaderLine = string.Empty;
	private static string commentHeaderLine = string.Empty;
	private static ChallengeConfigProto[] _localConfigs;

	private static ChallengeConfigProto[] ReadConfigs()
	{
		ConfigurationUtils.InitFile("/Tables/Challenge/challenge.txt");
		string[] configs = null;
		try
		{
			configs = ConfigurationUtils.ReadFile("/Tables/Challenge/challenge.txt");
		}
		catch (Exception ex)
		{
			// A read failure is logged and yields an empty table, and the header fields keep the
			// values they had before.
			Debug.LogError("Read file fail:/Tables/Challenge/challenge.txt");
			Debug.LogException(ex);

			// 返回空数组
			return new ChallengeConfigProto[0];
		}

		// The first three lines are headers kept for writing back; data starts at line index 3, so
		// a file of 5 lines gives 2 configs, with line i stored in slot i - 3.
		fieldHeaderLine = configs[0];
		typeHeaderLine = configs[1];
		commentHeaderLine = configs[2];
		ChallengeConfigProto[] localConfigs = new ChallengeConfigProto[configs.Length - 3];
		for (int i = 3; i < configs.Length; i++)
		{
			// Commas split the columns; a field that holds commas is written in quotes.
			string[] parts = StringUtils.SplitTableLine(configs[i]);
			ChallengeConfigProto cc = new ChallengeConfigProto();
			cc.challengeId = int.Parse(parts[0]);
			cc.challengeType = int.Parse(parts[1]);
			cc.description = parts[2];
			cc.param1 = parts[3];
			cc.param2 = parts[4];
			cc.param3 = parts[5];
			localConfigs[i - 3] = cc;
		}
		return localConfigs;
	}

	private static void WriteConfigs(ChallengeConfigProto[] configs)
	{
		var infos = new List<string>();
		infos.Add(fieldHeaderLine);
		infos.Add(typeHeaderLine);
		infos.Add(commentHeaderLine);
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeConfigProto cc = configs[i];
			// Text columns go through ToTableField, so they are written in the quoted form that
			// SplitTableLine reads; the two numeric columns are written as plain numbers.
			infos.Add(string.Join(",", new string[] {
				cc.challengeId.ToString(),
				cc.challengeType.ToString(),
				StringUtils.ToTableField(cc.description),
				StringUtils.ToTableField(cc.param1),
				StringUtils.ToTableField(cc.param2),
				StringUtils.ToTableField(cc.param3)
			}));
		}
		ConfigurationUtils.WriteFile("/Tables/Challenge/challenge.txt", infos.ToArray());
	}

	#endregion
}
