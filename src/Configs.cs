/*
 * Holds app-wide settings in one lazily created instance: a share content list, an app id field,
 * and the IsDevServer flag, which starts as true.
 */
using System.Collections.Generic;

public class Configs
{
	private static Configs _instance;

	private List<string> _shareContent = new List<string>();

	public string TENJIN_APP_ID = "YOUR_TENJIN_APP_ID";

	private bool _isDevServer = true;

	public static Configs Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Configs();
			}
			return _instance;
		}
	}

	public void LoadConfig()
	{
	}

	public void SaveConfig()
	{
	}

	public bool IsDevServer
	{
		get
		{
			return _isDevServer;
		}
		set
		{
			_isDevServer = value;
		}
	}
}
