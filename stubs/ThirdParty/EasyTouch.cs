// Stand-in for the EasyTouch input package: the types Finger and MovingJoystick name.
using UnityEngine;

public class EasyTouch
{
    public enum GestureType
    {
    }
}

public class EasyJoystick : MonoBehaviour
{
}
