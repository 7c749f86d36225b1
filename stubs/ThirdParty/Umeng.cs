// Stand-in for the Umeng analytics SDK: records the app's pause/resume/quit, and parses JSON for Umeng.JSON.
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        // What the SDK would have reported, in order.
        public static readonly List<string> Events = new List<string>();

        public static void onPause()
        {
            Events.Add("pause");
        }

        public static void onResume()
        {
            Events.Add("resume");
        }

        public static void onKillProcess()
        {
            Events.Add("kill");
        }
    }

    // A parsed JSON value (decoded by the global JSON stand-in).
    public class JSONNode
    {
        private readonly object _value;

        private JSONNode(object value)
        {
            _value = value;
        }

        // Null when the text is not valid JSON.
        public static JSONNode Parse(string aJSON)
        {
            bool success = false;
            object value = JSON.JsonDecode(aJSON, ref success);
            return success ? new JSONNode(value) : null;
        }
    }
}
