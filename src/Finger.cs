using UnityEngine;

/**
 * This class is the representation of an activated touche. The Finger ID is native Unity iOS and Android
 */
public class Finger{
	
	/// <summary>
	/// Holds the native Unity finger id on iOS and Android.
	/// </summary>
	public int 					fingerIndex;
	/// <summary>
	/// A value above one means a multi-finger gesture, which also fills complexStartPosition.
	/// </summary>
	public int 					touchCount; // To know if the gesture is complex
	
	public Vector2  			startPosition;
	public Vector2  			complexStartPosition; // The start position of the second touch
	
	public Vector2			    position; // Position of the finger
	public Vector2				deltaPosition; // Delta position since last update
	public Vector2			    oldPosition; // Previous position on the screen
	
	public int					tapCount; // number of touch
	
	public float				deltaTime; // The amount of time that has passed since the last state change.
	
	public TouchPhase  			phase;
	public EasyTouch.GestureType   	gesture;
	public GameObject		    pickedObject; // Picked game object
	public Camera			    pickedCamera; // Picked camera
	/// <summary>
	/// Describes pickedCamera, so it is only meaningful when a camera was picked.
	/// </summary>
	public bool					isGuiCamera;

}
