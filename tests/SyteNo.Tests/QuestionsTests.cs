/*
 * Tests answering the questions of a visit's question task. Most tests drive the app's screens
 * through `App` and `Device` and check both what is shown and the saved `DBVisitQuestionTask`
 * rows. xUnit builds a new instance, and so a new `App`, for every test and disposes it
 * afterwards, so no test sees another's state. `OpenQuestions` must run first in each UI test: it
 * logs in, stores the given settings and walks to the question task with both categories open. The
 * last test calls `Questions.IsQuestionComplete` directly, without any screen.
 */
using System;
using System.Linq;
using Android.Host;
using Shared;
using Xunit;

namespace SyteNo.Tests
{
    /// <summary>
    /// job 7: answering the questions of a visit's question task
    /// </summary>
    public class QuestionsTests : IDisposable
    {
        /// <summary>
        /// One `App` per test instance; `Dispose` releases it when xUnit is done with the test.
        /// </summary>
        readonly App app = new App();

        public void Dispose() { app.Dispose(); }

        /// <summary>a new visit of J1 and its question task, with the settings given on</summary>
        void OpenQuestions(params string[] settings)
        {
            app.Start("mueller", "geheim");
            // The settings are written after login but before the visit is created, so creating
            // the visit already sees them, as `StandardValuesFillANewVisitWhenTheSettingIsOn`
            // needs.
            foreach (var setting in settings)
                Tools.Preferences.WriteKey(setting, "true");
            Device.Tap("relProject");
            Device.Tap("relJobItem");
            Device.Tap("btnCreateVisitDetails");
            Device.Tap("btnCreateVisit");
            Device.Tap("relTask");
            // Both categories are expanded so that every answer field is on screen for `Tap`,
            // `Type` and `Screen`.
            Device.Expand("lstViewCategory", 0);
            Device.Expand("lstViewCategory", 1);
        }

        [Fact]
        public void EveryTypeIsAnsweredAndKept()
        {
            OpenQuestions();
            Assert.DoesNotContain("Interne Kennung", Device.Screen());
            Device.Tap("radYes");
            Device.Type("edtIntegerAnswer", "12");
            Device.Type("edtDecimalAnswer", "3,5");
            Device.Type("edtTextAnswer", "Display steht");
            Device.Tap("txtDateAnswer");
            Device.Date(2026, 12, 24);
            Device.Press("Anwenden");
            Device.Tap("edtStartTime");
            Device.Time(8, 0);
            Device.Press("Anwenden");
            // Leaving after this first pass still shows the task as "offen", because the end time
            // and the list answer are not yet set.
            Device.Tap("imgqueshead");
            Assert.Contains("txtTaskState TextView \"offen\"", Device.Screen());

            // Reopening the task collapses the categories again, so they have to be expanded anew.
            Device.Tap("relTask");
            Device.Expand("lstViewCategory", 0);
            Device.Expand("lstViewCategory", 1);
            Device.Tap("edtEndTime");
            Device.Time(9, 30);
            Device.Press("Anwenden");
            Device.Select("spnListAnswer", 1);
            Device.Tap("imgqueshead");
            // With the end time and the list answer added, the task counts as "erledigt".
            Assert.Contains("txtTaskState TextView \"erledigt\"", Device.Screen());

            Device.Tap("relTask");
            Device.Expand("lstViewCategory", 0);
            Device.Expand("lstViewCategory", 1);
            var screen = Device.Screen();
            // Selecting index 1 in the list spinner shows "gut" as entry 2 of 4.
            foreach (var shown in new[] { "radYes RadioButton \"Ja\" [x]", "edtIntegerAnswer EditText \"12\"", "edtDecimalAnswer EditText \"3.5\"", "\"Display steht\"", "\"24.12.2026\"", "edtStartTime EditText \"8:00\"", "edtEndTime EditText \"9:30\"", "\"gut\" (2/4)" })
                Assert.Contains(shown, screen);
            Assert.Contains("txtCategoryState TextView \"vollständig\"", screen);
        }

        [Fact]
        public void AnEndBeforeTheStartAndANumberOutOfRangeAreRefused()
        {
            OpenQuestions();
            Device.Tap("edtStartTime");
            Device.Time(10, 30);
            Device.Press("Anwenden");
            Device.Tap("edtEndTime");
            Device.Time(10, 15);
            Device.Press("Anwenden");
            // An end of 10:15 after a start of 10:30 is refused with a message. "Ok" closes the
            // message before the next input.
            Assert.Contains("Die Endzeit darf nicht kleiner als die Startzeit sein.", Device.Screen());
            Device.Press("Ok");

            Device.Type("edtIntegerAnswer", "70");
            // 70 lies outside 0 to 50 and is refused.
            Assert.Contains("Der Wert muss zwischen 0 und 50 liegen.", Device.Screen());
            Device.Press("Ok");

            // The database is read directly to show that refused values are not stored. Question
            // 106 keeps only its start, saved as the string "10:30", and question 102 has no
            // integer answer.
            var saved = Constants.db.Table<DBVisitQuestionTask>().ToList();
            Assert.Null(saved.Single(q => q.questionId == "106").endDate);
            Assert.Equal("10:30", saved.Single(q => q.questionId == "106").startDate);
            Assert.Null(saved.Single(q => q.questionId == "102").intAnswer);
        }

        [Fact]
        public void StandardValuesFillANewVisitWhenTheSettingIsOn()
        {
            OpenQuestions("insertStandardValues");
            var screen = Device.Screen();
            Assert.Contains("edtIntegerAnswer EditText \"10\"", screen);
            Assert.Contains("edtTextAnswer EditText \"keine\"", screen);
            // With the setting on, question 108 receives the text "intern" in the database even
            // though it is not checked on screen.
            Assert.Equal("intern", Constants.db.Table<DBVisitQuestionTask>().Where(q => q.questionId == "108").First().textanswer);
        }

        [Fact]
        public void AMandatoryQuestionIsCompleteOnlyWithItsAnswer()
        {
            // For every question type, an object with no answer is incomplete while mandatory and
            // complete once it is optional.
            foreach (QuestionType type in Enum.GetValues(typeof(QuestionType)))
            {
                var question = new DBVisitQuestionTask { questionType = type, isMandatory = true };
                Assert.False(Questions.IsQuestionComplete(question), type + " unanswered");
                question.isMandatory = false;
                Assert.True(Questions.IsQuestionComplete(question), type + " optional");
            }

            // "-----" in a list answer counts as no answer, while "gut" completes the question.
            var list = new DBVisitQuestionTask { questionType = QuestionType.List, isMandatory = true, listanswer = "-----" };
            Assert.False(Questions.IsQuestionComplete(list));
            list.listanswer = "gut";
            Assert.True(Questions.IsQuestionComplete(list));
            // A mandatory time span needs both a start and an end.
            var time = new DBVisitQuestionTask { questionType = QuestionType.TimeSpan, isMandatory = true, startDate = "8:00" };
            Assert.False(Questions.IsQuestionComplete(time));
            time.endDate = "9:00";
            Assert.True(Questions.IsQuestionComplete(time));
            // `false` and 0 are real answers, so they complete mandatory yes/no and integer
            // questions.
            Assert.True(Questions.IsQuestionComplete(new DBVisitQuestionTask { questionType = QuestionType.YesNo, isMandatory = true, yesnoAnswer = false }));
            Assert.True(Questions.IsQuestionComplete(new DBVisitQuestionTask { questionType = QuestionType.Integer, isMandatory = true, intAnswer = 0 }));
        }
    }
}
