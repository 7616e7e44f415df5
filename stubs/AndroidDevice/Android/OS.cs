// Stand-in for Android.OS: bundles, the build version and wake locks, recorded on the Handset.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidDevice;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value : null;

        internal bool IsEmpty => _values.Count == 0;

        internal void PutString(string key, string value) => _values[key] = value;
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33,
    }

    public static class Build
    {
        /// <summary>
        /// The handset runs Android 13.
        /// </summary>
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Release => "13";
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
    }

    public class PowerManager : Java.Lang.Object
    {
        internal static readonly PowerManager Instance = new PowerManager();

        public static PowerManager FromContext(Context context) => Instance;

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(tag);

        /// <summary>
        /// Each Acquire and Release is recorded in Handset.WakeLocks; releasing a lock that is
        /// not held throws, as Android does.
        /// </summary>
        public class WakeLock : Java.Lang.Object
        {
            private readonly string _tag;
            private int _held;

            internal WakeLock(string tag)
            {
                _tag = tag;
            }

            public void Acquire()
            {
                _held++;
                Handset.WakeLocks.Enqueue((_tag, true));
            }

            public void Release()
            {
                if (_held == 0)
                {
                    throw new InvalidOperationException("WakeLock under-locked " + _tag);
                }
                _held--;
                Handset.WakeLocks.Enqueue((_tag, false));
            }
        }
    }
}
