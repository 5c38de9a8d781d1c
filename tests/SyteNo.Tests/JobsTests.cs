/*
 * Drives the jobs screens through the Device host as the user mueller and checks both the screen
 * text and the rows the app keeps in Constants.db. Each test gets its own App, so the server data
 * and the device folder start fresh. SetState writes job flags straight into the local database
 * before the screen that reads them is opened, and Rows pulls the store names out of a screen
 * dump.
 */
using System;
using System.Linq;
using Android.Host;
using Android.Widget;
using Shared;
using SyteNo.Classfiles.SQLite;
using Xunit;

namespace SyteNo.Tests
{
    /// <summary>
    /// jobs 3 to 6: jobs list, job details, creating a visit and the visit's tasks
    /// </summary>
    public class JobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test starts its own
        /// service and data folder here and removes them again in Dispose.
        /// </summary>
        readonly App app = new App();

        public void Dispose() { app.Dispose(); }

        void OpenProject()
        {
            app.Start("mueller", "geheim");
            Device.Tap("relProject");
            Assert.StartsWith("== JobsPagerActivity", Device.Screen());
        }

        static string Page(int n)
        {
            Device.Page(n);
            return Device.Screen();
        }

        /// <summary>
        /// Called before the jobs pager is opened or reopened, so that its lists read the new
        /// flags. First fails when no job has the given id.
        /// </summary>
        static void SetState(string jobId, bool created, bool final, bool completed)
        {
            var job = Constants.db.Table<DBJob>().Where(j => j.jobId == jobId).First();
            job.isVisitCreated = created;
            job.isVisitFinal = final;
            job.isCompleted = completed;
            Constants.db.Update(job);
        }

        [Fact]
        public void JobsArePagedByTheirState()
        {
            app.Start("mueller", "geheim");
            // J2 gets a created visit and J5 a final one, while J1 has none. As a result, pages 1
            // to 3 each show one store and page 0 shows all three.
            SetState("J2", true, false, false);
            SetState("J5", true, true, false);
            Device.Tap("relProject");

            string all = Page(0);
            Assert.Contains("Gartenmarkt Nord", all);
            Assert.Contains("Baumarkt Süd", all);
            Assert.Contains("Gartencenter West", all);
            Assert.Equal(new[] { "Gartenmarkt Nord" }, Rows(Page(1)));
            Assert.Equal(new[] { "Baumarkt Süd" }, Rows(Page(2)));
            Assert.Equal(new[] { "Gartencenter West" }, Rows(Page(3)));
            Assert.Empty(Rows(Page(4)));

            // Completing J5 takes its store off page 3 and into the list behind btnErledigt.
            // Leaving the pager and reopening it lets it read the changed flags.
            SetState("J5", true, true, true);
            Device.Back();
            Device.Tap("relProject");
            Device.Tap("btnErledigt");
            Assert.Equal(new[] { "Gartencenter West" }, Rows(Device.Screen()));
            Assert.Empty(Rows(Page(3)));
        }

        /// <summary>
        /// A row line of the dump names the view id and carries the text in quotes. For example, a
        /// line with txtStoreName and "Baumarkt Süd" gives Baumarkt Süd, the part between its first
        /// two quotes.
        /// </summary>
        static string[] Rows(string screen)
        {
            return screen.Split('\n').Where(l => l.Contains("txtStoreName")).Select(l => l.Split('"')[1]).ToArray();
        }

        [Fact]
        public void SearchNarrowsTheJobsAndAnEndDateBeforeTheStartIsRefused()
        {
            OpenProject();
            // Searching for the town leaves only the München store, and the filter text is kept in
            // the preferences under filterText.
            Device.Type("edtxtmarkt", "München");
            Device.Tap("imgsearch");
            Assert.Equal(new[] { "Baumarkt Süd" }, Rows(Device.Screen()));
            Assert.Equal("München", Tools.Preferences.ReadKey("filterText"));

            Device.Tap("btnCalStart");
            Device.Date(2026, 12, 10);
            Device.Press("Anwenden");
            // An end date of 1 December before the 10 December start is refused with a message,
            // and the end date field is left empty.
            Device.Tap("btnCalEnd");
            Device.Date(2026, 12, 1);
            Device.Press("Anwenden");
            Assert.Contains("Das Enddatum muss größer sein als das Startdatum.", Device.Screen());
            Assert.Equal("", ((EditText)Device.Find("txtEndDate")).Text);
        }

        [Fact]
        public void JobDetailsShowTheMasterDataAndStartCallAndMap()
        {
            OpenProject();
            Device.Tap("relJobItem");
            var screen = Device.Screen();
            Assert.Contains("Job/Markt: J1/Gartenmarkt Nord", screen);
            Assert.Contains("Ort: 20095 Hamburg", screen);
            // Tapping the phone number and then the address records a call intent and a map intent
            // in that order. The map query is the address with its spaces turned into plus signs.
            Device.Tap("txttelephone_jbdtl");
            Device.Tap("txtaddress");
            Assert.Equal(new[] { "android.intent.action.CALL tel:040 1234567", "android.intent.action.VIEW geo:0,0?q=Hauptstraße+1,+20095+Hamburg" }, Device.Intents);
        }

        [Fact]
        public void FinishingNeedsTheQuestionsAndCompletesTheJobOnlyByACompletingType()
        {
            OpenProject();
            Device.Tap("relJobItem");
            // The first visit is created without choosing a visit type; the second half of the
            // test shows that this type does not complete the job.
            Device.Tap("btnCreateVisitDetails");
            Device.Type("edtContactPerson", "Frau Berger");
            Device.Tap("btnCreateVisit");
            var screen = Device.Screen();
            Assert.StartsWith("== TasksActivity", screen);
            Assert.Contains("Zwischenbesuch", screen);
            Assert.Contains("Fotos Platzierung", screen);
            Assert.DoesNotContain("Alte Umfrage", screen);

            // Finishing is refused while a question task is not fully answered. Answers.AnswerAll
            // fills every question of the visit in the database; after that, finishing marks J1
            // final but not completed, and a new visit can be created again.
            Device.Tap("btnFinishVisit");
            Assert.Contains("Die Fragen der Aufgabe \"Marktfragen\" sind nicht vollständig beantwortet.", Device.Screen());
            Device.Press("Okay");

            // Only one visit exists at this point, so First is the one just created.
            Answers.AnswerAll(Constants.db.Table<DBVisit>().First().dbVisitId);
            Device.Tap("btnFinishVisit");
            var job = Constants.db.Table<DBJob>().Where(j => j.jobId == "J1").First();
            Assert.True(job.isVisitFinal);
            Assert.False(job.isCompleted);
            Assert.Contains("btnCreateVisitDetails Button \"BESUCH ANLEGEN\"\n", Device.Screen());

            // a new visit of the completing type
            Device.Tap("btnCreateVisitDetails");
            // The visit type at spinner index 1 is the completing one. Finishing its visit
            // completes J1 and disables creating further visits.
            Device.Select("spnVisitType", 1);
            Device.Tap("btnCreateVisit");
            // The newer visit is taken as the last row read from the table.
            Answers.AnswerAll(Constants.db.Table<DBVisit>().ToList().Last().dbVisitId);
            Device.Tap("btnFinishVisit");
            Assert.True(Constants.db.Table<DBJob>().Where(j => j.jobId == "J1").First().isCompleted);
            Assert.Contains("BESUCH ANLEGEN\" (deaktiviert)", Device.Screen());
        }
    }
}
