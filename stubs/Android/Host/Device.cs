// Stand-in for the Android device: the activity stack and its lifecycle, dialogs, toasts, started intents, wake locks,
// layouts inflated from the app's layout XML, preferences in a file, connectivity, and the commands
// that the device console (stubs/Device) and the tests drive the app with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public enum DeviceNetwork
    {
        Wifi,
        Mobile,
        None
    }

    public class DeviceException : Exception
    {
        public DeviceException(string message) : base(message) { }
    }

    public static class Device
    {
        public static readonly object UiLock = new object();
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<string> toasts = new List<string>();
        static readonly List<string> intents = new List<string>();
        internal static int heldWakeLocks;

        public static Assembly App { get; private set; }
        public static DeviceNetwork Network { get; set; }
        /// <summary>
        /// Fixed at 1080 × 1920 pixels with density 2 in this stub; on Android these values come
        /// from the real screen, so a width share of 0.5 always gives 540 here.
        /// </summary>
        public static Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { Density = 2f, WidthPixels = 1080, HeightPixels = 1920 };

        /// <summary>the device's data folder: HOME</summary>
        public static string DataDir
        {
            get { return System.Environment.GetEnvironmentVariable("HOME"); }
        }

        public static Activity Current
        {
            get { lock (UiLock) return stack.LastOrDefault(); }
        }

        public static Dialog Dialog
        {
            get { lock (UiLock) return dialogs.LastOrDefault(); }
        }

        public static List<string> Toasts
        {
            get { lock (UiLock) return toasts.ToList(); }
        }

        public static List<string> Intents
        {
            get { lock (UiLock) return intents.ToList(); }
        }

        /// <summary>how many wake locks keep the screen on</summary>
        public static int WakeLocks
        {
            get { return heldWakeLocks; }
        }

        /// <summary>loads the app and starts its MainLauncher activity</summary>
        public static void Launch(Assembly app)
        {
            lock (UiLock)
            {
                App = app;
                stack.Clear();
                dialogs.Clear();
                toasts.Clear();
                intents.Clear();
                heldWakeLocks = 0;
                Network = DeviceNetwork.Wifi;
                // .NET gives SpecialFolder.Personal only when this folder exists
                Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));
                var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                StartActivity(Application.Context, new Intent(Application.Context, launcher), null);
            }
        }

        internal static void StartActivity(Context from, Intent intent, int? requestCode)
        {
            lock (UiLock)
            {
                // An intent without a component is only recorded as text in this stub; Android
                // would resolve it or throw ActivityNotFoundException.
                if (intent.Component == null)
                {
                    intents.Add(intent.ToString());
                    return;
                }
                // In this stub the new activity is created, started and resumed at once inside the
                // caller's call, and the caller gets no pause or stop; Android runs these later,
                // so here StartActivity followed by Finish creates the new screen before the
                // caller finishes.
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                stack.Add(activity);
                activity.PerformCreate();
                if (!activity.IsFinishing)
                    activity.PerformStart();
                if (!activity.IsFinishing)
                    activity.PerformResume();
            }
        }

        internal static void Finish(Activity activity)
        {
            lock (UiLock)
            {
                if (activity.IsFinishing)
                    return;
                // Finishing here is immediate and calls no onPause, onStop or onDestroy, which
                // Android does call.
                activity.IsFinishing = true;
                bool wasTop = stack.LastOrDefault() == activity;
                stack.Remove(activity);
                dialogs.RemoveAll(d => d.Context == activity);
                var top = stack.LastOrDefault();
                if (wasTop && top != null)
                {
                    top.PerformStart();
                    if (!top.IsFinishing)
                        top.PerformResume();
                }
            }
        }

        internal static void ShowDialog(Dialog dialog)
        {
            dialogs.Remove(dialog);
            dialogs.Add(dialog);
        }

        internal static void DismissDialog(Dialog dialog)
        {
            dialogs.Remove(dialog);
        }

        internal static void ShowToast(string text)
        {
            lock (UiLock)
                toasts.Add(text);
        }

        // ---------------------------------------------------------------- resources

        static Type ResourceClass(string kind)
        {
            var resource = App == null ? null : App.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType(kind) != null);
            return resource == null ? null : resource.GetNestedType(kind);
        }

        /// <summary>the name of a resource id of the app (kind: Id, Layout, Drawable)</summary>
        public static string ResourceName(string kind, int id)
        {
            var type = ResourceClass(kind);
            var field = type == null ? null : type.GetFields().FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
            return field == null ? null : field.Name;
        }

        static int ResourceId(string kind, string name)
        {
            var field = ResourceClass(kind)?.GetField(name);
            if (field == null)
                throw new InvalidOperationException("Resource." + kind + "." + name + " fehlt");
            return (int)field.GetValue(null);
        }

        internal static bool HasDrawable(string name)
        {
            return App.GetManifestResourceNames().Any(n => n.StartsWith("drawable/" + name + "."));
        }

        static readonly Dictionary<string, Func<Context, View>> tags = new Dictionary<string, Func<Context, View>>
        {
            { "View", c => new View(c) },
            { "LinearLayout", c => new LinearLayout(c) },
            { "RelativeLayout", c => new RelativeLayout(c) },
            { "FrameLayout", c => new FrameLayout(c) },
            { "ScrollView", c => new ScrollView(c) },
            { "RadioGroup", c => new RadioGroup(c) },
            { "TextView", c => new TextView(c) },
            { "EditText", c => new EditText(c) },
            { "Button", c => new Button(c) },
            { "CheckBox", c => new CheckBox(c) },
            { "RadioButton", c => new RadioButton(c) },
            { "ImageView", c => new ImageView(c) },
            { "ImageButton", c => new ImageButton(c) },
            { "Spinner", c => new Spinner(c) },
            { "ExpandableListView", c => new ExpandableListView(c) },
            { "android.support.v4.view.ViewPager", c => new Android.Support.V4.View.ViewPager(c) },
        };

        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>builds the views of a layout of the app</summary>
        internal static View Inflate(Context context, int layoutId)
        {
            var name = ResourceName("Layout", layoutId);
            var stream = name == null ? null : App.GetManifestResourceStream("layout/" + name + ".xml");
            if (stream == null)
                throw new Android.Content.Res.Resources.NotFoundException("Layout #0x" + layoutId.ToString("x"));
            using (stream)
                return Build(context, XDocument.Load(stream).Root);
        }

        static View Build(Context context, XElement element)
        {
            // A tag missing from the table throws in this stub, whereas Android inflates any view
            // class named in the layout.
            if (!tags.TryGetValue(element.Name.LocalName, out var create))
                throw new InvalidOperationException("unbekannte View im Layout: " + element.Name.LocalName);
            var view = create(context);
            // Only id, visibility, enabled, text, hint, checked and src are applied; sizes,
            // margins, orientation and all other attributes are ignored, unlike Android.
            var id = (string)element.Attribute(android + "id");
            if (id != null)
                view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            switch ((string)element.Attribute(android + "visibility"))
            {
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
            }
            if ((string)element.Attribute(android + "enabled") == "false")
                view.Enabled = false;
            if (view is TextView text)
            {
                text.Text = (string)element.Attribute(android + "text") ?? "";
                text.Hint = (string)element.Attribute(android + "hint");
            }
            if (view is CompoundButton compound && (string)element.Attribute(android + "checked") == "true")
                compound.Checked = true;
            if (view is ImageView image && (string)element.Attribute(android + "src") is string src)
                image.SetImageResource(ResourceId("Drawable", src.Substring(src.IndexOf('/') + 1)));
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Build(context, child));
            return view;
        }

        // ---------------------------------------------------------------- preferences

        internal class Preferences : ISharedPreferences, ISharedPreferencesEditor
        {
            static readonly object fileLock = new object();
            Dictionary<string, string> values;

            static string FilePath
            {
                get { return Path.Combine(DataDir, "shared_prefs.json"); }
            }

            /// <summary>
            /// Each instance reads the file once at creation; on Android,
            /// GetDefaultSharedPreferences returns one shared object per process, so every caller
            /// sees the others' changes.
            /// </summary>
            public Preferences()
            {
                lock (fileLock)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
            }

            public bool Contains(string key) { return values.ContainsKey(key); }
            public string GetString(string key, string defValue) { return values.TryGetValue(key, out var v) ? v : defValue; }
            /// <summary>
            /// Edit returns the preferences themselves, so PutString changes what GetString returns
            /// before Commit; on Android, an editor's changes show only after commit or apply.
            /// </summary>
            public ISharedPreferencesEditor Edit() { return this; }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                values[key] = value;
                return this;
            }

            public bool Commit()
            {
                lock (fileLock)
                {
                    var saved = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                    foreach (var pair in values)
                        saved[pair.Key] = pair.Value;
                    Directory.CreateDirectory(DataDir);
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
                    values = saved;
                }
                return true;
            }

            public void Dispose() { }
        }

        // ---------------------------------------------------------------- commands

        static IEnumerable<View> Shown(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in Shown(group.GetChildAt(i)))
                        yield return child;
        }

        /// <summary>the Nth shown view of the current activity with that id name</summary>
        public static View Find(string idName, int n = 0)
        {
            lock (UiLock)
            {
                var activity = Current;
                if (activity == null)
                    throw new DeviceException("keine Activity");
                var id = ResourceId("Id", idName);
                var view = Shown(activity.ContentView).Where(v => v.Id == id).Skip(n).FirstOrDefault();
                if (view == null)
                    throw new DeviceException("keine sichtbare View " + idName + (n > 0 ? " " + n : ""));
                return view;
            }
        }

        public static void Type(string idName, string text, int n = 0)
        {
            lock (UiLock)
            {
                var view = Find(idName, n) as TextView ?? throw new DeviceException(idName + " nimmt keinen Text");
                view.ChangeFocus(true);
                view.Text = text;
                view.ChangeFocus(false);
            }
        }

        public static void Tap(string idName, int n = 0)
        {
            lock (UiLock)
            {
                var view = Find(idName, n);
                if (!view.Enabled)
                    throw new DeviceException(idName + " ist deaktiviert");
                view.PerformClick();
            }
        }

        public static void Check(string idName, int n = 0)
        {
            lock (UiLock)
            {
                if (!(Find(idName, n) is CompoundButton button))
                    throw new DeviceException(idName + " ist kein Auswahlfeld");
                button.PerformClick();
            }
        }

        public static void Select(string idName, int position, int n = 0)
        {
            lock (UiLock)
            {
                if (!(Find(idName, n) is Spinner spinner))
                    throw new DeviceException(idName + " ist keine Auswahlliste");
                spinner.SetSelection(position);
            }
        }

        public static void Expand(string idName, int group)
        {
            lock (UiLock)
            {
                if (!(Find(idName) is ExpandableListView list))
                    throw new DeviceException(idName + " ist keine Liste");
                list.ExpandGroup(group);
            }
        }

        public static void Page(int item)
        {
            lock (UiLock)
            {
                var pager = Shown(Current?.ContentView).OfType<Android.Support.V4.View.ViewPager>().FirstOrDefault()
                    ?? throw new DeviceException("kein ViewPager");
                pager.SetCurrentItem(item, true);
            }
        }

        /// <summary>presses a button of the dialog; waits up to 10 s for a dialog to show it</summary>
        public static void Press(string label)
        {
            var end = DateTime.Now.AddSeconds(10);
            do
            {
                lock (UiLock)
                {
                    var dialog = Dialog;
                    if (dialog != null && dialog.Press(label))
                        return;
                }
                Thread.Sleep(50);
            }
            while (DateTime.Now < end);
            throw new DeviceException(Dialog == null ? "kein Dialog" : "kein Knopf " + label);
        }

        public static void Time(int hour, int minute)
        {
            lock (UiLock)
            {
                var picker = Dialog as TimePickerDialog ?? throw new DeviceException("keine Zeitauswahl");
                picker.HourOfDay = hour;
                picker.Minute = minute;
            }
        }

        public static void Date(int year, int month, int day)
        {
            lock (UiLock)
            {
                var picker = Dialog as DatePickerDialog ?? throw new DeviceException("keine Datumsauswahl");
                picker.Date = new DateTime(year, month, day);
            }
        }

        public static void Back()
        {
            lock (UiLock)
            {
                var dialog = Dialog;
                if (dialog != null)
                    dialog.Dismiss();
                else if (Current != null)
                    Current.OnBackPressed();
            }
        }

        /// <summary>waits until the screen shows the text; false after the time-out</summary>
        public static bool Wait(string text, TimeSpan timeout)
        {
            var end = DateTime.Now + timeout;
            while (DateTime.Now < end)
            {
                if (Screen(false).Contains(text))
                    return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>the screen as text: the activity, its shown views, the dialog, toasts and started intents</summary>
        public static string Screen(bool consume = true)
        {
            lock (UiLock)
            {
                var screen = new StringBuilder();
                var activity = Current;
                screen.AppendLine("== " + (activity == null ? "(keine Activity)" : activity.GetType().Name));
                if (activity != null)
                    Describe(activity.ContentView, 1, screen);
                var dialog = Dialog;
                if (dialog != null)
                {
                    screen.AppendLine("-- Dialog: " + dialog.Title);
                    if (!string.IsNullOrEmpty(dialog.Message))
                        screen.AppendLine("   " + dialog.Message.Replace("\n", "\n   "));
                    var extra = dialog.Describe();
                    if (extra.Length > 0)
                        screen.AppendLine("   " + extra);
                    if (dialog.buttons.Count > 0)
                        screen.AppendLine("   [" + string.Join("] [", dialog.buttons.Values.Select(b => b.Item1)) + "]");
                }
                foreach (var toast in toasts)
                    screen.AppendLine("-- Toast: " + toast);
                foreach (var intent in intents)
                    screen.AppendLine("-- Intent: " + intent);
                if (heldWakeLocks > 0)
                    screen.AppendLine("-- Wake Lock gehalten: " + heldWakeLocks);
                if (consume)
                {
                    toasts.Clear();
                    intents.Clear();
                }
                return screen.ToString();
            }
        }

        static void Describe(View view, int depth, StringBuilder screen)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            var name = view.Id == 0 ? null : ResourceName("Id", view.Id);
            var state = view.Describe();
            if (name != null || state.Length > 0)
            {
                screen.Append(new string(' ', depth * 2)).Append(name ?? "-").Append(' ').Append(view.GetType().Name);
                if (state.Length > 0)
                    screen.Append(' ').Append(state);
                if (!view.Enabled)
                    screen.Append(" (deaktiviert)");
                screen.AppendLine();
                depth++;
            }
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    Describe(group.GetChildAt(i), depth, screen);
        }

        /// <summary>runs one command line of the device console</summary>
        public static void Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            int Int(int i) { return int.Parse(words[i]); }
            string[] Rest() { return line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries); }
            switch (words[0])
            {
                case "type": Type(words[1], words.Length > 2 ? words[2] : ""); break;
                case "tap": Tap(words[1], words.Length > 2 ? Int(2) : 0); break;
                case "check": Check(words[1], words.Length > 2 ? Int(2) : 0); break;
                case "select": { var r = Rest(); Select(r[1], int.Parse(r[2]), r.Length > 3 ? int.Parse(r[3]) : 0); break; }
                case "expand": { var r = Rest(); Expand(r[1], int.Parse(r[2])); break; }
                case "page": Page(Int(1)); break;
                case "press": Press(line.Trim().Substring(6)); break;
                case "time": { var r = Rest(); Time(int.Parse(r[1]), int.Parse(r[2])); break; }
                case "date": { var r = Rest(); Date(int.Parse(r[1]), int.Parse(r[2]), int.Parse(r[3])); break; }
                case "back": Back(); break;
                case "net": Network = (DeviceNetwork)Enum.Parse(typeof(DeviceNetwork), words[1], true); break;
                case "wait":
                    if (!Wait(line.Trim().Substring(5), TimeSpan.FromSeconds(60)))
                        throw new DeviceException("nicht erschienen: " + line.Trim().Substring(5));
                    break;
                default: throw new DeviceException("unbekannter Befehl: " + words[0]);
            }
        }
    }
}
