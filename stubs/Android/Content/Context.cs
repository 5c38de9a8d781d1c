// Stand-in for Mono.Android: Android.Content (contexts, intents, preferences, dialog interfaces).
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.Content
{
    public abstract class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string PowerService = "power";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual Res.Resources Resources
        {
            get { return Res.Resources.System; }
        }

        /// <summary>
        /// Each call builds a new service object, whereas Android hands out the system's shared
        /// service for that name.
        /// </summary>
        public virtual object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case PowerService: return new Android.OS.PowerManager();
                case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
            }
            return null;
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.StartActivity(this, intent, null);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }

    public class Intent
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        /// <summary>
        /// The package context is not used; only the target class is kept.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Type Component { get; private set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value : null;
        }

        /// <summary>
        /// Gives the component's class name, or else the action and data joined by a space, unlike
        /// Android's Intent.toString, which gives a braced summary.
        /// </summary>
        public override string ToString()
        {
            return Component != null ? Component.Name : Action + " " + Data;
        }
    }

    public interface ISharedPreferences : IDisposable
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; private set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        internal static readonly Resources System = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get { return Device.DisplayMetrics; }
        }

        /// <summary>fails as Android does for an id with no drawable file</summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            var name = Device.ResourceName("Drawable", id);
            if (name == null || !Device.HasDrawable(name))
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return new Android.Graphics.Drawables.Drawable(name);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        /// <summary>
        /// The context is ignored, and each call returns a new preferences object.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return new Device.Preferences();
        }
    }
}
