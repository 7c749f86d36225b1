using System;
using UnityEngine;

namespace Scripts.Utils
{
    public static class TimeUtil
    {
        /// <summary>
        /// Records today's login: the login-day count grows once per calendar day.
        /// </summary>
        public static void SaveDateTime()
        {
            string today = DateTime.Now.ToString("yyyyMMdd");
            if (PlayerPrefs.GetString("LoginDate", string.Empty) != today)
            {
                PlayerPrefs.SetString("LoginDate", today);
                PlayerPrefs.SetInt("LoginDays", DaysToLogin() + 1);
            }
        }

        /// <summary>
        /// The number of days on which the game was started, counted by SaveDateTime.
        /// </summary>
        public static int DaysToLogin()
        {
            return PlayerPrefs.GetInt("LoginDays", 0);
        }

        /// <summary>
        /// Unix time, in seconds when true, else in milliseconds.
        /// </summary>
        public static long GetTimeStamp(bool inSeconds)
        {
            TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return inSeconds ? (long)span.TotalSeconds : (long)span.TotalMilliseconds;
        }
    }
}
