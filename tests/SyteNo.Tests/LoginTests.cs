/*
 * Checks login and the data download against the in-process service: the credential checks, which
 * jobs, stores, questions and flags land in Constants.db, and what a refresh on the projects
 * screen changes. Tests that alter the server data change app.Server, the Data object handed to
 * the service at startup, or insert local rows. They then run Refresh, which taps the refresh
 * button and waits for its progress dialog to close.
 */
using System;
using System.Linq;
using System.Threading;
using Android.Host;
using Shared;
using SyteNo.Classfiles.SQLite;
using Xunit;

namespace SyteNo.Tests
{
    /// <summary>
    /// job 1 and 2: log in, download, projects; the rules of the download
    /// </summary>
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh service with seed
        /// data and an empty device folder, which Dispose removes again.
        /// </summary>
        readonly App app = new App();

        public void Dispose() { app.Dispose(); }

        [Fact]
        public void LoginDownloadsTheUsersDataAndOpensTheProjects()
        {
            // Start without a user only launches the app, so the login form is filled by hand. A
            // missing password is refused with a toast.
            app.Start();
            Device.Type("txtUserName", "mueller");
            Device.Tap("btnLogin");
            Assert.Contains("Bitte Benutzername und Passwort eingeben.", Device.Toasts);

            Device.Type("txtPassword", "geheim");
            Device.Tap("btnLogin");
            // The download after login takes time, so the test waits for the projects screen
            // before reading the database.
            App.Wait("== ProjectsActivity");
            var screen = Device.Screen();
            Assert.Contains("Frühjahrsaktion Garten", screen);
            Assert.Contains("Landevia Bestellung", screen);

            var db = Constants.db;
            // The download stores J1, J2, J4 and J5. J3 is absent, as the archiving test below
            // also checks.
            Assert.Equal(new[] { "J1", "J2", "J4", "J5" }, db.Table<DBJob>().ToList().Select(j => j.jobId).OrderBy(j => j));
            Assert.Equal(3, db.Table<DBStore>().Count());
            Assert.Equal(10, db.Table<DBQuestion>().Count());
            Assert.Equal(3, db.Table<DBListAnswer>().Count());

            // a second start with the saved credentials opens the projects at once
            Device.Launch(typeof(Constants).Assembly);
            Assert.StartsWith("== ProjectsActivity", Device.Screen());
        }

        [Fact]
        public void RefusedLoginStaysWithItsMessage()
        {
            app.Start();
            Device.Type("txtUserName", "mueller");
            Device.Type("txtPassword", "falsch");
            Device.Tap("btnLogin");
            App.Wait("Benutzername oder Passwort ist falsch.");
            Assert.StartsWith("== LoginActivity", Device.Screen());
            // A refused login leaves the password preference empty.
            Assert.Equal("", Tools.Preferences.ReadKey("password"));
        }

        [Fact]
        public void DownloadKeepsHiddenAndLandeviaData()
        {
            app.Start("mueller", "geheim");
            var db = Constants.db;
            // The download keeps the server's visibility flags for task T4, task T1 and photo
            // category PC3, the hidden question's standard value, the per-question standard
            // values, the lead days, the question type, and the Landevia project, order and
            // article data.
            Assert.False(db.Table<DBBaseTask>().Where(t => t.taskId == "T4").First().showTask);
            Assert.True(db.Table<DBBaseTask>().Where(t => t.taskId == "T1").First().showTask);
            Assert.False(db.Table<DBPhotoCategory>().Where(c => c.categoryId == "PC3").First().showCat);
            var hidden = db.Table<DBQuestion>().Where(q => q.questionId == "108").First();
            Assert.True(hidden.hideQuestion && hidden.fillStandardValue);
            Assert.Equal("intern", hidden.standardValue);
            Assert.Equal("10", db.Table<DBQuestionStandardValue>().Where(v => v.questionId == "102").First().standardValue);
            Assert.Equal(3, db.Table<DBQuestion>().Where(q => q.questionId == "105").First().vorlauftage);
            Assert.Equal(QuestionType.TimeSpan, db.Table<DBQuestion>().Where(q => q.questionId == "106").First().questionType);
            Assert.True(db.Table<DBProject>().Where(p => p.projectId == "P2").First().isLandeviaProjekt);
            Assert.True(db.Table<DBTaskIsLandeviaOrder>().Where(o => o.taskID == "T5").First().bestellliste_landevia);
            Assert.Equal("Blumenerde 20 l", db.Table<DBLandeviaArtikel>().Where(a => a.frageID == 501).First().artikelbezeichnung);
            Assert.True(db.Table<DBProjectDecreasePhotos>().Where(p => p.projectId == "P1").First().decreasePhotos);
        }

        [Fact]
        public void RefreshUpdatesAQuestionWithoutStandardValue()
        {
            app.Start("mueller", "geheim");
            // app.Server is the object the service was built with, so changing the first
            // question's text here changes what the next download returns. Question 101 must then
            // carry the new text.
            app.Server.questionTasks[0].categories[0].questions[0].questionText = "Ist das Display vollständig aufgebaut?";
            Refresh();
            Assert.Equal("Ist das Display vollständig aufgebaut?", Constants.db.Table<DBQuestion>().Where(q => q.questionId == "101").First().questionText);
        }

        [Fact]
        public void InactiveJobIsArchivedUnlessALocalVisitIsOpen()
        {
            app.Start("mueller", "geheim");
            var db = Constants.db;
            Assert.Equal(0, db.Table<DBJob>().Where(j => j.jobId == "J3").Count());

            // A local visit for J3, inserted straight into the database without a visit id, makes
            // the refresh store J3 although the download before left it out.
            db.Insert(new DBVisit { jobId = "J3", visitTypeId = "VT1", visitGuid = Guid.NewGuid(), createdDate = DateTime.Now });
            Refresh();
            Assert.Equal(1, db.Table<DBJob>().Where(j => j.jobId == "J3").Count());
        }

        [Fact]
        public void FinishedVisitsAreLoadedWhenTheSettingIsOn()
        {
            app.Start("mueller", "geheim");
            // With insertFinishedVisits unset, a refresh brings down no visits.
            Refresh();
            Assert.Equal(0, Constants.db.Table<DBVisit>().Count());

            Tools.Preferences.WriteKey("insertFinishedVisits", "true");
            // a visit still open on the server, and a finished one of a visit type the app does not know
            app.Server.visits.Add(new AppApi.ServiceModel.Responses.Visit { visitId = "5002", jobId = "J1", userID = "1", visitTypeId = "VT2", sentDate = DateTime.Now });
            app.Server.visits.Add(new AppApi.ServiceModel.Responses.Visit { visitId = "5003", jobId = "J2", userID = "1", visitTypeId = "VT9", sentDate = DateTime.Now, finishedDate = DateTime.Now });
            Refresh();
            var db = Constants.db;
            Assert.Equal(0, db.Table<DBVisit>().Where(v => v.visitId == "5002").Count());
            Assert.False(db.Table<DBJob>().Where(j => j.jobId == "J1").First().isVisitFinal);
            var job2 = db.Table<DBJob>().Where(j => j.jobId == "J2").First();
            Assert.True(job2.isVisitFinal && !job2.isCompleted);
            // Visit 5001 from the seed data comes down as final with its finish date, and J5 is
            // completed. Its time span answer to question 106 is stored split into a start time
            // and an end time.
            var visit = db.Table<DBVisit>().Where(v => v.visitId == "5001").First();
            Assert.True(visit.isFinal && visit.finishedDate.HasValue);
            Assert.True(db.Table<DBJob>().Where(j => j.jobId == "J5").First().isCompleted);
            string dbVisitId = visit.dbVisitId.ToString();
            var time = db.Table<DBVisitQuestionTask>().Where(q => q.dbVisitId == dbVisitId && q.questionId == "106").First();
            Assert.Equal("8:00-9:30", time.startDate + "-" + time.endDate);
        }

        /// <summary>the projects' refresh, until its progress dialog is gone</summary>
        static void Refresh()
        {
            Device.Tap("btnRefresh");
            // Polls every 100 ms, up to 600 times (about 60 seconds), while the progress dialog is
            // open. If it is still open after that, the Assert.Null below fails.
            for (int i = 0; i < 600 && Device.Dialog != null; i++)
                Thread.Sleep(100);
            Assert.StartsWith("== ProjectsActivity", Device.Screen(false));
            Assert.Null(Device.Dialog);
        }
    }
}
