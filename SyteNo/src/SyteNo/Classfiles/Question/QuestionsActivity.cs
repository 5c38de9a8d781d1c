/*
 * Shows the question categories of one task within a site visit, lets the user enter start and end
 * times for questions, and writes completion status back when the screen is left. OnCreate reads
 * the task, project, visit and job ids from the intent, loads the task header and categories from
 * the shared SQLite connection in Constants.db, and hands them to a QuestionAdapter. The adapter
 * side calls ShowTimePicker and sets the public selected* fields, and the picker callback checks
 * the chosen time against the other bound before saving it to DBVisitQuestionTask. Leaving through
 * the header button or Back marks the task done or not, then opens TasksActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using SQLite;
using SyteNo;
using Android.Content.PM;
using SyteNo.Classfiles.SQLite;
using Android.Preferences;
using SyteNo.Classfiles.Task;
using Shared;
using Android.Support.V4.App;
using Environment = System.Environment;

namespace SyteNo.Classfiles.Question
{
    [Activity(Theme = "@style/Theme.AppCompat.Light", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Landscape)]
    public class QuestionsActivity : FragmentActivity
    {
        /// <summary>
        /// Rebuilt from the database on every call to GetQuestionCategoryItemsForDisplay and then
        /// passed to the adapter.
        /// </summary>
        List<QuestionCategoryItem> categoryList;
        ExpandableListView lstViewCategory;
        /// <summary>
        /// Public so code outside this class can point them at the row being edited; the time
        /// callback writes its formatted result into selectedView, which this class never assigns.
        /// </summary>
        public EditText selectedView, endTimeView;
        public TextView selectedAnswer;
        public RadioButton selectedRadYes, selectedRadNo;
        private ImageButton imgqueshead;
        // Setting variables.
        private string LanvidorTaskId { get; set; }
        private string ProjectId { get; set; }
        public string VisitId { get; set; }
        public string JobId { get; set; }
        /// <summary>
        /// Question id and answer kind ("startTime" or anything else, which counts as end time)
        /// saved by ShowTimePicker for the callback to use.
        /// </summary>
        public string quesId;
        public string ansType;

        /// <summary>
        /// Static, so the last accepted start and end times are kept across instances of this
        /// activity in the same process, including the new instance OnResume starts.
        /// </summary>
        public static int startHr;
        public static int startMin;

        public static int endHr;
        public static int endMin;

        private const int DATE_DIALOG_ID = 0;
        private const int TIME_DIALOG_ID = 1;
        public static int hour = 0;
        public static int minute = 0;

        /// <summary>
        /// Per-instance flags saying which bound the open time picker is editing; ShowTimePicker
        /// always sets exactly one of them.
        /// </summary>
        public Boolean isStartTimeLocalSet = false;
        public Boolean isEndTimeLocalSet = false;

        /// <summary>
        /// Static flags telling the callback whether the other bound is known, so it can be checked
        /// against.
        /// </summary>
        public static Boolean isStartTimeStaticSet = false;
        public static Boolean isEndTimeStaticSet = false;

        public TimePickerDialog tpd;
        public DatePickerDialog dpd;

        public DateTime calendarDate = DateTime.Now;

        ISharedPreferences prefs;

        /// <summary>
        /// OnCreate tags the intent "Already Created", so the first resume after creation only
        /// clears the tag. Any later resume finds the action null and replaces this instance with a
        /// new one carrying the same ids, which reloads the categories and their completion state
        /// from the database.
        /// </summary>
        protected override void OnResume()
        {
            string action = Intent.Action;

            // Ids are read from the intent only while all four are still empty, so values already
            // set on this instance are kept.
            if (string.IsNullOrEmpty(LanvidorTaskId) && string.IsNullOrEmpty(ProjectId) && string.IsNullOrEmpty(VisitId) && string.IsNullOrEmpty(JobId))
            {
                LanvidorTaskId = Intent.GetStringExtra("taskId") ?? "";
                ProjectId = Intent.GetStringExtra("projectId") ?? "";
                VisitId = Intent.GetStringExtra("visitId") ?? "";
                JobId = Intent.GetStringExtra("jobId") ?? "";
            }

            if (action == null || !action.Equals("Already Created"))
            {
                Intent i = new Intent(this, typeof(QuestionsActivity));
                i.PutExtra("taskId", LanvidorTaskId);
                i.PutExtra("projectId", ProjectId);
                i.PutExtra("visitId", VisitId);
                i.PutExtra("jobId", JobId);
                StartActivity(i);
                Finish();
            }
            else
            {
                // Clearing the tag means the next resume of this instance takes the restart
                // branch.
                Intent.SetAction(null);
            }

            base.OnResume();
        }

        /// <summary>
        /// Same intent read as in OnResume, because OnCreate runs before the first resume.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            if (string.IsNullOrEmpty(LanvidorTaskId) && string.IsNullOrEmpty(ProjectId) && string.IsNullOrEmpty(VisitId) && string.IsNullOrEmpty(JobId))
            {
                LanvidorTaskId = Intent.GetStringExtra("taskId") ?? "";
                ProjectId = Intent.GetStringExtra("projectId") ?? "";
                VisitId = Intent.GetStringExtra("visitId") ?? "";
                JobId = Intent.GetStringExtra("jobId") ?? "";
            }

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.QuestionsList);
            var db = Constants.db;

            // Without a visit id, the first non-final visit of the job is used; the call fails if
            // that job has no such visit.
            if (string.IsNullOrEmpty(VisitId))
            {
                // Only the first row is read, so if several open visits exist, the one the query
                // returns first is used.
                VisitId = db.Query<DBVisit>("select * from DBVisit where isFinal=0 and jobId=?", JobId)[0].dbVisitId.ToString();
            }

            // Gets the single question-type task row for this task and visit, whose name and
            // description fill the header.
            var questionTask = (from v in db.Table<DBVisitTasks>()
                                where v.taskId == LanvidorTaskId
                                    && v.dbVisitId == VisitId
                                    && v.taskType == "question"
                                select v).FirstOrDefault();

            FindViewById<TextView>(Resource.Id.lblTitle).Text = questionTask.taskName;
            FindViewById<TextView>(Resource.Id.lblTaskDescription).Text = questionTask.taskDescription;

            lstViewCategory = FindViewById<ExpandableListView>(Resource.Id.lstViewCategory);
            GetQuestionCategoryItemsForDisplay();
            // Must be set before the first OnResume so that it does not restart the activity
            // straight away.
            Intent.SetAction("Already Created");
            // VisitId is parsed as an integer here, so it has to hold a numeric id at this point.
            lstViewCategory.SetAdapter(new QuestionAdapter(this, categoryList, Int32.Parse(VisitId), LanvidorTaskId));

            imgqueshead = FindViewById<ImageButton>(Resource.Id.imgqueshead);
            // The header image button acts as the exit and goes through the same save path as
            // Back.
            this.imgqueshead.Click += (a, b) => { SaveQuesData(); };
        }

        /// <summary>
        /// Builds one display item per category that has questions in this visit, then fills
        /// standard values if the preference asks for it.
        /// </summary>
        public void GetQuestionCategoryItemsForDisplay()
        {
            categoryList = new List<QuestionCategoryItem>();
            var db = Constants.db;

            // The join limits results to categories used by this visit's questions, and DISTINCT
            // makes a category with several questions appear only once.
            foreach (DBQuestionCategory data in db.Query<DBQuestionCategory>("select DISTINCT q.* from DBQuestionCategory as q INNER JOIN DBVisitQuestionTask as qt ON q.categoryId = qt.categoryId and q.taskId = qt.taskId WHERE q.taskId=? AND qt.dbVisitId=?", LanvidorTaskId, VisitId))
            {
                var item = new QuestionCategoryItem();
                item.categoryId = data.categoryId;
                item.categoryName = data.categoryName;
                item.taskId = data.taskId;
                item.categoryDescription = data.categoryDescription;
                item.dbVisitId = VisitId;
                item.jobId = JobId;
                // Completion is worked out when the list is built, so a category's state stays as
                // loaded until the list is built again.
                item.isValid = Questions.IsQuestionCategoryComplete(VisitId, LanvidorTaskId, data.categoryId);
                categoryList.Add(item);
            }

            try
            {
                prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                // Only the exact string "true" enables it; a missing key gives "" and skips the
                // insert.
                if (prefs.GetString("insertStandardValues", "") == "true")
                {
                    Visits.insertStandardValuesForQuestions(db, VisitId);
                }
            }
            catch (Exception e)
            {
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                dialog.SetTitle("Fehler");
                dialog.SetMessage("Bei dem Befüllen der Standardwerte ist ein Fehler aufgetreten!(GetQuestionCategoryItemsForDisplay)" + Environment.NewLine + Environment.NewLine + "interner Fehler: " + e.Message);
                dialog.SetNeutralButton("Okay", delegate { });

                // The error dialog is posted to the UI thread, and the exception does not leave
                // this method, so the screen still opens.
                RunOnUiThread(() =>
                {
                    dialog.Show();
                });
            }
        }

        /// <summary>
        /// Stores whether every question of the task is answered, then goes back to the task list
        /// for the same visit and job and closes this screen.
        /// </summary>
        public void SaveQuesData()
        {
            var db = Constants.db;
            var updateToDbVisitTasks = db.Query<DBVisitTasks>("select * from DBVisitTasks where taskId=? and taskType = 'question' and dbVisitId=?", LanvidorTaskId, VisitId).FirstOrDefault();
            // Recomputed from the database at exit, so a task can also go back to not done if
            // answers were removed.
            updateToDbVisitTasks.isTaskDone = Questions.IsQuestionTaskComplete(VisitId, LanvidorTaskId);
            db.Update(updateToDbVisitTasks);

            Intent i = new Intent(this, typeof(TasksActivity));
            i.PutExtra("visitId", VisitId);
            i.PutExtra("jobId", JobId);
            StartActivityForResult(i, 1);
            Finish();
        }

        /// <summary>
        /// Back does not just close the activity; it always saves and opens TasksActivity.
        /// </summary>
        public override void OnBackPressed()
        {
            SaveQuesData();
        }

        /// <summary>
        /// Records which question and which bound is being edited, then opens a 24-hour picker
        /// starting at the current time.
        /// </summary>
        public void ShowTimePicker(string questionId, string type)
        {
            quesId = questionId;
            ansType = type;

            if (ansType.Equals("startTime"))
            {
                isStartTimeLocalSet = true;
                isEndTimeLocalSet = false;
            }
            else
            {
                isStartTimeLocalSet = false;
                isEndTimeLocalSet = true;
            }

            hour = DateTime.Now.Hour;
            minute = DateTime.Now.Minute;
            tpd = new TimePickerDialog(this, TimePickerCallbackNew, hour, minute, true);
            tpd.SetTitle("Uhrzeit festlegen");

            //handle Button actions.
            tpd.SetButton("Anwenden", tpd);
            // The outcome is handled in TimePickerCallbackNew, which is wired in the constructor
            // above.
            tpd.Show();
        }

        ////For TimePicker CallBack
        void TimePickerCallbackNew(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // A picked time is saved only if it is strictly after a known start, or strictly
            // before a known end. For example, with an end of 10:30 stored, a start of 10:45 fails
            // because 30 > 45 is false, and the warning is shown.
            int hr = e.HourOfDay;
            int min = e.Minute;

            var db = Constants.db;
            var item = db.Query<DBVisitQuestionTask>("select * from DBVisitQuestionTask where questionId=? and dbVisitId=?", quesId, VisitId).FirstOrDefault();
            // The hour is not padded and the minute is padded to two digits, so 9:05 becomes
            // "9:05" and 14:30 becomes "14:30".
            var time = String.Format("{0}:{1}", hr, min.ToString().PadLeft(2, '0'));

            // When the visit has no matching question row, nothing is stored or shown, and only
            // the commit below runs.
            if (item != null)
            {
                if (isStartTimeLocalSet == true)
                {
                    // Compares hours first and looks at minutes only on an equal hour, so equal
                    // times are rejected as well.
                    if (isEndTimeStaticSet == true)
                    {
                        if (endHr < hr)
                        {
                            ShowTimeValidation();
                        }
                        else if (endHr == hr)
                        {
                            if (endMin > min)
                            {
                                startHr = hr;
                                startMin = min;
                                isStartTimeStaticSet = true;

                                item.startDate = time;
                                selectedView.Text = time;
                                db.Update(item);
                            }
                            else
                            {
                                ShowTimeValidation();
                            }
                        }
                        else
                        {
                            startHr = hr;
                            startMin = min;
                            isStartTimeStaticSet = true;

                            item.startDate = time;
                            selectedView.Text = time;
                            db.Update(item);
                        }
                    }
                    else
                    {
                        // With no end time known yet, any start time is accepted.
                        item.startDate = time;
                        startHr = hr;
                        startMin = min;
                        isStartTimeStaticSet = true;

                        selectedView.Text = time;
                        db.Update(item);
                    }
                }
                else if (isEndTimeLocalSet == true)
                {
                    // Mirror of the start-time branch: the end must come strictly after a known
                    // start.
                    if(isStartTimeStaticSet == true)
                    {
                        if(startHr > hr)
                        {
                            ShowTimeValidation();
                        }
                        else if(startHr == hr)
                        {
                            if(startMin < min)
                            {
                                endHr = hr;
                                endMin = min;
                                isEndTimeStaticSet = true;

                                item.endDate = time;
                                selectedView.Text = time;
                                db.Update(item);
                            }
                            else
                            {
                                ShowTimeValidation();
                            }
                        }
                        else
                        {
                            endHr = hr;
                            endMin = min;
                            isEndTimeStaticSet = true;

                            item.endDate = time;
                            selectedView.Text = time;
                            db.Update(item);
                        }
                    }
                    else
                    {
                        // With no start time known yet, any end time is accepted.
                        endHr = hr;
                        endMin = min;

                        item.endDate = time;
                        isEndTimeStaticSet = true;
                        selectedView.Text = time;
                        db.Update(item);
                    }
                }
            }
            // Runs after every pick, whether or not the time was accepted or a row was found.
            db.Commit();
        }

        /// <summary>
        /// Shown when a picked time would put the end at or before the start; the button only
        /// closes the dialog, and the stored value stays as it was.
        /// </summary>
        public void ShowTimeValidation()
        {
            AlertDialog alert = new AlertDialog.Builder(this).Create();
            alert.SetTitle("Lanvidor");
            alert.SetMessage("Die Endzeit darf nicht kleiner als die Startzeit sein.");
            alert.SetButton("Ok", (s, ev) =>
            {

            });
            alert.Show();
        }
    }
}
