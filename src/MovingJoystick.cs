using UnityEngine;
[System.Serializable]
public class MovingJoystick {
	// The name of the joystick
	public string			joystickName;	
	
	
	// The axis value in  0-1 range
	public Vector2			joystickAxis;
	
	// The joystick value
	public Vector2			joystickValue;

	// Reference on the joystick
	
	public EasyJoystick		joystick;
			
	// Use to get the angle in deg of the finger direction
	public float Axis2Angle( bool inDegree = true ){
		// Atan2(x, y) measures from the up axis toward +x, so axis (1,0) gives 90 and (0,1) gives
		// 0.
		float angle = Mathf.Atan2(joystickAxis.x , joystickAxis.y);
		if(inDegree){
			return angle * Mathf.Rad2Deg;
		}
		else{
			return angle;
		}
		
	}
}
