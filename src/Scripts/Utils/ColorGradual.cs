using UnityEngine;

namespace Scripts.Utils
{
    public static class ColorGradual
    {
        /// <summary>
        /// The colour of item index of count, running from start at the first to end at the last.
        /// </summary>
        public static Color GetColorGradual(Color start, Color end, int index, int count)
        {
            if (count <= 1)
            {
                return start;
            }
            return Color.Lerp(start, end, (float)index / (count - 1));
        }
    }
}
