/*
 * Entry screen of the app. When a user name and a password are both stored in the default shared
 * preferences, it opens that user's database and goes straight to the projects without showing the
 * form. Otherwise Login saves both values, then creates and fills the database on a pool thread
 * while a progress dialog shows. It then returns to the UI thread to open the projects or to show
 * the error. On failure the stored password is blanked, so the next start shows the form again
 * with the user name filled in.
 */
using System;
using System.Net;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Widget;
using ServiceStack.ServiceClient.Web;
using Shared;
using SyteNo.Classfiles.Project;

namespace SyteNo
{
    /// <summary>
    /// Login and first download of the user's data
    /// </summary>
    [Activity(Label = "SyteNo", MainLauncher = true, Theme = "@style/Theme.AppCompat.Light", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : Activity
    {
        /// <summary>
        /// Set only when Login shows it; changeDialogText writes to it, so that method may only be
        /// called while a login is running.
        /// </summary>
        public ProgressDialog dialog;
        EditText txtUserName, txtPassword;
        ISharedPreferences prefs;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Login);

            prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            string userName = prefs.GetString("userName", "");
            string password = prefs.GetString("password", "");

            // saved credentials: open the user's database and go on to the projects
            if (userName != "" && password != "")
            {
                DBInitializer.CreateDatabase(userName);
                ShowProjects();
                return;
            }

            txtUserName = FindViewById<EditText>(Resource.Id.txtUserName);
            txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
            // Only the user name is prefilled; reaching this line means at least one of the two
            // stored values was empty.
            txtUserName.Text = userName;
            FindViewById<Button>(Resource.Id.btnLogin).Click += delegate
            {
                Login();
            };
        }

        private void Login()
        {
            // The user name is trimmed but the password is taken exactly as typed.
            string userName = txtUserName.Text.Trim();
            string password = txtPassword.Text;
            if (userName == "" || password == "")
            {
                Toast.MakeText(this, "Bitte Benutzername und Passwort eingeben.", ToastLength.Long).Show();
                return;
            }

            // Committed before the download, so the user name survives a failed login; only the
            // password is blanked in the catch.
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("userName", userName);
            editor.PutString("password", password);
            editor.Commit();

            dialog = ProgressDialog.Show(this, "Anmeldung", "Anmeldung läuft...", true);
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    DBInitializer.CreateDatabase(userName);
                    DBInitializer.PopulateDatabase(this);
                    // Views and dialogs are touched only on the UI thread, hence RunOnUiThread
                    // here and in the catch.
                    RunOnUiThread(() =>
                    {
                        dialog.Dismiss();
                        ShowProjects();
                    });
                }
                catch (Exception ex)
                {
                    // A WebServiceException with status 401 reads as wrong credentials; any other
                    // exception, network errors included, is shown with its own message.
                    string message = ex is WebServiceException && ((WebServiceException)ex).StatusCode == (int)HttpStatusCode.Unauthorized
                        ? "Benutzername oder Passwort ist falsch."
                        : "Die Daten konnten nicht geladen werden: " + ex.Message;
                    // Uses the editor taken before the thread started; clearing the password keeps
                    // the next OnCreate from skipping the form.
                    editor.PutString("password", "");
                    editor.Commit();
                    RunOnUiThread(() =>
                    {
                        dialog.Dismiss();
                        var alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Anmeldung fehlgeschlagen");
                        alert.SetMessage(message);
                        alert.SetNeutralButton("Okay", delegate { });
                        alert.Show();
                    });
                }
            });
        }

        /// <summary>
        /// shows the current step of the download
        /// </summary>
        public void changeDialogText(string text)
        {
            RunOnUiThread(() =>
            {
                dialog.SetMessage(text);
            });
        }

        private void ShowProjects()
        {
            StartActivity(new Intent(this, typeof(ProjectsActivity)));
            // Finishing takes the login off the back stack.
            Finish();
        }
    }
}
