/*
 * Caches the challenge settings table, which holds pairs of reward lower and upper limits, from
 * its text file. It writes the table back behind the three header lines captured on read, and
 * looks rows up by lower limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ChallengeSettingsConfigHelper
{
	public static bool anyChange;

	/// <summary>
	/// The parameter is matched against rewardLowerLimit; the first match wins and null means none.
	/// </summary>
	public static ChallengeSettingsConfigProto GetConfigById(int rewardLowerLimit)
	{
		ChallengeSettingsConfigProto[] configs = GetConfigs();
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeSettingsConfigProto cc = configs[i];
			if (cc.rewardLowerLimit == rewardLowerLimit)
			{
				return cc;
			}
		}
		return null;
	}

	public static ChallengeSettingsConfigProto[] GetConfigs()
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
	private static ChallengeSettingsConfigProto[] _localConfigs;

	private static ChallengeSettingsConfigProto[] ReadConfigs()
	{
		ConfigurationUtils.InitFile("/Tables/Challenge/challengeSettings.txt");
		string[] configs = null;
		try
		{
			configs = ConfigurationUtils.ReadFile("/Tables/Challenge/challengeSettings.txt");
		}
		catch (Exception ex)
		{
			// On a read failure the table is empty and the headers keep their earlier values,
			// which are empty on a first read and so stop SaveConfig.
			Debug.LogError("Read file fail:/Tables/Challenge/challengeSettings.txt");
			Debug.LogException(ex);

			// 返回空数组
			return new ChallengeSettingsConfigProto[0];
		}

		fieldHeaderLine = configs[0];
		typeHeaderLine = configs[1];
		commentHeaderLine = configs[2];
		ChallengeSettingsConfigProto[] localConfigs = new ChallengeSettingsConfigProto[configs.Length - 3];
		for (int i = 3; i < configs.Length; i++)
		{
			string[] parts = configs[i].Split(new string[] { "," }, StringSplitOptions.None);
			ChallengeSettingsConfigProto cc = new ChallengeSettingsConfigProto();
			cc.rewardLowerLimit = int.Parse(parts[0]);
			cc.rewardUpperLimit = int.Parse(parts[1]);
			localConfigs[i - 3] = cc;
		}
		return localConfigs;
	}

	private static void WriteConfigs(ChallengeSettingsConfigProto[] configs)
	{
		var infos = new List<string>();
		infos.Add(fieldHeaderLine);
		infos.Add(typeHeaderLine);
		infos.Add(commentHeaderLine);
		for (int i = 0; i < configs.Length; i++)
		{
			ChallengeSettingsConfigProto cc = configs[i];
			// Each row is written as lower,upper, the column order ReadConfigs parses.
			infos.Add(string.Join(",", new string[] {
				cc.rewardLowerLimit.ToString(),
				cc.rewardUpperLimit.ToString()
			}));
		}
		ConfigurationUtils.WriteFile("/Tables/Challenge/challengeSettings.txt", infos.ToArray());
	}

	#endregion
}
