// Stand-in for Mono.Android: Android.App activities and the application context.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();

        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        internal View ContentView { get; private set; }

        public Window Window { get; } = new Window();

        public LayoutInflater LayoutInflater
        {
            get { return new LayoutInflater(this); }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual Dialog OnCreateDialog(int id) { return null; }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// OnCreate always gets a null bundle here, so saved instance state never comes back,
        /// unlike Android after an activity is recreated.
        /// </summary>
        internal void PerformCreate() { OnCreate(null); }
        internal void PerformStart() { OnStart(); }
        internal void PerformResume() { OnResume(); }

        public void SetContentView(int layoutResId)
        {
            ContentView = new LayoutInflater(this).Inflate(layoutResId, null);
        }

        public View FindViewById(int id)
        {
            return ContentView == null ? null : ContentView.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public override void StartActivity(Intent intent)
        {
            Device.StartActivity(this, intent, null);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartActivity(this, intent, requestCode);
        }

        public void Finish()
        {
            Device.Finish(this);
        }

        /// <summary>
        /// The action runs at once on the caller's thread while holding the device's UI lock,
        /// whereas Android posts it to the UI thread when called from another thread.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            lock (Device.UiLock)
            {
                action();
            }
        }

        public void ShowDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var dialog))
            {
                dialog = OnCreateDialog(id);
                if (dialog == null)
                    return;
                managedDialogs[id] = dialog;
            }
            dialog.Show();
        }
    }
}
