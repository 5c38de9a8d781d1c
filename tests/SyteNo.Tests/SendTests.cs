/*
 * Tests the data centre's send screen: sending a visit's data, its signature and photos, and the
 * whole photo folder. `FinalVisit` writes a final visit with answers, a signature task and two
 * photo rows straight into the database, then opens the send screen. It also sets the `visit`
 * field that `Reloaded` reads later, so it must run before `Reloaded`. `Send` taps a send button,
 * confirms and returns the dialog's screen text. The tests compare that text, the refreshed local
 * rows and what the in-process server received, and most end by checking that no wake lock is
 * still held.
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
    /// jobs 8 to 11: the data centre and sending visits, answers, signatures and photos
    /// </summary>
    public class SendTests : IDisposable
    {
        readonly App app = new App();
        /// <summary>
        /// Null until `FinalVisit` sets it; `Reloaded` uses its dbVisitId.
        /// </summary>
        DBVisit visit;

        public void Dispose() { app.Dispose(); }

        /// <summary>a final visit of J1 with answers, a signature and two photos taken on a Wi-Fi-only visit; then the send screen</summary>
        void FinalVisit()
        {
            app.Start("mueller", "geheim");
            var db = Constants.db;
            // Visit type VT2 is the type that has task T3, which the signature row below belongs
            // to.
            visit = Visits.Create(db, "P1", "VT2", "J1", "Frau Berger", "Marktleitung", DateTime.Now);
            Answers.AnswerAll(visit.dbVisitId);
            visit.isFinal = true;
            db.Update(visit);
            // The child tables store the visit key as a string.
            string id = visit.dbVisitId.ToString();
            db.Insert(new DBSignTask { dbVisitId = id, taskId = "T3", signPath = Jpeg(Path.Combine(app.Home, "sign.jpg")), isSignDone = true });
            for (int i = 0; i < 2; i++)
                db.Insert(new DBPhotoDescription { dbVisitId = id, jobId = "J1", taskId = "T2", categoryId = "PC1", photoGuid = Guid.NewGuid(), photoPath = Jpeg(Path.Combine(Functions.getFileDir(), "foto" + i + ".jpg")) });
            db.Insert(new DBWifiCheck { dbVisitId = id, isWifi = true });
            OpenSendScreen();
        }

        static void OpenSendScreen()
        {
            Device.Tap("btnDatenCenter");
            Device.Tap("btnDatenSenden");
        }

        /// <summary>a JPEG of 800 x 600 with no picture data: its bounds are all that is read</summary>
        static string Jpeg(string path)
        {
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, 0x02, 0x58, 0x03, 0x20, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1, 0xFF, 0xD9 });
            return path;
        }

        static string Send(string button, string title)
        {
            Device.Tap(button);
            Device.Press("Senden");
            // Waits for the dialog with the given title. The screen is captured before "Okay" so
            // the dialog's message is part of the returned text.
            App.Wait("-- Dialog: " + title);
            string screen = Device.Screen();
            Device.Press("Okay");
            return screen;
        }

        /// <summary>the screen is not kept on once sending is over</summary>
        static void NoWakeLockHeld()
        {
            // Polls up to 50 times at 100 ms, about 5 s, because the lock can be released shortly
            // after the dialog appears.
            for (int i = 0; i < 50 && Device.WakeLocks > 0; i++)
                Thread.Sleep(100);
            Assert.Equal(0, Device.WakeLocks);
        }

        DBVisit Reloaded()
        {
            // Reads the row afresh so that fields written during sending are visible; the `visit`
            // object itself is not updated.
            return Constants.db.Table<DBVisit>().Where(v => v.dbVisitId == visit.dbVisitId).First();
        }

        [Fact]
        public void VisitDataIsSentButTheVisitNotFinishedWhilePhotosAreOpen()
        {
            FinalVisit();
            Assert.Contains("Die Besuche oder Fotos wurden erfolgreich gesendet.", Send("btn_send_visitData", "Sendevorgang"));

            var local = Reloaded();
            var remote = app.Server.visits.Single(v => v.visitGuid == local.visitGuid);
            // The server assigns the visitId, and the local row takes it over. The two sides are
            // matched by visitGuid.
            Assert.Equal(remote.visitId, local.visitId);
            Assert.NotNull(local.sentDate);
            Assert.Equal(12, app.Server.questionResults.Single(r => r.visitId == remote.visitId).questionList.Single(q => q.questionId == "102").intAnswer);
            // The signature picture is stored under the key "sign/<visitId>/T3".
            Assert.True(app.Server.files.ContainsKey("sign/" + remote.visitId + "/T3"));
            var sign = Constants.db.Table<DBSignTask>().First();
            Assert.True(sign.sentDate.HasValue && sign.pictureSentDate.HasValue);
            // The visit stays unfinished on both sides while its photos are still unsent.
            Assert.Null(local.finishedDate);
            Assert.Null(remote.finishedDate);
            NoWakeLockHeld();
        }

        [Fact]
        public void PhotosOfAWiFiOnlyVisitWaitForWiFiOrAreSentIndependently()
        {
            FinalVisit();
            Tools.Preferences.WriteKey("deletePhotoAfterSending", "true");
            Send("btn_send_visitData", "Sendevorgang");

            Device.Execute("net mobile");
            // On mobile the two photos are refused with a message, and none reach the server.
            Assert.Contains("2 Fotos konnten nicht gesendet werden", Send("btn_send_photos", "Fehlermeldung"));
            Assert.Empty(app.Server.files.Keys.Where(k => k.StartsWith("photo/")));

            // Sending independently does not wait for Wi-Fi. Both photos arrive, each reporting a
            // long side of 800.
            Send("btn_send_photos_independently", "Sendevorgang");
            Assert.Equal(2, app.Server.files.Keys.Count(k => k.StartsWith("photo/")));
            Assert.All(app.Server.photoResults.Single().photoList, p => Assert.Equal(800, p.longSidePixels));
            Assert.Empty(Directory.GetFiles(Functions.getFileDir()));
            var local = Reloaded();
            // After the last photos are sent, the visit is finished locally and on the server.
            Assert.True(local.finishedDate.HasValue && local.isVisitTaskUploaded);
            Assert.NotNull(app.Server.visits.Single(v => v.visitId == local.visitId).finishedDate);

            // With everything sent, a new data send finds nothing to do.
            Assert.Contains("Momentan müssen keine Besuche gesendet werden.", Send("btn_send_visitData", "Sendevorgang"));
            NoWakeLockHeld();
        }

        [Fact]
        public void AFailedPhotoIsReportedUntilTheReportIsClosed()
        {
            FinalVisit();
            Send("btn_send_visitData", "Sendevorgang");
            string lost = Constants.db.Table<DBPhotoDescription>().First().photoPath;
            // Deleting one photo file makes its send fail, and the visit stays unfinished.
            File.Delete(lost);
            Assert.Contains("Fehler aufgetreten", Send("btn_send_photos", "Fehlermeldung"));
            Assert.Null(Reloaded().finishedDate);

            // Recreating the file lets the next photo send succeed, and this finishes the visit.
            Jpeg(lost);
            Assert.Contains("Die Besuche oder Fotos wurden erfolgreich gesendet.", Send("btn_send_photos", "Sendevorgang"));
            Assert.NotNull(Reloaded().finishedDate);
        }

        [Fact]
        public void AllPhotosOfTheFolderGoInPackagesOfTen()
        {
            app.Start("mueller", "geheim");
            OpenSendScreen();
            Device.Tap("btn_send_all_photos");
            Device.Press("Senden");
            // An empty folder is reported instead of sent.
            App.Wait("Der Fotoordner ist leer.");
            Device.Press("Okay");

            // 12 files in packages of at most ten make 2 packages, 10 + 2.
            for (int i = 0; i < 12; i++)
                Jpeg(Path.Combine(Functions.getFileDir(), "foto" + i + ".jpg"));
            Device.Tap("btn_send_all_photos");
            Device.Press("Senden");
            App.Wait("Die Fotos des Fotoordners wurden gesendet.");
            Assert.Equal(2, app.Server.zipPackages.Count);
            NoWakeLockHeld();
        }

        [Fact]
        public void WithoutConnectionNothingIsSent()
        {
            FinalVisit();
            // With no network the send stops before anything is sent, so sentDate stays null.
            Device.Execute("net none");
            Device.Tap("btn_send_visitData");
            App.Wait("Momentan ist keine Internetverbindung vorhanden!");
            Device.Press("Okay");
            Assert.Null(Reloaded().sentDate);
        }

        [Fact]
        public void DataCentreStoresItsSettings()
        {
            app.Start("mueller", "geheim");
            Device.Tap("btnDatenCenter");
            // Checking "insertStandardValues" once stores "true". Checking
            // "deletePhotoAfterSending" twice toggles it back to "false".
            Device.Check("chkInsertStandardValues");
            Device.Check("chkDeletePhotoAfterSending");
            Device.Check("chkDeletePhotoAfterSending");
            Assert.Equal("true", Tools.Preferences.ReadKey("insertStandardValues"));
            Assert.Equal("false", Tools.Preferences.ReadKey("deletePhotoAfterSending"));
            Device.Back();
            Assert.StartsWith("== ProjectsActivity", Device.Screen());
        }
    }
}
