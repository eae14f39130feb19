/*
 * A process-wide publish/subscribe registry keyed by string: each new listener adds itself to a
 * static list, and Send delivers an object to the handlers of every listener whose key matches
 * exactly, case included.
 */
using System;
using System.Collections.Generic;

namespace Us.Standard.UsTools
{
    /// <summary>
    /// 进程内按键名的简单事件：Send(key, obj) 触发该键所有监听者的 OnReceive
    /// </summary>
    public class UsKEvent_Listener
    {
        /// <summary>
        /// Also serves as the lock object; each constructed listener stays in this list for the
        /// life of the process.
        /// </summary>
        private static readonly List<UsKEvent_Listener> g_list = new List<UsKEvent_Listener>();

        private readonly string m_key;

        /// <summary>
        /// 收到该键的事件时调用
        /// </summary>
        public event Action<object> OnReceive;

        public UsKEvent_Listener(string key)
        {
            m_key = key;
            lock (g_list)
            {
                g_list.Add(this);
            }
        }

        /// <summary>
        /// 向该键的所有监听者发出事件
        /// </summary>
        public static void Send(string key, object obj)
        {
            List<UsKEvent_Listener> targets;
            lock (g_list)
            {
                // Matches are copied under the lock and invoked after it is released, so handlers
                // run without holding it, and listeners they create do not receive this send.
                targets = g_list.FindAll(x => x.m_key == key);
            }
            foreach (UsKEvent_Listener l in targets)
            {
                // Handlers run synchronously on the sender's thread; an exception from one stops
                // delivery to the listeners after it.
                l.OnReceive?.Invoke(obj);
            }
        }
    }
}
