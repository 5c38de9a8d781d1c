// Stand-in for Mono.Android: Android.OS (bundle of string arrays, wake locks, external storage) and namespaces used for nothing.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Host;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string[]> values = new Dictionary<string, string[]>();

        public void PutStringArray(string key, string[] value)
        {
            values[key] = value;
        }

        public string[] GetStringArray(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        ScreenDim = 0x6,
        Full = 0x1a,
        AcquireCausesWakeup = 0x10000000
    }

    public class PowerManager
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
        {
            // The flags and tag are ignored here; Android uses the flags to choose the lock level.
            return new WakeLock();
        }

        /// <summary>counted as Android counts it: held until each Acquire is released; the device shows it held</summary>
        public class WakeLock
        {
            int count;

            public void Acquire()
            {
                lock (this)
                    if (count++ == 0)
                        Interlocked.Increment(ref Device.heldWakeLocks);
            }

            public void Release()
            {
                lock (this)
                {
                    if (count == 0)
                        throw new InvalidOperationException("WakeLock under-locked");
                    if (--count == 0)
                        Interlocked.Decrement(ref Device.heldWakeLocks);
                }
            }
        }
    }

    public static class Environment
    {
        public static readonly string DirectoryPictures = "Pictures";

        /// <summary>external storage lies below the device's data folder</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(Device.DataDir, "sdcard", type));
        }
    }
}

// namespaces the app imports and uses nothing from (a namespace exists in an assembly only through a type in it)
namespace Android.Telephony { internal static class Namespace { } }
namespace Android.Media { internal static class Namespace { } }
namespace Android.Net.Wifi { internal static class Namespace { } }
namespace Java.Net { internal static class Namespace { } }

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
    }
}
