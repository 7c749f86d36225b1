using UnityEngine;

namespace Scripts.Utils
{
    public static class Utils
    {
        /// <summary>
        /// A short vibration, e.g. when a block breaks.
        /// </summary>
        public static void Vibrate()
        {
            Handheld.Vibrate();
        }
    }
}
