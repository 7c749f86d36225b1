using UnityEngine;

namespace Scripts.Utils
{
    public static class Math
    {
        /// <summary>
        /// The point at t (0..1) of the cubic Bezier from start to end whose two inner points are
        /// both control.
        /// </summary>
        public static Vector3 CalculateCubicBezierPoint(float t, Vector3 start, Vector3 control, Vector3 end)
        {
            float u = 1 - t;
            return u * u * u * start + 3 * u * u * t * control + 3 * u * t * t * control + t * t * t * end;
        }
    }
}
