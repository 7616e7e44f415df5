// Stand-in for Android's main looper: the handset's one UI thread, draining a queue in posting order.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace AndroidDevice
{
    /// <summary>
    /// The main thread and its SynchronizationContext, so awaits there resume there. Exceptions
    /// raised on it (which crash an Android app) are kept until Run or WaitUntil rethrows them.
    /// Each process has its own instance: work posted to an ended process is dropped.
    /// </summary>
    internal sealed class MainLooper : SynchronizationContext
    {
        private static readonly object s_lock = new object();
        private static readonly Queue<(MainLooper Owner, SendOrPostCallback Callback, object State)> s_queue = new Queue<(MainLooper, SendOrPostCallback, object)>();
        private static readonly List<Exception> s_errors = new List<Exception>();
        private static int s_busy;
        private static Thread s_thread;

        public static MainLooper Active { get; private set; } = new MainLooper();

        public static bool IsMainThread => Thread.CurrentThread == s_thread;

        /// <summary>
        /// The process ended: a new one gets the thread, and the old one's queued work is dropped.
        /// </summary>
        public static void NewProcess()
        {
            lock (s_lock)
            {
                Active = new MainLooper();
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (s_lock)
            {
                if (this != Active)
                {
                    return;
                }
                if (s_thread == null)
                {
                    s_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                    s_thread.Start();
                }
                s_queue.Enqueue((this, d, state));
                s_busy++;
                Monitor.PulseAll(s_lock);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
            }
            else
            {
                Invoke(() => d(state), Handset.RunTimeout);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the action on the main thread and waits until the queue is idle, then rethrows any
        /// exception raised there meanwhile. On the main thread itself, runs it at once.
        /// </summary>
        public static void Invoke(Action action, TimeSpan timeout)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Active.Post(_ => action(), null);
            lock (s_lock)
            {
                var end = DateTime.UtcNow + timeout;
                while (s_busy > 0)
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        throw new TimeoutException("The main thread did not become idle within " + timeout + ".");
                    }
                    Monitor.Wait(s_lock, left);
                }
            }
            ThrowErrors();
        }

        public static void ThrowErrors()
        {
            Exception[] errors;
            lock (s_lock)
            {
                errors = s_errors.ToArray();
                s_errors.Clear();
            }
            if (errors.Length == 1)
            {
                ExceptionDispatchInfo.Capture(errors[0]).Throw();
            }
            if (errors.Length > 1)
            {
                throw new AggregateException("The app crashed on the main thread.", errors);
            }
        }

        private static void Loop()
        {
            while (true)
            {
                (MainLooper Owner, SendOrPostCallback Callback, object State) item;
                lock (s_lock)
                {
                    while (s_queue.Count == 0)
                    {
                        Monitor.Wait(s_lock);
                    }
                    item = s_queue.Dequeue();
                }
                try
                {
                    if (item.Owner == Active)
                    {
                        SetSynchronizationContext(item.Owner);
                        item.Callback(item.State);
                    }
                }
                catch (Exception e)
                {
                    lock (s_lock)
                    {
                        s_errors.Add(e);
                    }
                }
                finally
                {
                    lock (s_lock)
                    {
                        s_busy--;
                        Monitor.PulseAll(s_lock);
                    }
                }
            }
        }
    }
}
