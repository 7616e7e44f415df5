// Stand-in for Android's activity manager: the app's activity stack and the lifecycle calls it makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidDevice
{
    /// <summary>
    /// The activities of the app, the newest last. Everything here runs on the main thread.
    /// </summary>
    internal static class Activities
    {
        private static readonly List<Activity> s_stack = new List<Activity>();

        public static Activity Current
        {
            get
            {
                lock (s_stack)
                {
                    return s_stack.LastOrDefault();
                }
            }
        }

        public static void Post(Action action) => MainLooper.Active.Post(_ => action(), null);

        /// <summary>
        /// The activity on top is paused, the new one created, started and resumed, then the old
        /// one stopped (or destroyed if it finished or keeps no history).
        /// </summary>
        public static void Start(Activity activity, Intent intent)
        {
            var previous = Current;
            if (previous?.State == Activity.Stage.Resumed)
            {
                previous.PerformPause();
            }
            activity.Intent = intent ?? new Intent(Application.Context, activity.GetType());
            activity.PerformCreate(null);
            if (activity.IsFinishing)
            {
                activity.PerformDestroy();
            }
            else
            {
                Add(activity);
                activity.PerformStart();
                activity.PerformResume();
            }
            if (previous == null)
            {
                return;
            }
            if (previous.IsFinishing || previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                End(previous);
            }
            else if (previous == Current)
            {
                previous.PerformResume();
            }
            else
            {
                previous.PerformStop();
            }
        }

        public static void Finish(Activity activity)
        {
            bool onTop = activity == Current;
            if (!Contains(activity))
            {
                return;
            }
            End(activity);
            if (onTop)
            {
                Resume();
            }
        }

        public static void Recreate(Activity activity)
        {
            if (!Contains(activity))
            {
                return;
            }
            bool resumed = activity.State == Activity.Stage.Resumed;
            Stop(activity);
            activity.PerformDestroy();
            var fresh = (Activity)Activator.CreateInstance(activity.GetType());
            fresh.Intent = activity.Intent;
            lock (s_stack)
            {
                s_stack[s_stack.IndexOf(activity)] = fresh;
            }
            // Android calls onSaveInstanceState before destroying a recreated activity and hands
            // that saved bundle to the new instance; this stub saves no state and passes a new
            // empty Bundle.
            fresh.PerformCreate(new Bundle());
            fresh.PerformStart();
            if (resumed)
            {
                fresh.PerformResume();
            }
        }

        /// <summary>
        /// The back button's default: the last activity goes to the background, any other
        /// finishes.
        /// </summary>
        public static void Back(Activity activity)
        {
            if (Count > 1)
            {
                activity.Finish();
            }
            else
            {
                Pause();
            }
        }

        public static void Pause()
        {
            var top = Current;
            if (top != null)
            {
                Stop(top);
            }
        }

        public static void Resume()
        {
            var top = Current;
            if (top?.State == Activity.Stage.Stopped)
            {
                top.PerformStart();
            }
            if (top?.State == Activity.Stage.Started || top?.State == Activity.Stage.Paused)
            {
                top.PerformResume();
            }
        }

        /// <summary>
        /// The process ends: every activity is stopped and destroyed.
        /// </summary>
        public static void EndAll()
        {
            while (Current != null)
            {
                // When Android kills a process it does not guarantee that onStop or onDestroy run;
                // this stub runs both for every activity on the stack.
                End(Current);
            }
        }

        private static void Stop(Activity activity)
        {
            if (activity.State == Activity.Stage.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.State == Activity.Stage.Started || activity.State == Activity.Stage.Paused)
            {
                activity.PerformStop();
            }
        }

        private static void End(Activity activity)
        {
            lock (s_stack)
            {
                s_stack.Remove(activity);
            }
            Stop(activity);
            activity.PerformDestroy();
        }

        private static void Add(Activity activity)
        {
            lock (s_stack)
            {
                s_stack.Add(activity);
            }
        }

        private static int Count
        {
            get
            {
                lock (s_stack)
                {
                    return s_stack.Count;
                }
            }
        }

        private static bool Contains(Activity activity)
        {
            lock (s_stack)
            {
                return s_stack.Contains(activity);
            }
        }
    }
}
