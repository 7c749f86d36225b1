/*
 * Keeps the GameObject this component is on alive across scene loads.
 */
using UnityEngine;

public class FactoryDontDestroy : MonoBehaviour
{
		void Start ()
		{

		}

		void Awake ()
		{
				DontDestroyOnLoad (transform.gameObject);
		}
}
