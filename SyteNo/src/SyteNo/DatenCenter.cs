/*
 * Settings screen with a button to the sending screen and three check boxes. Each check box is
 * bound to one string key in the default shared preferences. prefs is set in OnCreate before any
 * BindSetting call, because each binding reads it at once and again on every change.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Widget;
using SyteNo.Classfiles.Project;

namespace SyteNo
{
    /// <summary>
    /// Data centre: sending data and the settings of the download, the questions and the photos
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DatenCenter : Activity
    {
        ISharedPreferences prefs;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.DatenCenter);
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);

            FindViewById<Button>(Resource.Id.btnDatenSenden).Click += delegate
            {
                StartActivity(new Intent(this, typeof(DatenSenden)));
                Finish();
            };
            FindViewById<ImageButton>(Resource.Id.headerBackArrow_datenCenter).Click += delegate
            {
                OnBackPressed();
            };
            // Values are stored as the strings "true" and "false", so code reading these keys must
            // read them as strings.
            BindSetting(Resource.Id.chkInsertStandardValues, "insertStandardValues");
            BindSetting(Resource.Id.chkInsertFinishedVisits, "insertFinishedVisits");
            BindSetting(Resource.Id.chkDeletePhotoAfterSending, "deletePhotoAfterSending");
        }

        /// <summary>
        /// the check box shows the setting and stores it as "true" or "false"
        /// </summary>
        private void BindSetting(int checkBoxId, string key)
        {
            CheckBox checkBox = FindViewById<CheckBox>(checkBoxId);
            // A key that was never stored reads as "" and shows unchecked; only the exact string
            // "true" checks the box.
            checkBox.Checked = prefs.GetString(key, "") == "true";
            // The handler is attached after the initial state is set, so loading the value does
            // not write it straight back.
            checkBox.CheckedChange += (sender, e) =>
            {
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutString(key, e.IsChecked ? "true" : "false");
                editor.Commit();
            };
        }

        public override void OnBackPressed()
        {
            // Back opens the projects list instead of popping the stack.
            StartActivity(new Intent(this, typeof(ProjectsActivity)));
            Finish();
        }
    }
}
