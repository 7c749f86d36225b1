/*
 * Runs callbacks after a delay through coroutines on one scene object that stores itself as a
 * static instance in Awake; GetInstance returns null until that Awake runs.
 */
using System.Collections;
using UnityEngine;

public class DelayToInvoke : MonoBehaviour
{
    private static DelayToInvoke instance = null;
	void Awake () 
	{  
		if (instance)  
		{  
			Debug.LogError("Constructor twice!!!");
		}
		// A second instance only logs an error and then replaces the first.
		instance = this;  
	}

    public static IEnumerator DelayToInvokeDo(System.Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }

    public void DelayToCall(System.Action action, float delayTime)
    {
        StartCoroutine(DelayToInvokeDo(()=>{
            action();
        }, delayTime));
    }

    public static DelayToInvoke GetInstance()
    {
        return instance;
    }

    public  void StopCoroutines()
        {
            StopAllCoroutines();
        }
}
