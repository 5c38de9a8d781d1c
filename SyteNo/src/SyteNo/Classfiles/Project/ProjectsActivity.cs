/*
 * Lists the stored projects of the logged-in user, whose name comes from the default shared
 * preferences. Each project row opens the job pager for its project and closes this screen. A
 * refresh runs the database download on a thread-pool thread behind a modal progress dialog. It
 * then returns to the UI thread to close the dialog and either rebuild the list or show the error.
 * changeDialogText updates that dialog while the download runs.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Shared;
using SyteNo.Classfiles.SQLite;

namespace SyteNo.Classfiles.Project
{
    /// <summary>
    /// The projects of the user
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProjectsActivity : Activity
    {
        /// <summary>
        /// Set only by Refresh, so it stays null until the first refresh.
        /// </summary>
        public ProgressDialog dialog;
        private LinearLayout lstProjects;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Projects);

            lstProjects = FindViewById<LinearLayout>(Resource.Id.lstProjects);
            PopulateProjects();

            FindViewById<Button>(Resource.Id.btnRefresh).Click += delegate
            {
                Refresh();
            };
            FindViewById<Button>(Resource.Id.btnDatenCenter).Click += delegate
            {
                StartActivity(new Intent(this, typeof(DatenCenter)));
                Finish();
            };
        }

        private void PopulateProjects()
        {
            string userName = PreferenceManager.GetDefaultSharedPreferences(this).GetString("userName", "");
            // Cleared first so that a call after a refresh does not list the projects twice.
            lstProjects.RemoveAllViews();
            foreach (DBProject project in Constants.db.Query<DBProject>("select * from DBProject where username = ? order by projectName", userName))
            {
                View itemView = LayoutInflater.Inflate(Resource.Layout.projectitem, null);
                itemView.FindViewById<TextView>(Resource.Id.txtProjectName).Text = project.projectName;
                itemView.FindViewById<TextView>(Resource.Id.txtCustomerName).Text = project.customerName;
                // Copied into a local so that each row's handler keeps its own project id.
                string projectId = project.projectId;
                itemView.Click += delegate
                {
                    Intent intent = new Intent(this, typeof(JobsPagerActivity));
                    intent.PutExtra("ProjectId", projectId);
                    StartActivity(intent);
                    Finish();
                };
                lstProjects.AddView(itemView);
            }
        }

        /// <summary>
        /// downloads the data again, as the login does
        /// </summary>
        private void Refresh()
        {
            dialog = ProgressDialog.Show(this, "Aktualisierung", "Daten werden geladen...", true);
            // The download runs off the UI thread; every view change inside it goes through
            // RunOnUiThread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    DBInitializer.PopulateDatabase(this);
                    RunOnUiThread(() =>
                    {
                        dialog.Dismiss();
                        PopulateProjects();
                    });
                }
                catch (Exception ex)
                {
                    // Any exception from the download ends up here: the dialog closes, the message
                    // is shown, and the list stays as it was.
                    RunOnUiThread(() =>
                    {
                        dialog.Dismiss();
                        var alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Aktualisierung fehlgeschlagen");
                        alert.SetMessage("Die Daten konnten nicht geladen werden: " + ex.Message);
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
            // Marshalled to the UI thread so it can be called from the download thread.
            RunOnUiThread(() =>
            {
                dialog.SetMessage(text);
            });
        }
    }
}
