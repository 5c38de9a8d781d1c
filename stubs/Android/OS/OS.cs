// Stand-in for Mono.Android: Android.OS (bundle, wake locks, external storage) and namespaces used for nothing.
using System;
using Android.Host;

namespace Android.OS
{
    public class Bundle
    {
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
            return new WakeLock();
        }

        public class WakeLock
        {
            public void Acquire()
            {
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
