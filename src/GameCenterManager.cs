/*
 * Signs the local user in through Unity's Social API, shows the leaderboard, and reports scores to
 * the "snake_rank" board. ShowRank opens the board when the user is already signed in, and
 * otherwise calls Authenticate. The sign-in callback hides the loading progress in both cases. On
 * success it opens the board and reports the saved high score; on failure it shows a message box.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterManager : MonoBehaviour
{
	private static GameCenterManager _instance = null;

	public bool GameCenterState;

	public string userInfo;

	public bool _hasRequestAuthenticated;

	private GameCenterManager()
	{
	}

	private void Start()
	{
	}

	private void HandleAuthenticated(bool success)
	{
		GameCenterState = success;
		Debug.Log("*** HandleAuthenticated: success = " + success);
		if (success)
		{
			Debug.Log("torlatia game center Authenticate success");
			WindowManager.Instance.HideLoadingProgress();
			Social.ShowLeaderboardUI();
			userInfo = "Username: " + Social.localUser.userName + "\nUser ID: " + Social.localUser.id + "\nIsUnderage: " + Social.localUser.underage;
			// PlayerPrefs.GetInt returns 0 for a missing key, so 0 is reported when no high score
			// is stored.
			int highScore = PlayerPrefs.GetInt("HightScore");
			Instance.ReportScore(highScore);
		}
		else
		{
			Debug.Log("torlatia game center Authenticate fail");
			WindowManager.Instance.HideLoadingProgress();
			NeedOpenGameCenter();
		}
	}

	private void NeedOpenGameCenter()
	{
		WindowManager.Instance.ShowMessageBox("请先打开GameCenter功能");
	}

	public void Authenticate()
	{
		// After one request has been made and GameCenterState is still false, the Social API is
		// not called again; only the message is shown. A call made while the first sign-in is
		// still pending also takes this path.
		if (_hasRequestAuthenticated && !GameCenterState)
		{
			WindowManager.Instance.HideLoadingProgress();
			NeedOpenGameCenter();
			return;
		}
		_hasRequestAuthenticated = true;
		Debug.Log("torlatia game center Authenticate");
		Social.localUser.Authenticate(HandleAuthenticated);
	}

	public static GameCenterManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("GameCenterManager").AddComponent<GameCenterManager>();
			}
			return _instance;
		}
	}

	public void ShowRank()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
			WindowManager.Instance.HideLoadingProgress();
		}
		else
		{
			Authenticate();
		}
	}

	public void ReportScore(int score)
	{
		// Scores are reported only while the user is signed in; otherwise nothing is sent and no
		// callback runs.
		if (Social.localUser.authenticated)
		{
			Social.ReportScore(score, "snake_rank", HandleScoreReported);
		}
	}

	public void HandleScoreReported(bool success)
	{
		Debug.Log("*** HandleScoreReported: success = " + success);
	}

	private void HandleProgressReported(bool success)
	{
		Debug.Log("*** HandleProgressReported: success = " + success);
	}
}
