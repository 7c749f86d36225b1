// Stand-in for the Unity engine: UnityEvent, the sign-in service (Social) and SceneManagement.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var l in _listeners.ToArray()) l();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (var l in _listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        bool underage { get; }
    }
}

namespace UnityEngine
{
    // The sign-in service: sign-in answers at once; scores are kept and listed on stdout.
    public static class Social
    {
        private static readonly LocalUser _user = new LocalUser();

        // Stand-in only: whether Authenticate succeeds.
        public static bool SignInSucceeds = true;

        // Stand-in only: the best score reported per leaderboard.
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public static ILocalUser localUser
        {
            get { return _user; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Scores.TryGetValue(board, out var best) || score > best) Scores[board] = score;
            callback?.Invoke(true);
        }

        // The board opens over the game in a later frame, with the scores reported by then.
        public static void ShowLeaderboardUI()
        {
            Engine.Post(() =>
            {
                if (Scores.Count == 0) Console.WriteLine("[leaderboard] no scores");
                foreach (var kv in Scores) Console.WriteLine("[leaderboard] " + kv.Key + ": " + kv.Value);
            });
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string userName { get { return authenticated ? "Player" : ""; } }
            public string id { get { return authenticated ? "local-player" : ""; } }
            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = SignInSucceeds;
                callback?.Invoke(authenticated);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The game only imports this namespace; there is one scene and it is never reloaded.
    public static class SceneManager
    {
    }
}
