/*
 * Gives subclass T one shared instance: the getter reuses a T found in the scene or else builds a
 * new GameObject carrying it, Awake adopts the first instance to wake, and quitting clears the
 * stored reference.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
	
	private static T m_Instance = null;
	
	/** 
         *  这样写是为了可以访问 instance 属性来轻松访问单件类，同时
         *　如果单件类还没被实例化的话，可以在此时实例化
         */
    public static T instance{
		get{
			if(m_Instance == null){
				m_Instance = FindObjectOfType (typeof(T)) as T;
				
				if (m_Instance == null)
				{
					m_Instance = new GameObject("Singleton of " + typeof (T).ToString(), typeof (T)).GetComponent<T>();
                    // Init runs only for instances created here, not for ones found in the scene
                    // or adopted in Awake.
                    m_Instance.Init();
				}
			}
			
			return m_Instance;
		}
	}
     void Awake()
    {
        if (m_Instance == null) {
            m_Instance = this as T;
        }
    }
    public virtual void Init(){

    }
	/** 
     *  在游戏退出时删除自己
     */
    void OnApplicationQuit(){
		m_Instance = null;
	}
}
