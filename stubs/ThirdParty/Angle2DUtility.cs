// Stand-in for UniUtilities' Angle2DUtility: angles in degrees, counter-clockwise from +X.
using UnityEngine;

namespace UniUtilities
{
    public static class Angle2DUtility
    {
        public static float Angle(Vector2 v)
        {
            return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        }

        public static Vector2 VectorFromAngle(float degrees)
        {
            float r = degrees * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(r), Mathf.Sin(r));
        }
    }
}
