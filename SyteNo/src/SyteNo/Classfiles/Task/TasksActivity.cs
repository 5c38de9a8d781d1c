/*
 * Shows the tasks of one visit of a job and lets the user finish that visit. OnCreate loads the
 * job from the jobId extra. It loads the visit from the visitId extra or, when that extra is
 * missing, takes the job's first visit with isFinal=0. Both are kept in fields that the click
 * handlers, FinishVisit and OnBackPressed read later. Each task becomes a row, and question rows
 * pass taskId, projectId, visitId and jobId on to QuestionsActivity. FinishVisit refuses while a
 * question task is incomplete; otherwise it writes the visit and job flags back and returns to the
 * job details.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Shared;
using SyteNo.Classfiles.Jobs;
using SyteNo.Classfiles.Question;
using SyteNo.Classfiles.SQLite;

namespace SyteNo.Classfiles.Task
{
    /// <summary>
    /// The tasks of a visit; a question task opens its questions, finishing marks visit and job final
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TasksActivity : Activity
    {
        /// <summary>
        /// Empty when the extra is missing; it is still passed on to JobDetailsTabs as it is.
        /// </summary>
        private string jobId;
        private DBVisit visit;
        private DBJob job;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Tasks);

            var db = Constants.db;
            jobId = Intent.GetStringExtra("jobId") ?? "";
            string visitId = Intent.GetStringExtra("visitId");
            // Indexing [0] throws when no row matches, so the intent must name a stored job and,
            // without visitId, that job must have a visit that is not final.
            job = db.Query<DBJob>("select * from DBJob where jobId = ?", jobId)[0];
            visit = string.IsNullOrEmpty(visitId)
                ? db.Query<DBVisit>("select * from DBVisit where isFinal=0 and jobId=?", jobId)[0]
                : db.Query<DBVisit>("select * from DBVisit where dbVisitId=?", visitId)[0];

            // Appends to the header text from the layout, giving the header, the visit type name
            // and the visit date as day.month.year.
            FindViewById<TextView>(Resource.Id.txtTasksHeader).Text += Visits.GetVisitTypeName(db, visit.dbVisitId) + " " + visit.visitDate.ToString("dd.MM.yyyy");

            LinearLayout lstTasks = FindViewById<LinearLayout>(Resource.Id.lstTasks);
            // Ordered by dbVisitTaskId, so the rows keep the order in which the tasks were stored.
            foreach (DBVisitTasks task in db.Query<DBVisitTasks>("select * from DBVisitTasks where dbVisitId = ? order by dbVisitTaskId", visit.dbVisitId.ToString()))
            {
                View itemView = LayoutInflater.Inflate(Resource.Layout.taskitem, null);
                itemView.FindViewById<TextView>(Resource.Id.txtTaskName).Text = task.taskName;
                itemView.FindViewById<TextView>(Resource.Id.txtTaskDescription).Text = task.taskDescription;
                itemView.FindViewById<TextView>(Resource.Id.txtTaskState).Text = task.isTaskDone ? "erledigt" : "offen";
                // Tasks of other types get no click handler; their rows only show name,
                // description and state.
                if (task.taskType == "question")
                {
                    // Held in a local, so each row's handler opens its own task.
                    string taskId = task.taskId;
                    itemView.Click += delegate
                    {
                        Intent intent = new Intent(this, typeof(QuestionsActivity));
                        intent.PutExtra("taskId", taskId);
                        intent.PutExtra("projectId", job.projectId);
                        intent.PutExtra("visitId", visit.dbVisitId.ToString());
                        intent.PutExtra("jobId", jobId);
                        StartActivity(intent);
                        // Finishing takes this screen off the back stack, so it is built again
                        // from the database when it is next started and shows fresh task states.
                        Finish();
                    };
                }
                lstTasks.AddView(itemView);
            }

            Button btnFinishVisit = FindViewById<Button>(Resource.Id.btnFinishVisit);
            // A visit that is already final keeps the button disabled, so it cannot be finished
            // twice.
            btnFinishVisit.Enabled = !visit.isFinal;
            btnFinishVisit.Click += delegate
            {
                FinishVisit();
            };
            FindViewById<ImageButton>(Resource.Id.btnBackTasks).Click += delegate
            {
                OnBackPressed();
            };
        }

        /// <summary>
        /// marks the visit final, the job's visit final, and the job completed when the visit type completes it
        /// </summary>
        private void FinishVisit()
        {
            var db = Constants.db;
            // Only tasks of type question are checked, and every other type passes. FirstOrDefault
            // stops at the first incomplete one, and its name goes into the message.
            var openTask = db.Query<DBVisitTasks>("select * from DBVisitTasks where dbVisitId = ? and taskType = 'question'", visit.dbVisitId.ToString())
                .FirstOrDefault(t => !Questions.IsQuestionTaskComplete(visit.dbVisitId.ToString(), t.taskId));
            if (openTask != null)
            {
                var alert = new AlertDialog.Builder(this);
                alert.SetTitle("Besuch abschließen");
                alert.SetMessage("Die Fragen der Aufgabe \"" + openTask.taskName + "\" sind nicht vollständig beantwortet.");
                alert.SetNeutralButton("Okay", delegate { });
                alert.Show();
                return;
            }

            // A missing visit type does not fail; the job is then only left not completed.
            var visitType = db.Query<DBVisitType>("select * from DBVisitType where visitTypeId = ?", visit.visitTypeId).FirstOrDefault();
            visit.isFinal = true;
            db.Update(visit);
            // With isVisitCreated and isVisitFinal set, the job moves to the NB page, or to
            // Erledigt when the visit type's completesJob is true (see MyPagerAdapter.IsOnPage).
            job.isVisitCreated = true;
            job.isVisitFinal = true;
            job.isCompleted = visitType != null && visitType.completesJob;
            db.Update(job);

            Toast.MakeText(this, "Der Besuch wurde abgeschlossen.", ToastLength.Long).Show();
            // Leaves through OnBackPressed, which opens this job's details and finishes this
            // screen.
            OnBackPressed();
        }

        public override void OnBackPressed()
        {
            // Back does not pop the stack: it always starts the job details with jobId and the
            // job's storeId.
            Intent intent = new Intent(this, typeof(JobDetailsTabs));
            intent.PutExtra("jobId", jobId);
            intent.PutExtra("storeId", job.storeId);
            StartActivity(intent);
            Finish();
        }
    }
}
