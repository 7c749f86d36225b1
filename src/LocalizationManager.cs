/*
 * Loads a text table once and looks up strings by key. Init picks Chinese or Others from the
 * system language and reads the table. Each line is split on '-'; column 0 is the key, and the
 * column with the index of the language's enum value is the text. A line "A-B" therefore gives "A"
 * for Chinese, which is the key itself, and "B" for Others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
	public enum SystemLanguage
	{
		Chinese = 0,
		Others = 1
	}

	/// <summary>
	/// Language constants compared with Language.
	/// </summary>
	public static class DataType
	{
		public const SystemLanguage CHN = SystemLanguage.Chinese;
	}

	private static LocalizationManager _instance = null;

	private SystemLanguage _language;

	private List<List<string>> langs;

	public SystemLanguage Language
	{
		get
		{
			return _language;
		}
		set
		{
			_language = value;
		}
	}

	private LocalizationManager()
	{
	}

	private void Start()
	{
	}

	public void Init()
	{
		langs = new List<List<string>>();
		Debug.Log("torlatia language:" + Application.systemLanguage);
		if (Application.systemLanguage.ToString().Contains("Chinese"))
		{
			_language = SystemLanguage.Chinese;
		}
		else
		{
			_language = SystemLanguage.Others;
		}
		// langs is null until this point, so LocalizationString must not run before Init.
		LoadLanguage();
	}

	private void Awake()
	{
		_instance = this;
	}

	public static LocalizationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
			}
			return _instance;
		}
	}

	private void LoadLanguage()
	{
		string[] lines = null;
		try
		{
			string content = FileReader.ReadFile("/Tables/localization.txt");
			lines = content.Split(new string[1] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
		}
		catch (Exception)
		{
			Debug.LogWarning("Read file fail/Tables/localization.txt");
		}
		// If the read fails, the table stays empty and every lookup returns an empty string.
		if (lines == null)
		{
			return;
		}
		for (int i = 0; i < lines.Length; i++)
		{
			// A '-' inside a text also splits it, which shifts the columns that follow.
			string[] columns = lines[i].Split('-');
			List<string> row = new List<string>();
			for (int j = 0; j < columns.Length; j++)
			{
				row.Add(columns[j]);
			}
			langs.Add(row);
		}
	}

	public string LocalizationString(string key)
	{
		for (int i = 0; i < langs.Count; i++)
		{
			// The first row with a matching key wins. A key that is not found gives string.Empty.
			if (langs[i][0] == key)
			{
				return langs[i][(int)_language];
			}
		}
		return string.Empty;
	}
}
