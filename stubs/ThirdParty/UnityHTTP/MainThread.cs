// Stand-in plumbing for UnityHTTP: hands a callback to the main thread.
// TEMPORARY: until the engine has Engine.Post, callbacks wait in a queue that nothing drains.
using System;
using System.Collections.Generic;

namespace UnityHTTP
{
    internal static class MainThread
    {
        private static readonly Queue<Action> Pending = new Queue<Action>();

        internal static void Post(Action action)
        {
            lock (Pending)
            {
                Pending.Enqueue(action);
            }
        }
    }
}
