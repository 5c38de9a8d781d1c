/*
 * Tests the background `Uploader` and the static visit calls. `Upload` queues a visit, starts the
 * upload with a connection option and polls until the run has ended. The tests then check the
 * uploader's state, its progress counters and message, the refreshed local row and what the
 * in-process server received. Other tests call `Visits.Create`, `ChangeVisitType`, `Delete`,
 * `GetUnfinishedVisits` and `CreateTestVisits` directly on `Constants.db`. The last one runs
 * `JobsPagerActivity.CheckVisitUploaded` on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Host;
using Shared;
using SyteNo.Classfiles.SQLite;
using Xunit;

namespace SyteNo.Tests
{
    /// <summary>
    /// job 12 and 13: the background upload, the visit calls
    /// </summary>
    public class UploadTests : IDisposable
    {
        readonly App app = new App();

        public void Dispose() { app.Dispose(); }

        /// <summary>a final visit of J1 with all questions answered</summary>
        DBVisit FinalVisit(string visitTypeId)
        {
            app.Start("mueller", "geheim");
            var db = Constants.db;
            var visit = Visits.Create(db, "P1", visitTypeId, "J1", "Frau Berger", "Marktleitung", DateTime.Now);
            Answers.AnswerAll(visit.dbVisitId);
            visit.isFinal = true;
            db.Update(visit);
            return visit;
        }

        static Uploader Upload(int dbVisitId, UploadSettings.Options option)
        {
            var uploader = new Uploader();
            Assert.True(uploader.AddVisit(dbVisitId));
            Assert.True(uploader.AddVisit(dbVisitId));
            Assert.True(uploader.TryStartUpload(new UploadSettings { ConnectionOption = option }));
            for (int i = 0; i < 600 && (uploader.isBusy || uploader.State == OperationState.Starting); i++)
                Thread.Sleep(100);
            return uploader;
        }

        DBVisit Reloaded(int dbVisitId)
        {
            return Constants.db.Table<DBVisit>().Where(v => v.dbVisitId == dbVisitId).First();
        }

        [Fact]
        public void AFinalVisitIsUploadedWithItsResultsAndFinished()
        {
            var visit = FinalVisit("VT1");
            var uploader = Upload(visit.dbVisitId, UploadSettings.Options.AnyConnection);

            Assert.Equal(OperationState.Completed, uploader.State);
            Assert.Equal(1, uploader.Progress.totalRequests);
            var local = Reloaded(visit.dbVisitId);
            var remote = app.Server.visits.Single(v => v.visitGuid == local.visitGuid);
            Assert.Equal(remote.visitId, local.visitId);
            Assert.True(local.sentDate.HasValue && local.finishedDate.HasValue && remote.finishedDate.HasValue);
            Assert.Single(app.Server.questionResults.Where(r => r.visitId == remote.visitId));
            // Exactly one question result and one photo result arrive for the visit.
            Assert.Single(app.Server.photoResults.Where(r => r.visitId == remote.visitId));
        }

        [Fact]
        public void UploadIsCanceledWithoutAllowedConnectionOrLogin()
        {
            var visit = FinalVisit("VT1");
            // On mobile, a Wi-Fi-only upload is canceled with its own message, and nothing is
            // sent.
            Device.Network = DeviceNetwork.Mobile;
            var uploader = Upload(visit.dbVisitId, UploadSettings.Options.WiFiOnly);
            Assert.Equal(OperationState.Canceled, uploader.State);
            Assert.Equal("nur W-Lan aber keine W-Lan-Verbindung", uploader.Progress.Message);

            Device.Network = DeviceNetwork.None;
            Assert.Equal("Keine Internetverbindung", Upload(visit.dbVisitId, UploadSettings.Options.AnyConnection).Progress.Message);

            Device.Network = DeviceNetwork.Wifi;
            // Pointing the service URL at another local port makes the upload fail with a message
            // beginning "Keine Verbindung zum Server".
            Constants.WebServiceUrl = "http://127.0.0.1:" + App.FreePort();
            Assert.StartsWith("Keine Verbindung zum Server", Upload(visit.dbVisitId, UploadSettings.Options.AnyConnection).Progress.Message);

            Constants.WebServiceUrl = app.Url;
            // A wrong password cancels the upload with a login error naming the user. After all
            // four failed runs, sentDate is still null.
            Tools.Preferences.WriteKey("password", "falsch");
            uploader = Upload(visit.dbVisitId, UploadSettings.Options.AnyConnection);
            Assert.Equal(OperationState.Canceled, uploader.State);
            Assert.Equal("Fehler bei der Anmeldung für den Benutzer \"mueller\".", uploader.Progress.Message);
            Assert.Null(Reloaded(visit.dbVisitId).sentDate);
        }

        [Fact]
        public void AVisitTheServiceLostIsVerifiedSentAgainAndFinished()
        {
            var visit = FinalVisit("VT1");
            // The visit claims to be sent with visitId "9999", which the server does not know. The
            // uploader sends it again, the visit gets a new id and is finished, with one request
            // done.
            visit.visitId = "9999";
            visit.sentDate = DateTime.Now;
            Constants.db.Update(visit);

            var uploader = Upload(visit.dbVisitId, UploadSettings.Options.AnyConnection);
            Assert.Equal(OperationState.Completed, uploader.State);
            Assert.Equal(1, uploader.Progress.doneRequests);
            var local = Reloaded(visit.dbVisitId);
            Assert.NotEqual("9999", local.visitId);
            Assert.NotNull(app.Server.visits.Single(v => v.visitId == local.visitId).finishedDate);
        }

        [Fact]
        public void ChangingTheVisitTypeAddsAndRemovesTasks()
        {
            app.Start("mueller", "geheim");
            var db = Constants.db;
            var visit = Visits.Create(db, "P1", "VT1", "J1", "Frau Berger", "Marktleitung", DateTime.Now);
            string id = visit.dbVisitId.ToString();
            // VT1 gives tasks T1 and T2 and 8 question rows.
            Assert.Equal(new[] { "T1", "T2" }, Tasks(id));
            Assert.Equal(8, db.Table<DBVisitQuestionTask>().Where(q => q.dbVisitId == id).Count());

            // Changing to VT2 adds T3 and the type name "Abschlussbesuch".
            Visits.ChangeVisitType(db, visit.dbVisitId, "VT2");
            Assert.Equal(new[] { "T1", "T2", "T3" }, Tasks(id));
            Assert.Equal("Abschlussbesuch", Visits.GetVisitTypeName(db, visit.dbVisitId));
            string signPath = Path.Combine(app.Home, "sign.jpg");
            File.WriteAllText(signPath, "");
            db.Insert(new DBSignTask { dbVisitId = id, taskId = "T3", signPath = signPath });

            // Changing back to VT1 removes T3 together with its signature row and the signature
            // file, and clears completesJob.
            Visits.ChangeVisitType(db, visit.dbVisitId, "VT1");
            Assert.Equal(new[] { "T1", "T2" }, Tasks(id));
            Assert.Equal(0, db.Table<DBSignTask>().Count());
            Assert.False(File.Exists(signPath));
            Assert.False(db.Table<DBVisit>().First().completesJob);
        }

        [Fact]
        public void CreateAndDeleteLeaveTheCallersTransactionOpen()
        {
            app.Start("mueller", "geheim");
            var db = Constants.db;
            var visit = Visits.Create(db, "P1", "VT1", "J1", "Frau Berger", "Marktleitung", DateTime.Now);
            // `Create` and `Delete` throw inside an open caller transaction but leave it open, so
            // the caller's commit still saves the comment "offen".
            db.BeginTransaction();
            visit.comment = "offen";
            db.Update(visit);
            Assert.Throws<InvalidOperationException>(() => Visits.Create(db, "P1", "VT1", "J2", "Herr Wagner", "", DateTime.Now));
            Assert.True(db.IsInTransaction);
            Assert.Throws<InvalidOperationException>(() => Visits.Delete(visit.dbVisitId, db));
            Assert.True(db.IsInTransaction);
            db.Commit();
            Assert.Equal("offen", Reloaded(visit.dbVisitId).comment);
        }

        static string[] Tasks(string dbVisitId)
        {
            // Sorting makes the comparison independent of row order.
            return Constants.db.Table<DBVisitTasks>().Where(t => t.dbVisitId == dbVisitId).ToList().Select(t => t.taskId).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void VisitCallsFindDeleteAndUploadVisits()
        {
            var visit = FinalVisit("VT1");
            var db = Constants.db;
            // The final visit is the only unfinished one.
            Assert.Equal(new[] { visit.dbVisitId }, Visits.GetUnfinishedVisits());

            // `Delete` removes the visit, its question rows and its tasks, and marks the job as
            // having no visit.
            Visits.Delete(visit.dbVisitId, db);
            Assert.Equal(0, db.Table<DBVisit>().Count());
            Assert.Equal(0, db.Table<DBVisitQuestionTask>().Count());
            Assert.Equal(0, db.Table<DBVisitTasks>().Count());
            Assert.False(db.Table<DBJob>().Where(j => j.jobId == "J1").First().isVisitCreated);

            // The test visit is created final, and its job is marked completed.
            Visits.CreateTestVisits(1);
            var test = db.Table<DBVisit>().First();
            Assert.True(test.isFinal);
            Assert.True(db.Table<DBJob>().Where(j => j.jobId == test.jobId).First().isCompleted);
            Answers.AnswerAll(test.dbVisitId);
            // the signature, should the visit type have one
            db.Insert(new DBSignTask { dbVisitId = test.dbVisitId.ToString(), taskId = "T3", isSignDenied = true });

            Device.Tap("relProject");
            // After tapping the project, the current activity is the jobs pager. The check is
            // started on its UI thread, and the test waits up to 60 s for the dialog to close.
            var jobs = (JobsPagerActivity)Device.Current;
            jobs.RunOnUiThread(jobs.CheckVisitUploaded);
            for (int i = 0; i < 600 && Device.Dialog != null; i++)
                Thread.Sleep(100);
            // No wake lock may remain once the check has ended.
            Assert.Equal(0, Device.WakeLocks);
            var local = Reloaded(test.dbVisitId);
            Assert.True(local.isVisitTaskUploaded && local.finishedDate.HasValue);
            Assert.NotNull(app.Server.visits.Single(v => v.visitId == local.visitId).finishedDate);
        }
    }
}
