/*
 * Keeps a table of multicast callbacks keyed by ETYPE and fires them on demand, acting as a simple
 * event bus. Registering goes through beginAddListener, which creates the key with a null entry
 * and rejects a delegate whose runtime type differs from the one already stored; Delegate.Combine
 * then appends the handler. Removing runs the same kind of check, applies Delegate.Remove, and
 * endRemoveListener drops the key once its list is empty. Every notify overload looks up the key,
 * invokes the combined handler with its arguments, logs any exception's stack trace instead of
 * rethrowing it, and reports whether a handler was present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Core.Message
{
    public class MessageHandlerDelegate<ETYPE>
    {
        public MessageHandlerDelegate()
        {
        }

        void cleanup()
        {
            m_eventTable.Clear();
        }



        /// <summary>
        /// Runs before every addListener. The null placeholder lets the caller's indexer read
        /// succeed for a new key, and Delegate.Combine(null, h) then yields h alone. The type check
        /// keeps each key's invocation list to one delegate type, so the casts in the add and
        /// notify methods hold. On a mismatch the exception is thrown before anything is combined,
        /// so at most the placeholder has been added.
        /// </summary>
        void beginAddListener(ETYPE type, Delegate listener)
        {
            if (!m_eventTable.ContainsKey(type))
            {
                m_eventTable.Add(type, null);
            }

            Delegate d = m_eventTable[type];
            if (d != null && d.GetType() != listener.GetType())
            {
                throw new ListenerException(string.Format("Attempting to add listener with inconsistensignature for event type {0}. Current listeners have type {1} and listener being added has type {2}", type, d.GetType().Name, listener.GetType().Name));
            }
        }

        /// <summary>
        /// Validates a removal before it happens: a key holding null, or holding a delegate of
        /// another runtime type, throws ListenerException. An absent key passes through silently,
        /// so in that case the caller's following indexer read on m_eventTable throws
        /// KeyNotFoundException instead.
        /// </summary>
        void beginRemoveListener(ETYPE type, Delegate listener)
        {
            if (m_eventTable.ContainsKey(type))
            {
                Delegate d = m_eventTable[type];

                if (d == null)
                {
                    throw new ListenerException(string.Format("Attempting to remove listener with for eventtype \"{0}\" but current listener is null.", type));
                }
                else if (d.GetType() != listener.GetType())
                {
                    throw new ListenerException(string.Format("Attempting to remove listener withinconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", type, d.GetType().Name, listener.GetType().Name));
                }
            }
        }

        /// <summary>
        /// Runs after Delegate.Remove. Once the last handler is gone the entry is null, and
        /// removing the key stops the table from collecting empty entries and makes notify return
        /// false for it. Example: add h1, add h2, then remove h1 leaves h2 and the key stays;
        /// removing h2 leaves null and the key is deleted.
        /// </summary>
        void endRemoveListener(ETYPE type)
        {
            if (m_eventTable[type] == null)
            {
                m_eventTable.Remove(type);
            }
        }

        void beginNotify(ETYPE type)
        {
        }


        /// <summary>
        /// Maps each event key to its combined delegate. A null value is left by beginAddListener
        /// for a new key and by a removal that empties the list; endRemoveListener clears the
        /// second case. It is protected, so subclasses can read or seed it directly.
        /// </summary>
        protected Dictionary<ETYPE, Delegate> m_eventTable = new Dictionary<ETYPE, Delegate>();


        /// <summary>
        /// Combine appends, so handlers run in registration order. Adding the same handler twice
        /// makes it run twice per notify.
        /// </summary>
        public void addListener(ETYPE type, DelegateDef.Handler handler)
        {
            beginAddListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Combine((DelegateDef.Handler)m_eventTable[type], handler);
        }

        /// <summary>
        /// Registers exactly like the non-generic overload, into the same per-key list.
        /// </summary>
        public void addListener<T>(ETYPE type, DelegateDef.Handler handler)
        {
            beginAddListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Combine((DelegateDef.Handler)m_eventTable[type], handler);
        }

        public void addListener<T, U>(ETYPE type, DelegateDef.Handler handler)
        {
            beginAddListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Combine((DelegateDef.Handler)m_eventTable[type], handler);
        }

        public void addListener<T, U, V>(ETYPE type, DelegateDef.Handler handler)
        {
            beginAddListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Combine((DelegateDef.Handler)m_eventTable[type], handler);
        }

        public void addListener<T, U, V, K>(ETYPE type, DelegateDef.Handler handler)
        {
            beginAddListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Combine((DelegateDef.Handler)m_eventTable[type], handler);
        }

        public void addListener<T, U, V, K, M>(ETYPE type, DelegateDef.Handler handler)
        {
            beginAddListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Combine((DelegateDef.Handler)m_eventTable[type], handler);
        }

        /// <summary>
        /// Delegate.Remove takes out the last occurrence of handler and returns the list unchanged
        /// if the handler was never added. When nothing is left it returns null, which
        /// endRemoveListener then acts on.
        /// </summary>
        public void removeListener(ETYPE type, DelegateDef.Handler handler)
        {
            beginRemoveListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Remove((DelegateDef.Handler)m_eventTable[type], handler);
       
            endRemoveListener(type);
        }

        public void removeListener<T>(ETYPE type, DelegateDef.Handler handler)
        {
            beginRemoveListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Remove((DelegateDef.Handler)m_eventTable[type], handler);

            endRemoveListener(type);
        }

        public void removeListener<T, U>(ETYPE type, DelegateDef.Handler handler)
        {
            beginRemoveListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Remove((DelegateDef.Handler)m_eventTable[type], handler);

            endRemoveListener(type);
        }

        public void removeListener<T, U, V>(ETYPE type, DelegateDef.Handler handler)
        {
            beginRemoveListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Remove((DelegateDef.Handler)m_eventTable[type], handler);

            endRemoveListener(type);
        }

        public void removeListener<T, U, V, K>(ETYPE type, DelegateDef.Handler handler)
        {
            beginRemoveListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Remove((DelegateDef.Handler)m_eventTable[type], handler);

            endRemoveListener(type);
        }

        public void removeListener<T, U, V, K, M>(ETYPE type, DelegateDef.Handler handler)
        {
            beginRemoveListener(type, handler);

            m_eventTable[type] = (DelegateDef.Handler)Delegate.Remove((DelegateDef.Handler)m_eventTable[type], handler);

            endRemoveListener(type);
        }

        /// <summary>
        /// Passes both objects to every handler of the key. It returns true whenever a non-null
        /// handler was found, even if that handler threw. It returns false when the key is absent
        /// or holds a delegate that is not a DelegateDef.Handler.
        /// </summary>
        public bool notify3(ETYPE type, System.Object obj1, System.Object obj2)
        {
            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        // A multicast call stops at the first handler that throws, so any handlers
                        // after it in the list are skipped for this notify.
                        callback(obj1, obj2);
                    }
                    catch (Exception e)
                    {
                        // Only the stack trace is logged, not the message, and the exception is
                        // swallowed, so the caller never sees it.
                        Debug.LogError(e.StackTrace);
                    }
                    

                    return true;
                }
            }

            return false;
        }

        public bool notify2(ETYPE type, System.Object obj1)
        {
            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        callback(obj1);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.StackTrace);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Argument-free variant, with the same lookup, logging and return rules as notify3.
        /// </summary>
        public bool notify(ETYPE type)
        {
            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        callback();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.StackTrace);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same lookup and true/false rule as notify3, forwarding one typed argument.
        /// </summary>
        public bool notify<T>(ETYPE type, T arg)
        {
            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        callback(arg);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.StackTrace);
                    }

                    return true;
                }
            }

            return false;
        }

        public bool notify<T, U>(ETYPE type, T arg1, U arg2)
        {
            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        callback(arg1, arg2);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.StackTrace);
                    }

                    return true;
                }
            }

            return false;

        }

        public bool notify<T, U, V>(ETYPE type, T arg1, U arg2, V arg3)
        {

            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        callback(arg1, arg2, arg3);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.StackTrace);
                    }

                    return true;
                }
            }

            return false;
        }

        public bool notify<T, U, V, K>(ETYPE type, T arg1, U arg2, V arg3, K arg4)
        {
            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        callback(arg1, arg2, arg3, arg4);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.StackTrace);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Widest overload, forwarding five arguments; like the others it returns true once a
        /// handler has been invoked, whether or not it threw.
        /// </summary>
        public bool notify<T, U, V, K, M>(ETYPE type, T arg1, U arg2, V arg3, K arg4, M arg5)
        {
            beginNotify(type);

            Delegate callDelegate;
            if (m_eventTable.TryGetValue(type, out callDelegate))
            {
                DelegateDef.Handler callback = callDelegate as DelegateDef.Handler;
                if (callback != null)
                {
                    try
                    {
                        callback(arg1, arg2, arg3, arg4, arg5);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.StackTrace);
                    }

                    return true;
                }
            }

            return false;
        }

    }

    /// <summary>
    /// Thrown by beginAddListener when the stored delegate has another runtime type than the new
    /// listener, and by beginRemoveListener when the stored delegate is null or has another type.
    /// </summary>
    public class ListenerException : Exception
    {
        public ListenerException(string msg) : base(msg)
        {

        }
    }
}
