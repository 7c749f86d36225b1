using UnityEngine;
using SnakeBalls;

/// <summary>
/// Has no behaviour. The component is present only as a marker.
/// </summary>
public class Bar_Collider : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		
	}
}
