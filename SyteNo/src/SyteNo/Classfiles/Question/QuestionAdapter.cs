/*
 * Feeds an expandable list with the question categories of one task in one visit, and under each
 * category the visit's questions of that category. Categories come from the list passed in.
 * Questions are queried from the database on every count and every child view, so both see the
 * same rows in the same order. Each child view builds the input for its question type. Every
 * change is written at once through Save, which reloads the row by its id, applies the answer,
 * updates the done flag and the completion of every category, and redraws the list. Number and
 * date input is checked against the question's limits before saving; time input is handed to the
 * activity's own picker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Shared;
using SyteNo.Classfiles.SQLite;

namespace SyteNo.Classfiles.Question
{
    /// <summary>
    /// The categories of a question task and their questions, one input by question type; answers are saved at once
    /// </summary>
    public class QuestionAdapter : BaseExpandableListAdapter
    {
        private QuestionsActivity activity;
        private List<QuestionCategoryItem> categoryList;
        /// <summary>
        /// Kept as text and passed in that form to the queries and to the category check.
        /// </summary>
        private string dbVisitId;
        private string taskId;

        public QuestionAdapter(QuestionsActivity activity, List<QuestionCategoryItem> categoryList, int dbVisitId, string taskId)
        {
            this.activity = activity;
            this.categoryList = categoryList;
            this.dbVisitId = dbVisitId.ToString();
            this.taskId = taskId;
        }

        /// <summary>
        /// the visit's questions of the category in stored order, hidden ones left out
        /// </summary>
        private List<DBVisitQuestionTask> GetQuestions(int groupPosition)
        {
            // The left join keeps questions that have no DBQuestion row; only those marked hidden
            // are dropped. Ordering by dbQuestionId keeps child positions the same in
            // GetChildrenCount and GetChildView.
            return Constants.db.Query<DBVisitQuestionTask>("select vq.* from DBVisitQuestionTask as vq LEFT JOIN DBQuestion as q ON q.questionId = vq.questionId WHERE vq.dbVisitId=? AND vq.taskId=? AND vq.categoryId=? AND (q.hideQuestion IS NULL OR q.hideQuestion = 0) ORDER BY vq.dbQuestionId", dbVisitId, taskId, categoryList[groupPosition].categoryId);
        }

        public override int GroupCount
        {
            get { return categoryList.Count; }
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // The query runs on each call, so the count reflects the current database.
            return GetQuestions(groupPosition).Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// A new view is inflated on every call; convertView is not reused.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var item = categoryList[groupPosition];
            View view = activity.LayoutInflater.Inflate(Resource.Layout.questiongroup, null);
            view.FindViewById<TextView>(Resource.Id.txtCategoryName).Text = item.categoryName;
            view.FindViewById<TextView>(Resource.Id.txtCategoryDescription).Text = item.categoryDescription;
            // Save keeps isValid current for all categories.
            view.FindViewById<TextView>(Resource.Id.txtCategoryState).Text = item.isValid ? "vollständig" : "unvollständig";
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // childPosition indexes the same ordered query that GetChildrenCount counted.
            var question = GetQuestions(groupPosition)[childPosition];
            // Handlers capture only this id and reload the row when they fire, so they never write
            // from an old copy.
            int dbQuestionId = question.dbQuestionId;
            View view = activity.LayoutInflater.Inflate(Resource.Layout.questionitem, null);
            // Mandatory questions get " *" appended to their text.
            view.FindViewById<TextView>(Resource.Id.txtQuestionText).Text = question.questionText + (question.isMandatory ? " *" : "");

            switch (question.questionType)
            {
                case QuestionType.YesNo:
                    view.FindViewById<RadioGroup>(Resource.Id.radGroupYesNo).Visibility = ViewStates.Visible;
                    var radYes = view.FindViewById<RadioButton>(Resource.Id.radYes);
                    var radNo = view.FindViewById<RadioButton>(Resource.Id.radNo);
                    // The answer is nullable: null leaves both buttons unchecked, true checks Yes
                    // and false checks No.
                    radYes.Checked = question.yesnoAnswer == true;
                    radNo.Checked = question.yesnoAnswer == false;
                    radYes.Click += delegate { SelectYesNo(radYes, radNo, dbQuestionId, true); };
                    radNo.Click += delegate { SelectYesNo(radYes, radNo, dbQuestionId, false); };
                    break;

                case QuestionType.Integer:
                case QuestionType.Decimal:
                    // Both number types share this branch; the question type picks which of the
                    // two edit fields is used.
                    var edtNumber = view.FindViewById<EditText>(question.questionType == QuestionType.Integer ? Resource.Id.edtIntegerAnswer : Resource.Id.edtDecimalAnswer);
                    edtNumber.Visibility = ViewStates.Visible;
                    edtNumber.Text = question.questionType == QuestionType.Integer
                        ? (question.intAnswer.HasValue ? question.intAnswer.Value.ToString() : "")
                        : (question.floatAnswer.HasValue ? question.floatAnswer.Value.ToString(CultureInfo.InvariantCulture) : "");
                    // Saved when the field loses focus, not on each keystroke.
                    edtNumber.FocusChange += (sender, e) =>
                    {
                        if (!e.HasFocus)
                        {
                            SaveNumber(edtNumber, dbQuestionId);
                        }
                    };
                    break;

                case QuestionType.Text:
                    var edtText = view.FindViewById<EditText>(Resource.Id.edtTextAnswer);
                    edtText.Visibility = ViewStates.Visible;
                    edtText.Text = question.textanswer;
                    edtText.FocusChange += (sender, e) =>
                    {
                        if (!e.HasFocus)
                        {
                            // The text is read when focus leaves, so whatever the field holds then
                            // is saved, even an empty string.
                            Save(dbQuestionId, q => q.textanswer = edtText.Text);
                        }
                    };
                    break;

                case QuestionType.Date:
                    var txtDate = view.FindViewById<TextView>(Resource.Id.txtDateAnswer);
                    txtDate.Visibility = ViewStates.Visible;
                    // Shown as dd.MM.yyyy, or empty when no date is saved.
                    txtDate.Text = question.simpleDate.HasValue ? question.simpleDate.Value.ToString("dd.MM.yyyy") : "";
                    txtDate.Click += delegate { ShowDatePicker(txtDate, dbQuestionId); };
                    break;

                case QuestionType.TimeSpan:
                    view.FindViewById<LinearLayout>(Resource.Id.linTimeSpan).Visibility = ViewStates.Visible;
                    var edtStartTime = view.FindViewById<EditText>(Resource.Id.edtStartTime);
                    var edtEndTime = view.FindViewById<EditText>(Resource.Id.edtEndTime);
                    edtStartTime.Text = question.startDate;
                    edtEndTime.Text = question.endDate;
                    edtStartTime.Click += delegate { ShowTimePicker(edtStartTime, edtEndTime, dbQuestionId, "startTime"); };
                    // Both handlers pass the end field as the second view; the first argument is
                    // the field being edited, and the last one names which end it is.
                    edtEndTime.Click += delegate { ShowTimePicker(edtEndTime, edtEndTime, dbQuestionId, "endTime"); };
                    break;

                case QuestionType.List:
                    var spnList = view.FindViewById<Spinner>(Resource.Id.spnListAnswer);
                    spnList.Visibility = ViewStates.Visible;
                    // Position 0 is a placeholder, so database answer i sits at position i + 1.
                    var answers = new List<string> { "-----" };
                    answers.AddRange(Constants.db.Query<DBListAnswer>("select * from DBListAnswer where questionId = ? order by dbAnswerId", question.questionId).Select(a => a.answerText));
                    spnList.Adapter = new ArrayAdapter<string>(activity, Android.Resource.Layout.SimpleSpinnerItem, answers);
                    // A saved answer that is not in the list, or no answer at all, gives IndexOf
                    // -1 and so selects the placeholder.
                    int selected = Math.Max(0, answers.IndexOf(question.listanswer));
                    spnList.SetSelection(selected);
                    // Android also reports the shown selection after layout: only a new choice is saved
                    spnList.ItemSelected += (sender, e) =>
                    {
                        if (e.Position != selected)
                        {
                            // Any position other than the starting one is saved as that entry's
                            // text, the placeholder included.
                            Save(dbQuestionId, q => q.listanswer = answers[e.Position]);
                        }
                    };
                    break;
            }
            return view;
        }

        private void SelectYesNo(RadioButton radYes, RadioButton radNo, int dbQuestionId, bool answer)
        {
            // The activity keeps the last clicked pair of buttons.
            activity.selectedRadYes = radYes;
            activity.selectedRadNo = radNo;
            Save(dbQuestionId, q => q.yesnoAnswer = answer);
        }

        /// <summary>
        /// saves a number within the question's range; a value out of range is refused and not saved
        /// </summary>
        private void SaveNumber(EditText edtNumber, int dbQuestionId)
        {
            var question = Load(dbQuestionId);
            // Trimmed, with the comma turned into a point, so "3,5" and " 3.5 " both become "3.5".
            string text = edtNumber.Text.Trim().Replace(',', '.');
            if (text == "")
            {
                // An empty field clears both number answers instead of being refused.
                Save(dbQuestionId, q => { q.intAnswer = null; q.floatAnswer = null; });
                return;
            }

            double value;
            bool isInteger = question.questionType == QuestionType.Integer;
            // Integer questions need text that parses as int, so "3.5" is refused there. Decimal
            // questions parse with the invariant culture.
            if (isInteger ? !int.TryParse(text, out int intValue) : !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                ShowMessage(isInteger ? "Bitte eine ganze Zahl eingeben." : "Bitte eine Zahl eingeben.");
                return;
            }
            // Parsed again as double so that both types share one range check.
            value = double.Parse(text, CultureInfo.InvariantCulture);
            // Both bounds are inclusive and each one is optional. Example: with limits 1 and 10,
            // "10" is saved and "10.5" is refused. After a refusal the field keeps the text, but
            // the database keeps the old answer.
            if ((question.numberMinValue.HasValue && value < question.numberMinValue.Value) || (question.numberMaxValue.HasValue && value > question.numberMaxValue.Value))
            {
                // A missing bound is formatted as empty text.
                ShowMessage(string.Format("Der Wert muss zwischen {0} und {1} liegen.", question.numberMinValue, question.numberMaxValue));
                return;
            }
            if (isInteger)
            {
                // Integer input has already passed int parsing, so this cast keeps the value
                // exactly.
                Save(dbQuestionId, q => q.intAnswer = (int)value);
            }
            else
            {
                // Stored as float, so digits beyond float precision are rounded.
                Save(dbQuestionId, q => q.floatAnswer = (float)value);
            }
        }

        private void ShowDatePicker(TextView txtDate, int dbQuestionId)
        {
            // The activity holds the field that the chosen date is written into.
            activity.selectedAnswer = txtDate;
            var question = Load(dbQuestionId);
            // With no saved date the picker opens on today.
            DateTime date = question.simpleDate ?? DateTime.Today;
            activity.dpd = new DatePickerDialog(activity, (sender, e) =>
            {
                // The limits compare dates only, ignoring time of day, and both ends are
                // inclusive. A date outside them is refused, and neither the field nor the
                // database changes.
                if ((question.dateMinValue.HasValue && e.Date.Date < question.dateMinValue.Value.Date) || (question.dateMaxValue.HasValue && e.Date.Date > question.dateMaxValue.Value.Date))
                {
                    ShowMessage(string.Format("Das Datum muss zwischen {0:dd.MM.yyyy} und {1:dd.MM.yyyy} liegen.", question.dateMinValue, question.dateMaxValue));
                    return;
                }
                activity.selectedAnswer.Text = e.Date.ToString("dd.MM.yyyy");
                Save(dbQuestionId, q => q.simpleDate = e.Date.Date);
            }, date.Year, date.Month - 1, date.Day);
            activity.dpd.SetTitle("Datum festlegen");
            // The apply button uses the dialog itself as its click listener.
            activity.dpd.SetButton("Anwenden", activity.dpd);
            activity.dpd.Show();
        }

        /// <summary>
        /// the activity's time picker checks the new time against the saved other end of this question
        /// </summary>
        private void ShowTimePicker(EditText selectedView, EditText endTimeView, int dbQuestionId, string type)
        {
            var question = Load(dbQuestionId);
            // Each flag is true only when the saved text is "hours:minutes" with two numbers, so
            // "08:30" gives 8 and 30. A missing or differently shaped value gives false.
            QuestionsActivity.isStartTimeStaticSet = ParseTime(question.startDate, out QuestionsActivity.startHr, out QuestionsActivity.startMin);
            QuestionsActivity.isEndTimeStaticSet = ParseTime(question.endDate, out QuestionsActivity.endHr, out QuestionsActivity.endMin);
            activity.selectedView = selectedView;
            activity.endTimeView = endTimeView;
            // The picker itself lives in the activity, which gets the question id and which end is
            // being edited.
            activity.ShowTimePicker(question.questionId, type);
        }

        private static bool ParseTime(string time, out int hour, out int minute)
        {
            hour = 0;
            minute = 0;
            var parts = (time ?? "").Split(':');
            // TryParse stops at the first failure, so "8:xx" leaves hour 8 and minute 0 but
            // returns false.
            return parts.Length == 2 && int.TryParse(parts[0], out hour) && int.TryParse(parts[1], out minute);
        }

        private DBVisitQuestionTask Load(int dbQuestionId)
        {
            // Indexing [0] requires the row to exist.
            return Constants.db.Query<DBVisitQuestionTask>("select * from DBVisitQuestionTask where dbQuestionId = ?", dbQuestionId)[0];
        }

        /// <summary>
        /// saves an answer and refreshes the completion of the categories
        /// </summary>
        private void Save(int dbQuestionId, Action<DBVisitQuestionTask> answer)
        {
            var question = Load(dbQuestionId);
            answer(question);
            // The done flag is recomputed from the new answer before the row is written.
            question.isQuestionDone = Questions.IsQuestionComplete(question);
            Constants.db.Update(question);
            // Every category is rechecked, not only the one this question belongs to.
            foreach (var item in categoryList)
            {
                item.isValid = Questions.IsQuestionCategoryComplete(dbVisitId, taskId, item.categoryId);
            }
            // Redraws all group and child views, which are inflated afresh from the saved data.
            NotifyDataSetChanged();
        }

        private void ShowMessage(string message)
        {
            AlertDialog alert = new AlertDialog.Builder(activity).Create();
            alert.SetTitle("Eingabe");
            alert.SetMessage(message);
            // The button only closes the dialog.
            alert.SetButton("Ok", (s, ev) => { });
            alert.Show();
        }
    }
}
