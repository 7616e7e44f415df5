// Stand-in for Android.App: activities and their lifecycle, the application context and notification channels.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidDevice;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string DataScheme { get; set; }
    }

    /// <summary>
    /// The Handset drives the lifecycle on the main thread: OnCreate, OnStart, OnResume when it
    /// is launched; OnPause, OnStop when it goes to the background; OnStart, OnResume when it
    /// comes back; OnDestroy when it is finished.
    /// </summary>
    public class Activity : Context
    {
        internal enum Stage { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        internal Stage State { get; private set; }

        /// <summary>
        /// The intent that started this activity.
        /// </summary>
        public Intent Intent { get; set; }

        internal bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        /// <summary>
        /// The back button: the last activity goes to the background; any other is finished.
        /// </summary>
        public virtual void OnBackPressed() => Activities.Back(this);

        public void Finish()
        {
            IsFinishing = true;
            Activities.Post(() => Activities.Finish(this));
        }

        /// <summary>
        /// Replaces this activity by a new instance of its type, which is created again.
        /// </summary>
        public void Recreate() => Activities.Post(() => Activities.Recreate(this));

        internal void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); State = Stage.Created; }
        internal void PerformStart() { OnStart(); State = Stage.Started; }
        internal void PerformResume() { OnResume(); State = Stage.Resumed; }
        internal void PerformPause() { OnPause(); State = Stage.Paused; }
        internal void PerformStop() { OnStop(); State = Stage.Stopped; }
        internal void PerformDestroy() { OnDestroy(); State = Stage.Destroyed; }
    }

    /// <summary>
    /// The app's process-wide context.
    /// </summary>
    public class Application : Context
    {
        private static readonly Application s_instance = new Application();

        public static Context Context => s_instance;
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        /// <summary>
        /// Kept in Handset.NotificationChannels by id.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => Handset.NotificationChannels[channel.Id] = channel;
    }
}
