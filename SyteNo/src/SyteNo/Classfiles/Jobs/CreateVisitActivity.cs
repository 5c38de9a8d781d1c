/*
 * Screen for starting a visit on a job. It loads the job named by the "jobId" extra and the visit
 * types of that job's project, and fills a spinner with those types. The create button stores a
 * new visit with the chosen type and the entered contact data, then opens the tasks of the new
 * visit. Both creating a visit and going back close this screen.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Shared;
using SyteNo.Classfiles.SQLite;
using SyteNo.Classfiles.Task;

namespace SyteNo.Classfiles.Jobs
{
    /// <summary>
    /// Creates a visit for a job: visit type, contact person and function
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateVisitActivity : Activity
    {
        private string jobId;
        private string storeId;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CreateVisit);

            jobId = Intent.GetStringExtra("jobId") ?? "";
            storeId = Intent.GetStringExtra("storeId") ?? "";
            var db = Constants.db;
            // Indexing [0] requires the job to exist; an unknown or missing job id makes this
            // throw.
            var job = db.Query<DBJob>("select * from DBJob where jobId = ?", jobId)[0];
            var visitTypes = db.Query<DBVisitType>("select * from DBVisitType where projectId = ?", job.projectId);

            FindViewById<TextView>(Resource.Id.txtCreateVisitHeader).Text += job.jobId;
            var spnVisitType = FindViewById<Spinner>(Resource.Id.spnVisitType);
            // The spinner shows the same list that the click handler indexes by
            // SelectedItemPosition, so positions in the two match.
            spnVisitType.Adapter = new ArrayAdapter<DBVisitType>(this, Android.Resource.Layout.SimpleSpinnerItem, visitTypes);
            var edtContactPerson = FindViewById<EditText>(Resource.Id.edtContactPerson);
            var edtContactFunction = FindViewById<EditText>(Resource.Id.edtContactFunction);

            FindViewById<Button>(Resource.Id.btnCreateVisit).Click += delegate
            {
                var visitType = visitTypes[spnVisitType.SelectedItemPosition];
                var visit = Visits.Create(db, job.projectId, visitType.visitTypeId, jobId, edtContactPerson.Text, edtContactFunction.Text, DateTime.Now);

                Intent intent = new Intent(this, typeof(TasksActivity));
                intent.PutExtra("jobId", jobId);
                // The tasks screen gets the new visit's local database id, as text, under
                // "visitId".
                intent.PutExtra("visitId", visit.dbVisitId.ToString());
                StartActivity(intent);
                Finish();
            };
            FindViewById<ImageButton>(Resource.Id.btnBackCreateVisit).Click += delegate
            {
                OnBackPressed();
            };
        }

        public override void OnBackPressed()
        {
            // Back does not pop the stack: it reopens the job details with the job and store ids
            // and closes this screen.
            Intent intent = new Intent(this, typeof(JobDetailsTabs));
            intent.PutExtra("jobId", jobId);
            intent.PutExtra("storeId", storeId);
            StartActivity(intent);
            Finish();
        }
    }
}
