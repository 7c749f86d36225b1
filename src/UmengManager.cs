/*
 * Keeps its object alive across scene loads and reports application pause, resume and quit to
 * Umeng Analytics.
 */
using UnityEngine;
using Umeng;

/// <summary>
/// 挂载到游戏的Main camera上，处理回到程序时的统计工作
/// </summary>
public class UmengManager : MonoBehaviour {
	void Awake(){
		DontDestroyOnLoad(transform.gameObject);

	}

	void OnApplicationPause(bool isPause)
	{
		
		if (isPause) {
			Analytics.onPause();
		} else {
			Analytics.onResume();
		}
	}

	void OnApplicationQuit(){
		Analytics.onKillProcess();
	}
}
