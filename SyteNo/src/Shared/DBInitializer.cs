/*
 * Downloads the signed-in user's projects, tasks, jobs, outlets, photo and question definitions
 * from a JSON web service and merges them into the local SQLite database, then deletes local rows
 * the server no longer sends. CreateDatabase picks the per-user database and builds the schema on
 * first use. PopulateDatabase is the entry point: it prepares the shared service client and runs
 * CheckAndFetchAllData, whose phases run in a fixed order. Each phase has its own transaction, and
 * IDs collected by earlier phases decide what the final deactivation phase keeps. Progress text
 * goes to whichever of the two known activities started the sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyteNo;
using SyteNo.Classfiles;
using SyteNo.Classfiles.Project;
using SyteNo.Classfiles.SQLite;
using ServiceStack.ServiceClient.Web;
using SQLite;
using System.Text;
using Android.Content;
using Android.Preferences;
using AppApi.ServiceModel.Requests;

namespace Shared
{
	/// <summary>
	/// Static-only sync helper: the client, the timeout and the result flag are static, so every
	/// caller in the process shares one service client and one isReceived value.
	/// </summary>
	public class DBInitializer
	{
		/// <summary>
		/// Result flag of the last sync. It is reset by PopulateDatabase and set to true as soon as
		/// one server project has been updated or inserted locally.
		/// </summary>
		public static bool isReceived = false;
		public static bool isUpdated = false;
        /// <summary>
        /// Shared service client. It is created lazily by PopulateDatabase or CheckAndFetchAllData
        /// with the web service URL from Constants and reused on later syncs, so a URL change needs
        /// the field reset to take effect.
        /// </summary>
        private static JsonServiceClient client;
        /// <summary>
        /// TimeSpan(0, 5, 0) is 0 hours, 5 minutes, 0 seconds. The timeout applies to each request,
        /// so a slow server can stall one request for up to five minutes before it throws.
        /// </summary>
        private static TimeSpan TIMEOUT = new TimeSpan(0,5, 0);

		string errorMessage = "";

		public DBInitializer(){

		}

		/// <summary>
		/// Selects the database for userID and creates all tables, but only when no database file
		/// exists yet for that user. An existing file is left untouched, so tables or columns added
		/// to the model later are not created here for users who already have a database.
		/// </summary>
		public static void CreateDatabase(string userID){

			// Must run first: Constants.dbPath and Constants.db below depend on the database name
			// set here for this user.
			Constants.setDBName (userID);
			// The file check is taken before Constants.db is used. Opening the connection can
			// create the file, so the order of these two steps decides whether the tables are
			// built.
			if(!System.IO.File.Exists(Constants.dbPath))
			{
				// Same connection object that CheckAndFetchAllData later reads through
				// Constants.db, so the tables created here are the ones the sync writes to.
				var db = Constants.db;

				//create tables if the aren't already there
				db.CreateTable<DBProject>();
				db.CreateTable<DBBaseTask>();
				db.CreateTable<DBJob>();
				db.CreateTable<DBStore>();
				db.CreateTable<DBVisit>();
				db.CreateTable<DBVisitType>();
				db.CreateTable<DBNoPhotoReason>();
				db.CreateTable<DBPhotoCategory>();
				db.CreateTable<DBPhotoDescription>();
				db.CreateTable<DBQuestion>();
				db.CreateTable<DBQuestionCategory>();
				db.CreateTable<DBSignTask>();
                db.CreateTable<DBListAnswer>();

                // Tables from here on hold per-visit, per-job and per-project link and setting
                // rows. The sync fills them from the same service, and archiving and deactivation
                // delete from them.
                db.CreateTable<DBVisitQuestionTask>();
                db.CreateTable<DBVisitTasks>();
                db.CreateTable<DBPhotoCategoryTask>();
                db.CreateTable<DBNoVisitPhotoReason>();
                db.CreateTable<DBWifiCheck>();
                db.CreateTable<DBVisitTypeTask>();
                db.CreateTable<DBJobTasks>();
                db.CreateTable<DBProjectDecreasePhotos>();
                db.CreateTable<DBNachricht>();
                db.CreateTable<DBQuestionVisible>();
                db.CreateTable<DBQuestionStandardValue>();
                db.CreateTable<DBLandeviaArtikel>();
                db.CreateTable<DBTaskIsLandeviaOrder>();
                db.CreateTable<DBLandeviaArtikelVisit>();
            }
        }

		/// <summary>
		/// Prüft ob es neue Daten auf dem Server gibt und wenn ja, werden diese heruntergeladen und in den internen Speicher geladen.
		/// </summary>
		public static bool PopulateDatabase(Android.App.Activity act){
			
			// Creates the shared client only on first use and sets the five-minute timeout. The
			// catch only rethrows, so a failure while building the client reaches the caller
			// unchanged.
			try{
				if(client == null)
				{
					client = new JsonServiceClient(Constants.WebServiceUrl);
					client.Timeout = TIMEOUT;
				}
				} catch (WebServiceException ex){
				throw ex;
			}

			// Reset before the sync because CheckAndFetchAllData only ever sets the flag to true.
			// Example: a server that returns no projects leaves it false, and this method then
			// returns false.
			isReceived = false;
			// Any exception from the sync propagates out of this call, and then no value is
			// returned at all.
			CheckAndFetchAllData(act);
			// True only if the project phase met at least one project and nothing later threw.
			return isReceived;
		}

        /// <summary>
        /// Doubles each single quote so a value can be placed between quotes in an SQL literal.
        /// Example: O'Neil becomes O''Neil. A null value gives null, which the StringBuilder
        /// appends as nothing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the full sync in six phases: projects with their tasks, visit types and jobs;
        /// outlets; photo tasks; question tasks; optionally finished visits; and deactivation. Each
        /// phase commits on its own. A failure rolls back only the current phase, and earlier
        /// phases stay committed. The ID lists filled along the way define what deactivation keeps,
        /// so a phase that adds IDs must run before deactivation.
        /// </summary>
        public static void CheckAndFetchAllData(Android.App.Activity act)
        {
            // At most one of these two is set. Progress text, dialog dismissal and the
            // shared-preference lookup only happen for these two activity types.
            LoginActivity loginActivity = null;
            ProjectsActivity projectActivity = null;
            ISharedPreferences sharedPrefs = null;
            // Stays false unless a LoginActivity or ProjectsActivity is given and its default
            // shared preferences hold the string "true" under insertFinishedVisits.
            bool insertFinishedVisits= false;
            bool isProjectLandevia = false;

            //Ist die Activity LoginActivity oder ProjectActivity, denn die LoginActivity muss ihren DBprovessdialog auch ändern
            //können
            if (act.GetType().Equals(typeof(LoginActivity)))
            {
                // The check compares exact runtime types, so a subclass of either activity matches
                // neither branch. The sync still runs, but it shows no progress, never loads
                // finished visits and dismisses no dialog.
                loginActivity = (LoginActivity)act;
                projectActivity = null;
            }
            else if (act.GetType().Equals(typeof(ProjectsActivity)))
            {
                projectActivity = (ProjectsActivity)act;
                loginActivity = null;
            }
            try
            {
                // Same lazy creation as in PopulateDatabase, so this method also works when called
                // directly.
                if (client == null)
                {
                    client = new JsonServiceClient(Constants.WebServiceUrl);
                    client.Timeout = TIMEOUT;
                }
            }
            catch (WebServiceException ex)
            {
                throw ex;
            }
            // The user id the service returns is the owner written into DBProject.username.
            // Authentication runs before the outer try below.
            string userid = LanvidorUpdateService.Authenticate(client);
            // Each list collects the server IDs of one entity kind during the sync. Duplicates are
            // skipped with Contains checks. In the deactivation phase, rows whose IDs are missing
            // from these lists are deleted.
            List<string> allProjectIDs = new List<string>();
            List<string> allJobIDs = new List<string>();
            List<string> allTaskIDs = new List<string>();
            List<string> allVisitIDs = new List<string>();
            //Tasks die für Jobs notwendig sind
            List<string> allJobTaskIDs = new List<string>();
            // Filled only from the visit types of the fetched projects; deactivation deletes every
            // other DBVisitType row.
            List<string> allVisitTypeIDs = new List<string>();
            List<string> allStoreIDs = new List<string>();
            List<string> allPhotoIDs = new List<string>();
            List<string> allPhotoCatIDs = new List<string>();
            List<string> allReasonsIDs = new List<string>();
            List<string> allQuestionCategoryIDs = new List<string>();
            List<string> allQuestionIDs = new List<string>();
            // Answer IDs are collected across all questions, so an answer row is kept if its
            // answerId occurs under any question.
            List<string> allAnswersIDs = new List<string>();
            try
            {
                // Progress reporting pattern used throughout: the same German status text goes to
                // whichever activity started the sync.
                if (loginActivity != null)
                {
                    loginActivity.changeDialogText("Projekte werden geladen...");
                }
                else if (projectActivity != null)
                {
                    projectActivity.changeDialogText("Projekte werden geladen...");
                }

                //----------------PROJECTS-------------------------
                IList<AppApi.ServiceModel.Responses.Project> projRes = client.Get(new GetAllProjectsJobsActive());

                // One connection serves all phases. Every BeginTransaction below is paired with
                // Commit on success or Rollback in its catch.
                var conn = Constants.db;
                IList<AppApi.ServiceModel.Responses.Store> stoRes;
                int storeNummer;
                IList<AppApi.ServiceModel.Responses.PhotoTask> phoTaskRes;
                IList<AppApi.ServiceModel.Responses.QuestionTask> questionTaskRes;
                int jobNummer;
                IList<AppApi.ServiceModel.Responses.Job> jobsInActive;
                IList<AppApi.ServiceModel.Responses.Visit> visitsWithFilterOpen;
                // Per-job decision flags, reset at the start of every job iteration so values do
                // not carry over from the previous job.
                bool archiveJob;
                bool keepJob;
                bool isJobInactive;
                bool hasServerVisit;
                bool hasNotCompletingVisitType;
                bool hasOpenLocalVisit;
                try
                {
                    // The whole project phase, for all projects, is one transaction. A failure in
                    // any project discards the project, task, visit type, job and photo-reduction
                    // changes of every project.
                    conn.BeginTransaction();
                    //delete the projects of the current user before inserting the downloaded projects
                    conn.Query<DBProject>("delete from DBProject where username = ?", userid);

                    foreach (var proj in projRes)
                    {
                        // Asks the service per project whether it is a Landevia order project. The
                        // answer is stored on the project and gates the order-list download for
                        // its question tasks below.
                        if (client.Get(new GetProjektIsLandeviaOrder { projektID = proj.projectId }))
                        {
                            isProjectLandevia = true;
                        }
                        else
                        {
                            isProjectLandevia = false;
                        }
                        if (loginActivity != null)
                        {
                            loginActivity.changeDialogText("Bearbeitung Projekt " + proj.projectName + "...");
                        }
                        else if (projectActivity != null)
                        {
                            projectActivity.changeDialogText("Bearbeitung Projekt " + proj.projectName + "...");
                        }

                        // Recorded before any local work, so the project survives the final
                        // DBProject cleanup even if a later step for it is skipped.
                        if (!allProjectIDs.Contains(proj.projectId))
                        {
                            allProjectIDs.Add(proj.projectId);
                        }
                        //accessing database and checking if all the server data is saved already... slow
                        //if a project isnt downloaded yet, save it
                        var downloadedProject = conn.Query<DBProject>("select * from DBProject where projectId = ?", proj.projectId);
                        // The current user's project rows were deleted at the start of this
                        // transaction, so this branch only finds rows stored under another
                        // username. They are overwritten and reassigned to userid.
                        if (downloadedProject.Count > 0)
                        {
                            foreach (var dProj in downloadedProject)
                            {
                                // Set for every project handled, on either branch, which makes
                                // PopulateDatabase return true whenever the server sent at least
                                // one project.
                                isReceived = true;

                                dProj.projectId = proj.projectId;
                                dProj.customerName = proj.customerName;
                                dProj.projectName = proj.projectName;
                                dProj.startDate = proj.startDate;
                                dProj.endDate = proj.endDate;
                                dProj.username = userid; //aktuell angemeldeter User
                                dProj.isLandeviaProjekt = isProjectLandevia;

                                conn.Update(dProj);
                            }
                        }
                        else
                        {
                            isReceived = true;
                            DBProject newProj = new DBProject();

                            newProj.projectId = proj.projectId;
                            newProj.projectName = proj.projectName;
                            newProj.startDate = proj.startDate;
                            newProj.endDate = proj.endDate;
                            newProj.customerName = proj.customerName;
                            newProj.username = userid; //aktuell angemeldeter User
                            newProj.isLandeviaProjekt = isProjectLandevia;

                            conn.Insert(newProj);
                        }

                        //-------------ENDE PROJEKTE--------

                        //----------Aufgaben---------------------------
                        IList<AppApi.ServiceModel.Responses.BaseTask> baseTasks = proj.availableTasks;
                        // Tasks arrive nested in each project. A task that exists locally gets its
                        // name and description refreshed and is shown again; its taskType,
                        // projectId and isComplete are left as stored.
                        foreach (AppApi.ServiceModel.Responses.BaseTask baseTask in baseTasks)
                        {
                            if (loginActivity != null)
                            {
                                loginActivity.changeDialogText("Bearbeitung der Aufgaben...");
                            }
                            else if (projectActivity != null)
                            {
                                projectActivity.changeDialogText("Bearbeitung der Aufgaben...");
                            }
                            // Task IDs are also added by the visit type, photo and question
                            // phases; DBBaseTask rows outside this combined list are deleted at
                            // the end.
                            if (!allTaskIDs.Contains(baseTask.taskId))
                            {
                                allTaskIDs.Add(baseTask.taskId);
                            }

                            var taskFromDB = conn.Query<DBBaseTask>("select * from DBBaseTask where taskId = ?", baseTask.taskId);
                            if (taskFromDB.Count > 0)
                            {
                                foreach (var task in taskFromDB)
                                {
                                    task.taskId = baseTask.taskId;
                                    task.taskDescription = baseTask.taskDescription;
                                    task.taskName = baseTask.taskName;
                                    // showTask is set back to true here; the hide list fetched
                                    // after this loop can switch it off again for this project.
                                    task.showTask=true;
                                    conn.Update(task);
                                }
                            }
                            else
                            {
                                var newTask = new DBBaseTask();
                                newTask.taskId = baseTask.taskId;
                                newTask.taskName = baseTask.taskName;
                                newTask.taskType = baseTask.taskType;
                                newTask.taskDescription = baseTask.taskDescription;
                                newTask.projectId = proj.projectId;
                                newTask.isComplete = false;
                                newTask.showTask = true;

                                conn.Insert(newTask);
                            }
                            // Only question tasks of Landevia projects get order settings and
                            // articles, and only if the service returns a settings object for the
                            // task.
                            if (isProjectLandevia && baseTask.taskType == "question")
                            {
                                AppApi.ServiceModel.Responses.isTaskLandeviaOrder isTaskLandeviaOrder = client.Get(new GetTaskIsLandeviaOrder { projektID = proj.projectId, taskID = baseTask.taskId});
                                if (isTaskLandeviaOrder != null)
                                {

                                    if (loginActivity != null)
                                    {
                                        loginActivity.changeDialogText("Bearbeitung der Bestelllisten...");
                                    }
                                    else if (projectActivity != null)
                                    {
                                        projectActivity.changeDialogText("Bearbeitung der Bestelllisten...");
                                    }
                                    // Order settings are keyed by project and task. An existing
                                    // row gets only its two flags refreshed, because its keys
                                    // already match the request.
                                    DBTaskIsLandeviaOrder TaskIsLandeviaOrderFromDB = conn.Query<DBTaskIsLandeviaOrder>("SELECT * FROM DBTaskIsLandeviaOrder WHERE projektID = ? AND taskID = ?", proj.projectId, baseTask.taskId).FirstOrDefault();

                                    if (TaskIsLandeviaOrderFromDB == null)
                                    {
                                        DBTaskIsLandeviaOrder newTaskIsLandeViaOrder = new DBTaskIsLandeviaOrder();
                                        newTaskIsLandeViaOrder.projektID = isTaskLandeviaOrder.projektID;
                                        newTaskIsLandeViaOrder.taskID = isTaskLandeviaOrder.taskID;
                                        newTaskIsLandeViaOrder.bestellliste_landevia = isTaskLandeviaOrder.bestellliste_landevia;
                                        newTaskIsLandeViaOrder.bestellmengen_anzeigen = isTaskLandeviaOrder.bestellmengen_anzeigen;
                                        conn.Insert(newTaskIsLandeViaOrder);

                                    }
                                    else
                                    {
                                        TaskIsLandeviaOrderFromDB.bestellliste_landevia = isTaskLandeviaOrder.bestellliste_landevia;
                                        TaskIsLandeviaOrderFromDB.bestellmengen_anzeigen = isTaskLandeviaOrder.bestellmengen_anzeigen;
                                        conn.Update(TaskIsLandeviaOrderFromDB);
                                    }
                                    //-----------------------------------DB_LandeviaArtikel--------------------

                                    IList<AppApi.ServiceModel.Responses.LandeviaArtikel> landeviaArtikels = client.Get(new GetLandeviaArtikel() { projektID = proj.projectId, taskID = baseTask.taskId });

                                    if (landeviaArtikels != null)
                                    {
                                        // Articles are looked up by frageID alone. An article
                                        // already stored under another project or task is updated
                                        // in place and keeps its original projektID and taskID.
                                        foreach (var eArtikel in landeviaArtikels)
                                        {
                                            //nachschauen, ob der Artikel in der DB vorhanden ist
                                            var LandeViaArtikelFromDB = conn.Query<DBLandeviaArtikel>("SELECT * FROM DBLandeviaArtikel WHERE frageID = ?", eArtikel.frageID).FirstOrDefault();
                                            if (LandeViaArtikelFromDB == null)
                                            {
                                                var newLandeViaArtikel = new DBLandeviaArtikel();
                                                newLandeViaArtikel.projektID =proj.projectId;
                                                newLandeViaArtikel.taskID = baseTask.taskId; //InTaskid gespeichert
                                                // int.Parse throws on a non-numeric frageID. The
                                                // throw reaches the phase's catch, and the whole
                                                // project transaction is rolled back.
                                                newLandeViaArtikel.frageID =  int.Parse(eArtikel.frageID);
                                                newLandeViaArtikel.artikelbezeichnung = eArtikel.artikelbezeichnung;
                                                newLandeViaArtikel.kartoninhalt = eArtikel.kartoninhalt.ToString();
                                                newLandeViaArtikel.serverEAN = eArtikel.ean;
                                                conn.Insert(newLandeViaArtikel);

                                            }
                                            else
                                            {
                                                LandeViaArtikelFromDB.artikelbezeichnung = eArtikel.artikelbezeichnung;
                                                LandeViaArtikelFromDB.kartoninhalt = eArtikel.kartoninhalt.ToString();
                                                LandeViaArtikelFromDB.serverEAN = eArtikel.ean;
                                                conn.Update(LandeViaArtikelFromDB);
                                            }
                                        }
                                        
                                    }
                                }
                            }

                        }
                            //Prüfen, ob jemand die Task ausblendet
                        if (loginActivity != null)
                        {
                            loginActivity.changeDialogText("Ausblendung nicht benötigter Aufgaben...");
                        }
                        else if (projectActivity != null)
                        {
                            projectActivity.changeDialogText("Ausblendung nicht benötigter Aufgaben...");
                        }

                        // Server-side hide settings for this project's tasks. They run after the
                        // task upsert so they win over the showTask = true set above.
                        List<AppApi.ServiceModel.Responses.BaseTaskHide> baseTasksHide = client.Get(new GetBaseTaskHide
                        {
                            projektID = proj.projectId
                        }).ToList();
                        if (baseTasksHide != null)
                        {
                            foreach (var baseTask in baseTasksHide)
                            {
                                // Matches on project and task, so a hide entry only affects tasks
                                // stored under this project; tasks not stored locally are ignored.
                                var baseTaskdb = conn.Query<DBBaseTask>("SELECT * FROM DBBaseTask WHERE projectId = ? AND taskId = ?",
                                proj.projectId, baseTask.taskId).FirstOrDefault();
                                
                                if (baseTaskdb != null)
                                {
                                    baseTaskdb.showTask = baseTask.showTask;
                                      conn.Update(baseTaskdb);

                                }
                            }

                        }

                        //-----ENDE AUFGABEN------------

                        //-------DbVisitTypes---
                        foreach (var visitType in proj.visitTypes)
                        {
                            // Visit types of the project; an existing one gets its name and
                            // completesJob flag refreshed but keeps its projectId.
                            if (!allVisitTypeIDs.Contains(visitType.visitTypeId))
                            {
                                allVisitTypeIDs.Add(visitType.visitTypeId);
                            }

                            var visitTypeFromDB = conn.Query<DBVisitType>("select * from DBVisitType where visitTypeId = ?", visitType.visitTypeId);
                            if (visitTypeFromDB.Count > 0)
                            {
                                foreach (var dbVisitType in visitTypeFromDB)
                                {
                                    dbVisitType.visitTypeName = visitType.visitTypeName;
                                    dbVisitType.completesJob = visitType.completesJob;
                                    conn.Update(dbVisitType);
                                }
                            }
                            else
                            {
                                var newVisitType = new DBVisitType();
                                newVisitType.visitTypeId = visitType.visitTypeId;
                                newVisitType.visitTypeName = visitType.visitTypeName;
                                newVisitType.completesJob = visitType.completesJob;
                                newVisitType.projectId = proj.projectId;

                                conn.Insert(newVisitType);
                            }

                            //-----DbVisitTypeTask---
                            var visitTypeTaskList = conn.Query<DBVisitTypeTask>("select * from DBVisitTypeTask where visitTypeId = ?", visitType.visitTypeId);
                            foreach (var dbVisitTypeTask in visitTypeTaskList)
                            {
                                conn.Delete(dbVisitTypeTask);
                            }

                            foreach (var visitTypeTask in visitType.relevantTasks)
                            {
                                // Tasks referenced only by a visit type still count as known, so
                                // deactivation keeps their DBBaseTask rows.
                                if (!allTaskIDs.Contains(visitTypeTask.taskId))
                                {
                                    allTaskIDs.Add(visitTypeTask.taskId);
                                }

                                var visitTypeTaskFromDB = conn.Query<DBVisitTypeTask>("select * from DBVisitTypeTask where visitTypeId = ? and taskId=?", visitType.visitTypeId, visitTypeTask.taskId);
                                // After the deletion above, this lookup can only find a row
                                // inserted earlier in this same loop. That happens when
                                // relevantTasks names a taskId twice, and it keeps the second
                                // occurrence from adding a duplicate link.
                                if (visitTypeTaskFromDB.Count > 0)
                                {

                                    visitTypeTaskFromDB[0].taskId = visitTypeTask.taskId;
                                    visitTypeTaskFromDB[0].visitTypeId = visitType.visitTypeId;
                                    visitTypeTaskFromDB[0].projectId = proj.projectId;
                                    conn.Update(visitTypeTaskFromDB[0]);

                                }
                                else
                                {
                                    var newVisitTypeTask = new DBVisitTypeTask();
                                    newVisitTypeTask.taskId = visitTypeTask.taskId;
                                    newVisitTypeTask.visitTypeId = visitType.visitTypeId;
                                    newVisitTypeTask.projectId = proj.projectId;

                                    conn.Insert(newVisitTypeTask);

                                }
                            }
                        }
                        //----ENDE VISIT TYPE----

                        //---------Jobs--------------
                        jobNummer = 0;
                        // Neither request depends on the current project: both return lists over
                        // all jobs and visits, and the job loop below matches them by jobId.
                        try
                        {
                            jobsInActive = client.Get(new GetAllJobsInActive());
                            // Requested with VisitStateFilter.All, so the list holds visits in
                            // every state. Any server visit for a job sets hasServerVisit.
                            visitsWithFilterOpen = client.Get(new GetAllVisits()
                            {
                                visitStateFilter = AppApi.ServiceModel.Requests.VisitStateFilter.All
                            });
                        }
                        catch (SQLiteException exc)
                        {
                            // Rolls back the project transaction and rethrows. The outer catch of
                            // this phase then receives the same exception.
                            System.Console.WriteLine("Rolling back, SQLiteException occured: " + exc.Message + " " + exc.StackTrace);
                            conn.Rollback();
                            throw exc;
                        }
                        catch (Exception exc)
                        {
                            System.Console.WriteLine("Exception occured: " + exc.Message + " " + exc.StackTrace);
                            conn.Rollback();
                            throw exc;
                        }


                        if (loginActivity != null)
                        {
                            loginActivity.changeDialogText("Ausblendung nicht benötigter Jobs...");
                        }
                        else if (projectActivity != null)
                        {
                            projectActivity.changeDialogText("Ausblendung nicht benötigter Jobs...");
                        }

                        // Each job of the project is either archived (deleted locally with its
                        // finished visits) or kept (upserted and added to allJobIDs). A job that
                        // is archived never reaches allJobIDs from this phase.
                        foreach (var job in proj.jobs)
                        {
                            keepJob = false;
                            archiveJob = false;
                            isJobInactive = false;
                            hasServerVisit = false;
                            hasNotCompletingVisitType = false;
                            hasOpenLocalVisit = false;
                            if (loginActivity != null)
                            {
                                // Pre-increment, so the first job shows as 1. jobNummer restarts
                                // at 0 for every project.
                                loginActivity.changeDialogText("Bearbeitung Job " + ++jobNummer + "...");
                            }
                            else if (projectActivity != null)
                            {
                                projectActivity.changeDialogText("Bearbeitung Job " + ++jobNummer + "...");
                            }

                            //Check if the job is inactive on the server
                            foreach (var jobsInAct in jobsInActive)
                            {
                                // Linear scan over all inactive jobs, with no break, so the flag
                                // only records whether any entry matched.
                                if (jobsInAct.jobId == job.jobId)
                                {
                                    isJobInactive = true;
                                }
                            }
                            //Check if the server has a visit for the job
                            foreach (var visit in visitsWithFilterOpen)
                            {
                                // Linear scan over all server visits, regardless of state.
                                if (visit.jobId == job.jobId)
                                {
                                    hasServerVisit = true;
                                }
                            }
                            //Check if a visit type of the project does not complete the job
                            foreach (var visitType in conn.Query<DBVisitType>("SELECT * FROM DBVisitType AS dbViTy " +
                                                                                "INNER JOIN DBProject AS dbP " +
                                                                                "ON dbViTy.projectId = dbP.projectId " +
                                                                                "WHERE dbP.projectId = ?", proj.projectId).ToList())
                            {
                                // One visit type that does not complete the job is enough, so the
                                // loop stops at the first one.
                                if (!visitType.completesJob)
                                {
                                    hasNotCompletingVisitType = true;
                                    break;
                                }
                            }

                            {
                                // An open local visit is one with no finishedDate. Such a visit
                                // always keeps the job, whether or not the server still lists the
                                // job as active.
                                var visitsNotFinished = conn.Query<DBVisit>("SELECT * FROM DBVisit WHERE jobId = ? AND finishedDate IS NULL", job.jobId).ToList();
                                if (visitsNotFinished != null && visitsNotFinished.Count() > 0)
                                {
                                    hasOpenLocalVisit = true;
                                }
                                // Decision table: inactive with no open local visit → archive; an
                                // open local visit → keep; active and the project has a
                                // non-completing visit type → keep; active, every visit type
                                // completes the job and the server has a visit → archive;
                                // otherwise keep. Example: active job, no open visit, all types
                                // complete, one server visit → archived.
                                if (isJobInactive)
                                {
                                    if (!hasOpenLocalVisit)
                                    {
                                        archiveJob = true;
                                        keepJob = false;
                                    }
                                    else
                                    {
                                        archiveJob = false;
                                        keepJob = true;
                                    }
                                }
                                else if (!hasOpenLocalVisit)
                                {
                                    if (!hasNotCompletingVisitType)
                                    {
                                        if (hasServerVisit)
                                        {
                                            archiveJob = true;
                                            keepJob = false;
                                        }
                                        else
                                        {
                                            archiveJob = false;
                                            keepJob = true;
                                        }
                                    }
                                    else
                                    {
                                        archiveJob = false;
                                        keepJob = true;
                                    }
                                }
                                else
                                {
                                    archiveJob = false;
                                    keepJob = true;
                                }
                                // Archiving removes the job's finished local visits with their
                                // child rows, then its job-task links, then the job row itself.
                                if (archiveJob)
                                {

                                    // Only finished visits are selected. An archived job has no
                                    // open local visit, so in practice this covers all of its
                                    // local visits.
                                    var visitsFinished = conn.Query<DBVisit>("SELECT * FROM DBVisit WHERE jobId = ? AND finishedDate IS NOT NULL", job.jobId).ToList();

                                    if (visitsFinished != null && visitsFinished.Count() > 0)
                                    {
                                        foreach (var visitFinished in visitsFinished)
                                        {
                                            // The child rows are found by the visit's local
                                            // dbVisitId, so they must be deleted while the visit
                                            // rows still exist to be queried.
                                            var noVisitPhotoReasonFinishedVisit = conn.Query<DBNoVisitPhotoReason>("SELECT * FROM DBNoVisitPhotoReason WHERE dbVisitId = ?", visitFinished.dbVisitId).ToList();
                                            if (noVisitPhotoReasonFinishedVisit != null)
                                            {
                                                foreach (var nv in noVisitPhotoReasonFinishedVisit)
                                                {
                                                    conn.Delete(nv);
                                                }

                                            }

                                            var photoCategoryTaskFinishedVisit = conn.Query<DBPhotoCategoryTask>("SELECT * FROM DBPhotoCategoryTask WHERE dbVisitId = ?", visitFinished.dbVisitId).ToList();
                                            if (photoCategoryTaskFinishedVisit != null)
                                            {
                                                foreach (var pc in photoCategoryTaskFinishedVisit)
                                                {
                                                    conn.Delete(pc);
                                                }

                                            }

                                            var photoDescriptionFinishedVisit = conn.Query<DBPhotoDescription>("SELECT * FROM DBPhotoDescription WHERE dbVisitId = ?", visitFinished.dbVisitId).ToList();
                                            if (photoDescriptionFinishedVisit != null)
                                            {
                                                foreach (var pd in photoDescriptionFinishedVisit)
                                                {
                                                    conn.Delete(pd);
                                                }

                                            }

                                            var signTasksFinishedVisit = conn.Query<DBSignTask>("SELECT * FROM DBSignTask WHERE dbVisitId = ?", visitFinished.dbVisitId).ToList();
                                            if (signTasksFinishedVisit != null)
                                            {
                                                foreach (var sign in signTasksFinishedVisit)
                                                {
                                                    conn.Delete(sign);
                                                }

                                            }

                                            var visitQuestionTasksFinishedVisit = conn.Query<DBVisitQuestionTask>("SELECT * FROM DBVisitQuestionTask WHERE dbVisitId = ?", visitFinished.dbVisitId).ToList();
                                            if (visitQuestionTasksFinishedVisit != null)
                                            {
                                                foreach (var vqt in visitQuestionTasksFinishedVisit)
                                                {
                                                    conn.Delete(vqt);
                                                }

                                            }

                                            var visitTasksFinishedVisit = conn.Query<DBVisitTasks>("SELECT * FROM DBVisitTasks WHERE dbVisitId = ?", visitFinished.dbVisitId).ToList();
                                            if (visitTasksFinishedVisit != null)
                                            {
                                                foreach (var vt in visitTasksFinishedVisit)
                                                {
                                                    conn.Delete(vt);
                                                }

                                            }

                                            var wifiCheckFinishedVisit = conn.Query<DBWifiCheck>("SELECT * FROM DBWifiCheck WHERE dbVisitId = ?", visitFinished.dbVisitId).ToList();
                                            if (wifiCheckFinishedVisit != null)
                                            {
                                                foreach (var wif in wifiCheckFinishedVisit)
                                                {
                                                    conn.Delete(wif);
                                                }

                                            }
                                        }
                                        // Visit rows are deleted in a second pass, after the child
                                        // rows of every finished visit are gone.
                                        foreach (var visitFinished in visitsFinished)
                                        {
                                            conn.Delete(visitFinished);
                                        }
                                    }

                                    // Links of this job are removed by jobId. The deactivation
                                    // phase later removes links by taskId instead.
                                    var jobTasks = conn.Query<DBJobTasks>("SELECT * FROM DBJobTasks WHERE jobId = ?", job.jobId).ToList();
                                    if (jobTasks != null)
                                    {
                                        foreach (var jobt in jobTasks)
                                        {
                                            conn.Delete(jobt);
                                        }

                                    }
                                    // Only the first matching job row is deleted. The job is not
                                    // added to allJobIDs, so deactivation would drop any other row
                                    // left with this jobId.
                                    var jobToArchive = conn.Query<DBJob>("SELECT * FROM DBJob WHERE jobId = ?", job.jobId).FirstOrDefault();
                                    if (jobToArchive != null)
                                    {
                                        conn.Delete(jobToArchive);
                                    }


                                }
                                else if (keepJob)
                                {

                                    // Only kept jobs are recorded here, plus jobs added later by
                                    // the finished-visit phase. DBJob rows outside allJobIDs are
                                    // deleted at the end.
                                    if (!allJobIDs.Contains(job.jobId))
                                    {
                                        allJobIDs.Add(job.jobId);
                                    }

                                    var jobFromDB = conn.Query<DBJob>("select * from DBJob WHERE DBJob.jobId = ?", job.jobId);

                                    if (jobFromDB.Count > 0)
                                    {

                                        // Refreshes the descriptive fields only. storeId,
                                        // projectId, isCompleted and isActive stay as stored
                                        // locally.
                                        foreach (var oneJob in jobFromDB)
                                        {
                                            oneJob.jobAlert = job.jobAlert;
                                            oneJob.endDate = job.endDate;
                                            oneJob.startDate = job.startDate;
                                            oneJob.longDescription = job.longDescription;
                                            oneJob.shortDescription = job.shortDescription;
                                            oneJob.shownId = job.shownId;
                                            oneJob.contactPerson = job.contactPerson;
                                            oneJob.storeInfo = job.storeInfo;
                                            oneJob.telephone = job.telephone;

                                            // A job with no local visit rows at all is marked as
                                            // having no created visit. A job that still has visits
                                            // keeps its current flag.
                                            if (conn.Query<DBVisit>("SELECT * FROM DBVisit WHERE jobId = ?", job.jobId).ToList().Count() ==0)
                                            {
                                                oneJob.isVisitCreated = false;
                                            }
                                            conn.Update(oneJob);
                                        }
                                    }
                                    else
                                    {
                                        // New jobs start as incomplete, active and without a
                                        // visit; the finished-visit and deactivation phases may
                                        // set the visit flags later.
                                        var newJob = new DBJob();
                                        newJob.jobId = job.jobId;
                                        newJob.longDescription = job.longDescription;
                                        newJob.shortDescription = job.shortDescription;
                                        newJob.startDate = job.startDate;
                                        newJob.endDate = job.endDate;
                                        newJob.contactPerson = job.contactPerson;
                                        newJob.jobAlert = job.jobAlert;
                                        newJob.storeId = job.storeId;
                                        newJob.projectId = job.projectId;
                                        newJob.contactPerson = job.contactPerson;
                                        newJob.shownId = job.shownId;
                                        newJob.storeInfo = job.storeInfo;
                                        newJob.telephone = job.telephone;
                                        newJob.isCompleted = false;
                                        newJob.isVisitCreated = false;
                                        newJob.isActive = true;
                                        conn.Insert(newJob);
                                    }

                                    //--------TASKS FÜR JOBS-------------
                                    var jobTaskFromDB = conn.Query<DBJobTasks>("select * from DBJobTasks where jobID = ?", job.jobId);

                                    // All links of the job are deleted and rebuilt from
                                    // relevantTasks, so links the server dropped disappear.
                                    foreach (var jobTask in jobTaskFromDB)
                                    {
                                        conn.Delete(jobTask);
                                    }

                                    foreach (var task in job.relevantTasks)
                                    {
                                        if (!allJobTaskIDs.Contains(task.taskId))
                                        {
                                            allJobTaskIDs.Add(task.taskId);
                                        }

                                        // After the deletion above, a row is only found when
                                        // relevantTasks repeats a taskId. The update then stops
                                        // the duplicate from being inserted twice.
                                        var dbJobTask = conn.Query<DBJobTasks>("select * from DBJobTasks where jobId = ? and taskId=?", job.jobId, task.taskId);
                                        if (dbJobTask.Count > 0)
                                        {

                                            dbJobTask[0].taskId = task.taskId;
                                            dbJobTask[0].jobId = job.jobId;
                                            dbJobTask[0].projectId = job.projectId;
                                            conn.Update(dbJobTask[0]);

                                        }
                                        else
                                        {
                                            var newJobTask = new DBJobTasks();
                                            newJobTask.taskId = task.taskId;
                                            newJobTask.jobId = job.jobId;
                                            newJobTask.projectId = job.projectId;

                                            conn.Insert(newJobTask);

                                        }

                                    }
                                }
                            }

                        }
                        //-----------ENDE JOBS------------

                        //-----------Projekt (DecreasePhotos------------
                        var projektDecreaseFromDB = conn.Query<DBProjectDecreasePhotos>("SELECT * FROM DBProjectDecreasePhotos WHERE projectId = ?", proj.projectId).FirstOrDefault();
                        // Fetched per project and used without a null check. One local row per
                        // project stores the server's decreasePhotos value, inserted on first sync
                        // and updated afterwards.
                        var projFromServerDecreasePhotos = client.Get(new GetProjectDecreasePhotos() { projectId = proj.projectId });
                        if (projektDecreaseFromDB == null)
                        {
                            var dbProjektDecreasePhotos = new DBProjectDecreasePhotos();

                            dbProjektDecreasePhotos.projectId = proj.projectId;
                            dbProjektDecreasePhotos.decreasePhotos = projFromServerDecreasePhotos.decreasePhotos;
                            conn.Insert(dbProjektDecreasePhotos);
                        }
                        else
                        {
                            projektDecreaseFromDB.decreasePhotos = projFromServerDecreasePhotos.decreasePhotos;
                            conn.Update(projektDecreaseFromDB);
                        }

                    }

                    // Commits the changes for all projects at once; nothing from the project phase
                    // is stored before this point.
                    conn.Commit();
                }

                catch (SQLiteException exc)
                {
                    // Rolls back the project transaction and rethrows to the outermost catch,
                    // which dismisses the dialog. Phases after this one do not run.
                    System.Console.WriteLine("Rolling back, SQLiteException occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Exception occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }


                //------------STORES--------------------------------
                if (loginActivity != null)
                {
                    loginActivity.changeDialogText("Outlets werden geladen...");
                }
                else if (projectActivity != null)
                {
                    projectActivity.changeDialogText("Outlets werden geladen...");
                }
                // Outlets are fetched and stored in their own transaction, after the project phase
                // has committed.
                stoRes = client.Get(new GetAllStoresJobsActive());
                storeNummer = 0;
                try
                {
                    conn.BeginTransaction();
                    foreach (var sto in stoRes)
                    {
                        if (loginActivity != null)
                        {
                            // Example: with 10 outlets, the third iteration shows "Bearbeitung
                            // Outlet 3 von 10". The pre-increment makes the count start at 1.
                            loginActivity.changeDialogText("Bearbeitung Outlet " + ++storeNummer + " von " + stoRes.Count);
                        }
                        else if (projectActivity != null)
                        {
                            projectActivity.changeDialogText("Bearbeitung Outlet " + ++storeNummer + " von " + stoRes.Count);
                        }
                        if (!allStoreIDs.Contains(sto.storeId))
                        {
                            allStoreIDs.Add(sto.storeId);
                        }

                        var storeFromDB = conn.Query<DBStore>("select * from DBStore where storeId = ?", sto.storeId);

                        // An existing outlet gets its name and address fields refreshed; new IDs
                        // are inserted. Outlets missing from the response are removed by
                        // deactivation.
                        if (storeFromDB.Count > 0)
                        {
                            foreach (var store in storeFromDB)
                            {
                                store.address = sto.address;
                                store.city = sto.city;
                                store.storeName = sto.storeName;
                                store.zipCode = sto.zipCode;
                                conn.Update(store);
                            }
                        }
                        else
                        {
                            var newStore = new DBStore();
                            newStore.storeId = sto.storeId;
                            newStore.storeName = sto.storeName;
                            newStore.address = sto.address;
                            newStore.city = sto.city;
                            newStore.zipCode = sto.zipCode;

                            conn.Insert(newStore);
                        }
                    }

                    conn.Commit();
                }
                catch (SQLiteException exc)
                {
                    System.Console.WriteLine("Rolling back, SQLiteException occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Exception occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
                //----------FOTOS --------------
                if (loginActivity != null)
                {
                    loginActivity.changeDialogText("Foto-Tasks werden geladen...");
                }
                else if (projectActivity != null)
                {
                    projectActivity.changeDialogText("Foto-Tasks werden geladen...");
                }
                // All photo tasks are fetched in one request; categories and no-photo reasons
                // arrive nested inside each task.
                phoTaskRes = client.Get(new GetAllPhotoTasks());

                if (loginActivity != null)
                {
                    loginActivity.changeDialogText("Bearbeitung der Fotoaufgaben...");
                }
                else if (projectActivity != null)
                {
                    projectActivity.changeDialogText("Bearbeitung der Fotoaufgaben...");
                }
                try
                {
                    conn.BeginTransaction();
                    foreach (var photoTask in phoTaskRes)
                    {

                        // Photo task IDs join the task list so that their DBBaseTask rows survive
                        // deactivation even if no project listed them.
                        if (!allTaskIDs.Contains(photoTask.taskId))
                        {
                            allTaskIDs.Add(photoTask.taskId);
                        }

                        foreach (var photoCategory in photoTask.photoCategories)
                        {
                            if (!allPhotoCatIDs.Contains(photoCategory.categoryId))
                            {
                                allPhotoCatIDs.Add(photoCategory.categoryId);
                            }

                            var fotCatFromDB = conn.Query<DBPhotoCategory>("select * from DBPhotoCategory where categoryId = ?",
                                photoCategory.categoryId);

                            // Lookup is by categoryId alone. An existing category keeps its stored
                            // taskId, is refreshed and shown again; the hide list below may switch
                            // it off.
                            if (fotCatFromDB.Count > 0)
                            {
                                foreach (var photoCat in fotCatFromDB)
                                {
                                    photoCat.categoryName = photoCategory.categoryName;
                                    photoCat.isMandatory = photoCategory.isMandatory;
                                    photoCat.maxPhotos = photoCategory.maxPhotos;
                                    photoCat.longSidePixels = photoCategory.longSidePixels;
                                    photoCat.showCat = true;
                                    conn.Update(photoCat);
                                }
                            }
                            else
                            {
                                var newPhotoCat = new DBPhotoCategory();
                                newPhotoCat.categoryId = photoCategory.categoryId;
                                newPhotoCat.taskId = photoTask.taskId;
                                newPhotoCat.maxPhotos = photoCategory.maxPhotos;
                                newPhotoCat.categoryName = photoCategory.categoryName;
                                newPhotoCat.isMandatory = photoCategory.isMandatory;
                                newPhotoCat.longSidePixels = photoCategory.longSidePixels;
                                newPhotoCat.showCat = true;
                                conn.Insert(newPhotoCat);
                            }

                        }
                        //PHotoCategoryHideAnbfrage
                        List<AppApi.ServiceModel.Responses.PhotoCatHide> photoCatHidesList = client.Get(new GetPhotoCatHide
                        {
                            taskID = photoTask.taskId
                        }).ToList();
                        if (photoCatHidesList != null)
                        {
                            foreach (var photoCatHide in photoCatHidesList)
                            {
                                // Matches on both taskID and categoryId, so a hide entry only
                                // affects a category stored under this photo task.
                                var dbPhotoCatHide = conn.Query<DBPhotoCategory>("SELECT * FROM DBPhotoCategory WHERE taskID = ? AND categoryId = ?",
                                photoTask.taskId, photoCatHide.fotoCatID).FirstOrDefault();
                                if (dbPhotoCatHide != null)
                                {
                                    dbPhotoCatHide.showCat = photoCatHide.showCat;

                                   conn.Update(dbPhotoCatHide);
                                }
                            }

                        }

                        // Unlike categories, an existing reason is moved to the current photo
                        // task. If two photo tasks send the same reasonId, the reason ends up
                        // under the one processed last.
                        foreach (var noPhotoReason in photoTask.noPhotoReasons)
                        {
                            if (!allReasonsIDs.Contains(noPhotoReason.reasonId))
                            {
                                allReasonsIDs.Add(noPhotoReason.reasonId);
                            }
                            var reasonFromDB = conn.Query<DBNoPhotoReason>("select * from DBNoPhotoReason where reasonId = ?", noPhotoReason.reasonId);

                            if (reasonFromDB.Count > 0)
                            {

                                foreach (var reason in reasonFromDB)
                                {
                                    reason.taskId = photoTask.taskId;
                                    reason.reasonText = noPhotoReason.reasonText;
                                    conn.Update(reason);
                                }
                            }
                            else
                            {
                                var newReason = new DBNoPhotoReason();
                                newReason.reasonId = noPhotoReason.reasonId;
                                newReason.taskId = photoTask.taskId;
                                newReason.reasonText = noPhotoReason.reasonText;

                                conn.Insert(newReason);
                            }
                        }
                    }

                    conn.Commit();
                }

                catch (SQLiteException exc)
                {
                    System.Console.WriteLine("Rolling back, SQLiteException occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Exception occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
                //-----ENDE FOTO ------


                //-----------Fragen-------------
                if (loginActivity != null)
                {
                    loginActivity.changeDialogText("Fragen-Tasks werden geladen...");
                }
                else if (projectActivity != null)
                {
                    projectActivity.changeDialogText("Fragen-Tasks werden geladen...");
                }
                // Question tasks are fetched in one request and processed in their own
                // transaction, after photos have committed.
                questionTaskRes = client.Get(new GetAllQuestionTasks());

                if (loginActivity != null)
                {
                    loginActivity.changeDialogText("Bearbeitung der Fragen...");
                }
                else if (projectActivity != null)
                {
                    projectActivity.changeDialogText("Bearbeitung der Fragen...");
                }
                try
                {
                    conn.BeginTransaction();

                    //cache the database so we dont have to query for every question or category!!!!!
                    var dbCategoryList = conn.Table<DBQuestionCategory>().ToList();
                    // Categories, questions and list answers are read into memory once, at the
                    // start of the transaction. Rows inserted during the loop are not added to
                    // these lists, so lookups only see rows that existed before this phase.
                    var dbQuestionList = conn.Table<DBQuestion>().ToList();
                    var dbListAnswerList = conn.Table<DBListAnswer>().ToList();


                    foreach (var questionTask in questionTaskRes)
                    {
                        // Three requests per question task: visibility, default values and lead
                        // times. Each question below is matched against these lists by its ID.
                        var questionsVisible = client.Get(new GetAllQuestionsVisible{taskID = questionTask.taskId });
                        var questionStandardValues = client.Get(new GetAllQuestionsStandardValues{taskID = questionTask.taskId });
                        var questionLeadTimes = client.Get(new GetLeadTimesForQuestions{taskID = questionTask.taskId });
                        if (!allTaskIDs.Contains(questionTask.taskId))
                        {
                            allTaskIDs.Add(questionTask.taskId);
                        }
                        foreach (var qC in questionTask.categories)
                        {
                            if (!allQuestionCategoryIDs.Contains(qC.categoryId))
                            {
                                allQuestionCategoryIDs.Add(qC.categoryId);
                            }

                            // An existing category is moved to the current task and refreshed; a
                            // new categoryId is inserted.
                            var dbCategory = dbCategoryList.FirstOrDefault(c => c.categoryId == qC.categoryId);
                            if (dbCategory != null)
                            {
                                dbCategory.taskId = questionTask.taskId;
                                dbCategory.categoryName = qC.categoryName;
                                dbCategory.categoryDescription = qC.categoryDescription;
                                conn.Update(dbCategory);

                            }
                            else
                            {
                                var newCategory = new DBQuestionCategory();
                                newCategory.categoryId = qC.categoryId;
                                newCategory.taskId = questionTask.taskId;
                                newCategory.categoryDescription = qC.categoryDescription;
                                newCategory.categoryName = qC.categoryName;
                                conn.Insert(newCategory);
                            }
                            foreach (var q in qC.questions)
                            {

                                if (!allQuestionIDs.Contains(q.questionId))
                                {
                                    allQuestionIDs.Add(q.questionId);
                                }

                                // An existing question is updated in place. It is moved to the
                                // current task and category, and its question type is parsed
                                // again.
                                var dbQ = dbQuestionList.FirstOrDefault(x => x.questionId == q.questionId);
                                if (dbQ != null)
                                {

                                    dbQ.taskId = questionTask.taskId;
                                    dbQ.categoryId = qC.categoryId;
                                    dbQ.questionText = q.questionText;
                                    dbQ.numberMaxValue = q.numberMaxValue;
                                    dbQ.numberMinValue = q.numberMinValue;
                                    dbQ.isMandatory = q.isMandatory;
                                    dbQ.dateMaxValue = q.dateMaxValue;
                                    dbQ.dateMinValue = q.dateMinValue;
                                    QuestionType qt;
                                    // Case-insensitive parse of the server type's text into the
                                    // local QuestionType. If parsing fails, qt holds the enum's
                                    // default value and that is what gets stored.
                                    System.Enum.TryParse(q.questionType.ToString(), true, out qt);
                                    dbQ.questionType = qt;
                                    var dbQuestionVisible = conn.Query<DBQuestionVisible>("SELECT * FROM DBQuestionVisible WHERE questionId = ?", dbQ.questionId).FirstOrDefault();
                                    var serverQuestionVisible = questionsVisible.Where(c => c.questionId == dbQ.questionId).FirstOrDefault();
                                    // The visibility row is written only when the server sends an
                                    // entry. Without one, both the stored visibility row and the
                                    // question's hide and fill flags stay unchanged.
                                    if (serverQuestionVisible != null)
                                    {
                                        if (dbQuestionVisible != null)
                                        {
                                            dbQuestionVisible.hideQuestion = serverQuestionVisible.hideQuestion;

                                            conn.Update(dbQuestionVisible);
                                        }
                                        else
                                        {
                                            dbQuestionVisible = new DBQuestionVisible();
                                            dbQuestionVisible.questionId = dbQ.questionId;
                                            dbQuestionVisible.hideQuestion = serverQuestionVisible.hideQuestion;
                                            conn.Insert(dbQuestionVisible);
                                        }
                                        // A hidden question is also flagged to receive its default
                                        // value automatically; a visible one gets both flags
                                        // cleared.
                                        if (serverQuestionVisible.hideQuestion)
                                        {
                                            dbQ.hideQuestion = true;
                                            dbQ.fillStandardValue = true;
                                        }
                                        else
                                        {
                                            dbQ.hideQuestion = false;
                                            dbQ.fillStandardValue = false;
                                        }
                                    }

                                    var dbQuestionStandardValue = conn.Query<DBQuestionStandardValue>("SELECT * FROM DBQuestionStandardValue WHERE questionId = ?", dbQ.questionId).FirstOrDefault();
                                    var serverQuestionStandardValue = questionStandardValues.Where(c => c.questionId == dbQ.questionId).FirstOrDefault();
                                    // With a server default, both the separate default-value row
                                    // and the question's own standardValue are set. Without one,
                                    // both keep their stored values.
                                    if (serverQuestionStandardValue != null)
                                    {
                                        if (dbQuestionStandardValue != null)
                                        {
                                            dbQuestionStandardValue.standardValue = serverQuestionStandardValue.standardValue;

                                            conn.Update(dbQuestionStandardValue);

                                        }
                                        else
                                        {
                                            dbQuestionStandardValue = new DBQuestionStandardValue();
                                            dbQuestionStandardValue.questionId = dbQ.questionId;
                                            dbQuestionStandardValue.standardValue = serverQuestionStandardValue.standardValue;
                                            conn.Insert(dbQuestionStandardValue);

                                        }
                                        dbQ.standardValue = serverQuestionStandardValue.standardValue;

                                    }
                                    // The cached question is saved before the lead-time step. That
                                    // step then updates a fresh copy of the same row, so nothing
                                    // writes the older lead-time fields back afterwards.
                                    conn.Update(dbQ);
                                    var serverQuestionLeadTime = questionLeadTimes.Where(c => c.frageID == q.questionId).FirstOrDefault();
                                    if (serverQuestionLeadTime != null)
                                    {
                                        // The row is read again from the database rather than from
                                        // the cache, so it already contains the update just saved.
                                        var dbQuestionLTime = conn.Query<DBQuestion>("SELECT * FROM DBQuestion WHERE questionId = ?", q.questionId).FirstOrDefault();
                                        if (dbQuestionLTime != null)
                                        {
                                            dbQuestionLTime.vorlauftage = serverQuestionLeadTime.leaderTimeDays;
                                            dbQuestionLTime.relationsdatum = serverQuestionLeadTime.relDate;
                                            conn.Update(dbQuestionLTime);
                                        }
                                    }
                                }
                                else
                                {
                                    // A new question is built completely, including visibility,
                                    // default value and lead time, and written with one Insert at
                                    // the end.
                                    var newQuestion = new DBQuestion();
                                    QuestionType qt;
                                    System.Enum.TryParse(q.questionType.ToString(), true, out qt);
                                    newQuestion.questionType = qt;

                                    newQuestion.categoryId = qC.categoryId;
                                    newQuestion.taskId = questionTask.taskId;
                                    newQuestion.dateMaxValue = q.dateMaxValue;
                                    newQuestion.dateMinValue = q.dateMinValue;
                                    newQuestion.isMandatory = q.isMandatory;
                                    newQuestion.numberMaxValue = q.numberMaxValue;
                                    newQuestion.numberMinValue = q.numberMinValue;
                                    newQuestion.questionId = q.questionId;
                                    newQuestion.questionText = q.questionText;

                                    var dbQuestionVisible = conn.Query<DBQuestionVisible>("SELECT * FROM DBQuestionVisible WHERE questionId = ?", q.questionId).FirstOrDefault();
                                    var serverQuestionVisible = questionsVisible.Where(c => c.questionId == q.questionId).FirstOrDefault();
                                    if (serverQuestionVisible != null)
                                    {
                                        if (dbQuestionVisible != null)
                                        {
                                            dbQuestionVisible.hideQuestion = serverQuestionVisible.hideQuestion;

                                            conn.Update(dbQuestionVisible);
                                        }
                                        else
                                        {
                                            dbQuestionVisible = new DBQuestionVisible();
                                            dbQuestionVisible.questionId = q.questionId;
                                            dbQuestionVisible.hideQuestion = serverQuestionVisible.hideQuestion;
                                            conn.Insert(dbQuestionVisible);
                                        }
                                        // Same rule as for existing questions: hidden means
                                        // hideQuestion and fillStandardValue are true. With no
                                        // server entry, both stay at their default values.
                                        if (serverQuestionVisible.hideQuestion)
                                        {
                                            newQuestion.hideQuestion = true;
                                            newQuestion.fillStandardValue = true;
                                        }
                                        else
                                        {
                                            newQuestion.hideQuestion = false;
                                            newQuestion.fillStandardValue = false;
                                        }
                                    }

                                    var dbQuestionStandardValue = conn.Query<DBQuestionStandardValue>("SELECT * FROM DBQuestionStandardValue WHERE questionId = ?", q.questionId).FirstOrDefault();
                                    var serverQuestionStandardValue = questionStandardValues.Where(c => c.questionId == q.questionId).FirstOrDefault();
                                    if (serverQuestionStandardValue != null)
                                    {
                                        if (dbQuestionStandardValue != null)
                                        {
                                            dbQuestionStandardValue.standardValue = serverQuestionStandardValue.standardValue;

                                            conn.Update(dbQuestionStandardValue);

                                        }
                                        else
                                        {
                                            dbQuestionStandardValue = new DBQuestionStandardValue();
                                            dbQuestionStandardValue.questionId = q.questionId;
                                            dbQuestionStandardValue.standardValue = serverQuestionStandardValue.standardValue;
                                            conn.Insert(dbQuestionStandardValue);

                                        }
                                        newQuestion.standardValue = serverQuestionStandardValue.standardValue;
                                    }
                                    // Lead times are matched by frageID against questionId;
                                    // without an entry, the new question keeps the default
                                    // lead-time fields.
                                    var serverQuestionLeadTime = questionLeadTimes.Where(c => c.frageID == q.questionId).FirstOrDefault();
                                    if (serverQuestionLeadTime != null)
                                    {
                                        newQuestion.vorlauftage = serverQuestionLeadTime.leaderTimeDays;
                                        newQuestion.relationsdatum = serverQuestionLeadTime.relDate;

                                    }
                                    conn.Insert(newQuestion);
                                }


                                //------------------------ANTWORTEN---------- 

                                foreach (var a in q.possibleAnswers)
                                {
                                    if (!allAnswersIDs.Contains(a.answerId))
                                    {
                                        allAnswersIDs.Add(a.answerId);
                                    }

                                    // Answers are matched by answerId together with questionId.
                                    // The same answerId under another question is stored as a
                                    // separate row.
                                    var dbListA = dbListAnswerList.FirstOrDefault(x => x.answerId == a.answerId && x.questionId == q.questionId);
                                    if (dbListA != null)
                                    {
                                        dbListA.questionId = q.questionId;
                                        dbListA.answerText = a.answerText;
                                        conn.Update(dbListA);
                                    }
                                    else
                                    {
                                        var newAnswer = new DBListAnswer();
                                        newAnswer.taskId = questionTask.taskId;
                                        newAnswer.questionId = q.questionId;
                                        newAnswer.answerId = a.answerId;
                                        newAnswer.answerText = a.answerText;
                                        conn.Insert(newAnswer);
                                    }
                                }
                            }
                        }
                    }

                    conn.Commit();
                }

                catch (SQLiteException exc)
                {
                    System.Console.WriteLine("Rolling back, SQLiteException occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Exception occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }

                //---------ENDE FRAGEN -----


                //--------Synchronisierung bereits bearbeiteter Besuche-------
                //--------------fertige Besuche laden auswählbar machen!--------
                if (loginActivity != null)
                {
                    // Preferences are read only for the two known activity types. The flag is on
                    // only when the stored string is exactly "true"; a missing key gives the
                    // default and leaves it off.
                    if (sharedPrefs == null)
                    {
                        sharedPrefs = PreferenceManager.GetDefaultSharedPreferences(loginActivity);
                    }

                    if (sharedPrefs.GetString("insertFinishedVisits", "") == "true")
                    {
                        loginActivity.changeDialogText("Fertige Besuche laden...");
                        insertFinishedVisits = true;
                    }

                }
                else if (projectActivity != null)
                {
                    if (sharedPrefs == null)
                    {
                        sharedPrefs = PreferenceManager.GetDefaultSharedPreferences(projectActivity);
                    }

                    if (sharedPrefs.GetString("insertFinishedVisits", "") == "true")
                    {
                        projectActivity.changeDialogText("Fertige Besuche laden...");
                        insertFinishedVisits = true;
                    }


                }

                // Optional phase: it rebuilds finished server visits locally as final, uploaded
                // visits with done tasks and question answers, so they can be shown but not
                // edited.
                if (insertFinishedVisits)
                {
                    //aktuell - Besuche
                    IList<AppApi.ServiceModel.Responses.Visit> visRes = client.Get(new GetAllVisits()
                    {
                        visitStateFilter = AppApi.ServiceModel.Requests.VisitStateFilter.All
                    });
                    //ab hier für offline
                    if (loginActivity != null)
                    {
                        loginActivity.changeDialogText("Synchronisierung bereits angefertigter Besuche...");
                    }
                    else if (projectActivity != null)
                    {
                        projectActivity.changeDialogText("Synchronisierung bereits angefertigter Besuche...");
                    }
                    try
                    {
                        conn.BeginTransaction();

                        // All sign, photo and question results are fetched once, together with
                        // snapshots of the local visit types, visits and questions. Each server
                        // visit is then matched against these lists by visitId.
                        var serverSignTaskResults = client.Get(new GetAllSignTaskResults());
                        var serverPhotoTaskResults = client.Get(new GetAllPhotoTaskResults());
                        var serverQuestionTaskResults = client.Get(new GetAllQuestionTaskResults());
                        var dbVisitTypes = conn.Query<DBVisitType>("select * from DBVisitType");
                        var dbVisits = conn.Query<DBVisit>("select * from DBVisit");
                        var dbQuestions = conn.Table<DBQuestion>().ToList();

                        foreach (var v in visRes)
                        {
                            // Only finished server visits are recorded. In deactivation, uploaded
                            // local visits whose visitId is not in this list are deleted.
                            if (v.Finished() && !allVisitIDs.Contains(v.visitId))
                            {
                                allVisitIDs.Add(v.visitId);
                            }
                            // A visit already stored locally is not inserted again; only its job's
                            // flags are set, and completesJob of its visit type decides
                            // isCompleted.
                            if (dbVisits.Where(x => x.visitId == v.visitId).Count() > 0)
                            {

                                //dbVisit bereits vorhanden; update vor allem type finished und created
                                var correspondingDBVT = dbVisitTypes.Where(vt => vt.visitTypeId == v.visitTypeId).FirstOrDefault();
                                var dbVjob = conn.Query<DBJob>("select * from DBJob where jobId = ?", v.jobId).FirstOrDefault();
                                if (dbVjob != null)
                                {
                                    if (correspondingDBVT != null && correspondingDBVT.completesJob)
                                    {
                                        dbVjob.isCompleted = true;
                                        dbVjob.isVisitFinal = true;
                                        dbVjob.isVisitCreated = true;
                                        conn.Update(dbVjob);
                                    }
                                    else
                                    {
                                        dbVjob.isVisitFinal = true;
                                        dbVjob.isVisitCreated = true;
                                        conn.Update(dbVjob);
                                    }
                                }
                                continue;
                            }
                            // Unfinished server visits that are not stored locally are skipped
                            // entirely.
                            if (!v.Finished())
                            {
                                continue;
                            }
                            //---------Visit is Finished on the Server -----------
                            var jobFromDB = conn.Query<DBJob>("select * from DBJob where jobId = ?", v.jobId).FirstOrDefault();
                            // A finished visit whose job is not stored locally gets that job
                            // fetched and inserted. If the service returns no job, the visit is
                            // skipped.
                            if (jobFromDB == null)
                            {
                                var job = client.Get(new GetJob { jobId = v.jobId });
                                if (job != null)
                                {

                                    var newJob = new DBJob();
                                    newJob.jobId = job.jobId;
                                    newJob.longDescription = job.longDescription;
                                    newJob.shortDescription = job.shortDescription;
                                    newJob.startDate = job.startDate;
                                    newJob.endDate = job.endDate;
                                    newJob.contactPerson = job.contactPerson;
                                    newJob.jobAlert = job.jobAlert;
                                    newJob.storeId = job.storeId;
                                    newJob.projectId = job.projectId;
                                    newJob.shownId = job.shownId;
                                    newJob.storeInfo = job.storeInfo;
                                    newJob.telephone = job.telephone;
                                    newJob.isCompleted = false;
                                    newJob.isVisitCreated = false;
                                    newJob.isActive = true;
                                    conn.Insert(newJob);
                                    // The job is read back so the later flag updates work on the
                                    // stored row. Its ID is added to allJobIDs so deactivation
                                    // keeps it.
                                    jobFromDB = conn.Query<DBJob>("select * from DBJob where jobId = ?", v.jobId).FirstOrDefault();

                                    if (!allJobIDs.Contains(jobFromDB.jobId))
                                    {
                                        allJobIDs.Add(jobFromDB.jobId);
                                    }

                                }
                                else
                                {
                                    continue;
                                }


                            }
                            //DBVisit
                            var finishedVisit = new DBVisit();
                            // The server visit becomes a local visit marked final and uploaded.
                            // Because isVisitTaskUploaded is set, deactivation may delete it once
                            // the server stops listing it.
                            finishedVisit.visitId = v.visitId;
                            finishedVisit.jobId = v.jobId;
                            finishedVisit.createdDate = v.createDate;
                            finishedVisit.visitDate = v.visitDate;
                            finishedVisit.finishedDate = v.finishedDate;
                            finishedVisit.sentDate = v.sentDate;
                            finishedVisit.contactPerson = v.contactName;
                            finishedVisit.function = v.contactFunction;
                            finishedVisit.comment = v.Notes;
                            finishedVisit.visitGuid = v.visitGuid;
                            finishedVisit.visitTypeId = v.visitTypeId;
                            finishedVisit.isFinal = true;
                            finishedVisit.isVisitTaskUploaded = true;
                            conn.Insert(finishedVisit);

                            var correspondingDBVT2 = dbVisitTypes.Where(vt => vt.visitTypeId == v.visitTypeId).FirstOrDefault();
                            // Same rule as for existing visits: the job is completed only if the
                            // visit's type completes jobs. Either way it is marked as having a
                            // final, created visit.
                            if (correspondingDBVT2 != null && correspondingDBVT2.completesJob)
                            {
                                jobFromDB.isCompleted = true;
                                jobFromDB.isVisitFinal = true;
                                jobFromDB.isVisitCreated = true;
                                conn.Update(jobFromDB);
                            }
                            else
                            {
                                jobFromDB.isVisitFinal = true;
                                jobFromDB.isVisitCreated = true;
                                conn.Update(jobFromDB);
                            }

                            //setVisitToDone Synchronisierung -> keine weitere Bearbeitung möglich
                            //SignTask - DbVisitTask SignTask TaskId in DBSignTask bzw. qJobFind.degerTag = -1 => signTask
                            foreach (var signtask in serverSignTaskResults.Where(x => x.visitId == v.visitId))
                            {
                                // One done sign task is added per server sign result for this
                                // visit, unless a matching row for visitId, 'sign' and taskId
                                // already exists. The task also has to exist in DBBaseTask.
                                if (conn.Query<DBVisitTasks>
                                    ("select * from DBVisitTasks where visitId = ? AND taskType = 'sign' AND taskId = ?",
                                             v.visitId, signtask.taskId).Count <= 0)
                                {
                                    var dbBaseTask = conn.Query<DBBaseTask>("select * from DBBaseTask where taskId = ?", signtask.taskId).FirstOrDefault();
                                    if (dbBaseTask != null)
                                    {
                                        var vt = new DBVisitTasks();
                                        // Child rows link to the newly inserted visit through its
                                        // local dbVisitId, stored as a string, which is only read
                                        // after the visit insert.
                                        vt.dbVisitId = finishedVisit.dbVisitId.ToString();
                                        vt.jobId = finishedVisit.jobId;
                                        vt.isTaskDone = true;
                                        vt.taskType = "sign";
                                        vt.taskName = dbBaseTask.taskName;
                                        vt.taskDescription = dbBaseTask.taskDescription;
                                        vt.taskId = signtask.taskId;
                                        vt.isTaskUploaded = true;
                                        vt.isTaskDownloaded = true;
                                        conn.Insert(vt);
                                    }
                                }
                            }

                            //Photo-DbVisitTask      TAskid in DBPhoto-/questioncategory bzw qJobFind.typ = photo || question_photo
                            foreach (var photoTask in serverPhotoTaskResults.Where(x => x.visitId == v.visitId))
                            {
                                // Same pattern for photo results, with taskType 'photo'. Results
                                // for tasks missing from DBBaseTask are dropped.
                                if (conn.Query<DBVisitTasks>
                                    ("select * from DBVisitTasks where visitId = ? and taskType='photo' and taskId=?",
                                    v.visitId, photoTask.taskId).Count <= 0)
                                {
                                    var dbPhotoTask = conn.Query<DBBaseTask>("select * from DBBaseTask where taskId = ?", photoTask.taskId).FirstOrDefault();
                                    if (dbPhotoTask != null)
                                    {
                                        var vt = new DBVisitTasks();
                                        vt.dbVisitId = finishedVisit.dbVisitId.ToString();
                                        vt.jobId = finishedVisit.jobId;
                                        vt.isTaskDone = true;
                                        vt.taskType = "photo";
                                        vt.taskName = dbPhotoTask.taskName;
                                        vt.taskDescription = dbPhotoTask.taskDescription;
                                        vt.taskId = photoTask.taskId;
                                        vt.isTaskUploaded = true;
                                        vt.isTaskDownloaded = true;
                                        conn.Insert(vt);
                                    }
                                }
                            }

                            // Question results also restore each answered question. A result whose
                            // questionId is missing from the question snapshot is skipped.
                            foreach (var questionTask in serverQuestionTaskResults.Where(x => x.visitId == v.visitId))
                            {
                                if (conn.Query<DBVisitTasks>
                                    ("select * from DBVisitTasks where visitId = ? and taskType='question' and taskId=?",
                                    v.visitId, questionTask.taskId).Count <= 0)
                                {
                                    var dbQuestionTask = conn.Query<DBBaseTask>("select * from DBBaseTask where taskId = ?", questionTask.taskId).FirstOrDefault();
                                    if (dbQuestionTask != null)
                                    {
                                        var vt = new DBVisitTasks();
                                        vt.dbVisitId = finishedVisit.dbVisitId.ToString();
                                        vt.jobId = finishedVisit.jobId;
                                        vt.isTaskDone = true;
                                        vt.taskType = "question";
                                        vt.taskName = dbQuestionTask.taskName;
                                        vt.taskDescription = dbQuestionTask.taskDescription;
                                        vt.taskId = dbQuestionTask.taskId;
                                        vt.isTaskUploaded = true;
                                        vt.isTaskDownloaded = true;
                                        conn.Insert(vt);

                                        foreach (var qr in questionTask.questionList)
                                        {
                                            var question = dbQuestions.FirstOrDefault(q => q.questionId == qr.questionId);
                                            if (question != null)
                                            {
                                                var qt = new DBVisitQuestionTask();
                                                qt.questionType = question.questionType;
                                                qt.categoryId = qr.categoryId;
                                                qt.taskId = questionTask.taskId;
                                                qt.dateMaxValue = question.dateMaxValue;
                                                qt.dateMinValue = question.dateMinValue;
                                                qt.isMandatory = question.isMandatory;
                                                qt.numberMaxValue = question.numberMaxValue;
                                                qt.numberMinValue = question.numberMinValue;
                                                qt.questionId = qr.questionId;
                                                qt.questionText = question.questionText;
                                                qt.dbVisitId = finishedVisit.dbVisitId.ToString();
                                                qt.intAnswer = qr.intAnswer;
                                                qt.floatAnswer = qr.decimalAnswer;
                                                qt.simpleDate = qr.dateAnswer;
                                                qt.yesnoAnswer = qr.yesNoAnswer;
                                                // Time answers are stored as "H:mm" text only when
                                                // both ends are present. Example: a start at 9 h 5
                                                // min and an end at 14 h 30 give "9:05" and "14:30".
                                                // The hour is not padded; the minute is padded to
                                                // two digits.
                                                if (qr.timeSpanStart != null && qr.timeSpanEnd != null)
                                                {
                                                    string startTime = String.Format("{0}:{1}", qr.timeSpanStart.Value.Hour, qr.timeSpanStart.Value.Minute.ToString().PadLeft(2, '0'));
                                                    string endTime = String.Format("{0}:{1}", qr.timeSpanEnd.Value.Hour, qr.timeSpanEnd.Value.Minute.ToString().PadLeft(2, '0'));
                                                    qt.startDate = startTime;
                                                    qt.endDate = endTime;
                                                }
                                                else
                                                {
                                                    qt.startDate = null;
                                                    qt.endDate = null;
                                                }
                                                // The server's textAnswer goes to textanswer for
                                                // text questions and to listanswer for list
                                                // questions. Other types keep neither field.
                                                if (question.questionType == QuestionType.Text)
                                                {
                                                    qt.textanswer = qr.textAnswer;
                                                }
                                                if (question.questionType == QuestionType.List)
                                                {
                                                    qt.listanswer = qr.textAnswer;
                                                }

                                                qt.jobId = finishedVisit.jobId;
                                                qt.isQuestionDone = true;
                                                conn.Insert(qt);
                                            }

                                        }
                                    }
                                }



                            }


                        }


                        // Commits all restored visits, jobs, tasks and answers together.
                        conn.Commit();
                    }
                    catch (SQLiteException exc)
                    {
                        System.Console.WriteLine("Rolling back, SQLiteException occured: " + exc.Message + " " + exc.StackTrace);
                        conn.Rollback();
                        throw exc;
                    }
                    catch (Exception exc)
                    {
                        System.Console.WriteLine("Exception occured: " + exc.Message + " " + exc.StackTrace);
                        conn.Rollback();
                        throw exc;
                    }
                }
                //-------------

                //-------Deactivation----------
                if (loginActivity != null)
                {
                    loginActivity.changeDialogText("Deaktivierung nicht mehr benötigter Elemente...");
                }
                else if (projectActivity != null)
                {
                    projectActivity.changeDialogText("Deaktivierung nicht mehr benötigter Elemente...");
                }

                //delete vT, q, p, a, j, po, pc, r, pope, qC, s
                try
                {
                    // Deletes every local row whose ID the earlier phases did not collect, in one
                    // transaction. Deleting visit types before the job flag pass means final
                    // visits of dropped types leave their job's flags unchanged.
                    conn.BeginTransaction();
                    StringBuilder inString = new StringBuilder();

                    // Visit types are the only kind removed with bound parameters: one "?" per ID,
                    // with the trailing comma cut. Example: two IDs give "?,?".
                    foreach (var visitTypeId in allVisitTypeIDs)
                    {
                        inString.Append("?");
                        inString.Append(",");

                    }
                    if (inString.Length > 0)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // With no visit type IDs, the list is empty, and SQLite treats NOT IN () as
                    // true, so every visit type row is deleted.
                    conn.Execute("delete from DBVisitType where visitTypeId NOT IN (" + inString + ")", allVisitTypeIDs.ToArray());
                    inString.Clear();

                    // The other kinds use quoted literals built in the same way. Example: the IDs
                    // A1 and B'2 give 'A1','B''2' once the last comma is removed.
                    foreach (var answerId in allAnswersIDs)
                    {

                        inString.Append("'");
                        inString.Append(EscapeSql(answerId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    // One quoted ID plus a comma is at least three characters, so this only checks
                    // whether anything was appended.
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    conn.Query<DBListAnswer>("delete from DBListAnswer where answerId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var questionId in allQuestionIDs)
                    {

                        inString.Append("'");
                        inString.Append(EscapeSql(questionId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    conn.Query<DBQuestion>("delete from DBQuestion where questionId NOT IN (" + inString + ")");
                    inString.Clear();




                    foreach (var visitId in allVisitIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(visitId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Only visits already uploaded are removed; visits still waiting for upload
                    // are kept whatever their ID. If the finished-visit phase did not run,
                    // allVisitIDs is empty and every uploaded visit is deleted.
                    conn.Query<DBVisit>("delete from DBVisit where visitId NOT IN (" + inString + ") and isVisitTaskUploaded=1");
                    inString.Clear();

                    // Job flags are recomputed from the remaining visits. Each visit's job is
                    // evaluated again, once for every visit it has.
                    var dbVisits = conn.Query<DBVisit>("select * from DBVisit");
                    if (dbVisits.Count > 0)
                    {
                        foreach (var v in dbVisits)
                        {
                            // The newest visit of the job by createdDate decides the flags. It
                            // cannot be missing, because v itself matches this query.
                            var newestVisit = conn.Query<DBVisit>("select * from DBVisit where jobId = ?", v.jobId).OrderByDescending(p => p.createdDate).FirstOrDefault();
                            if (newestVisit.isFinal)
                            {
                                // If the newest visit is final but its type no longer exists
                                // locally, the job's flags are left unchanged.
                                var correspondingDBVT = conn.Query<DBVisitType>("select * from DBVisitType where visitTypeId = ?", newestVisit.visitTypeId).FirstOrDefault();
                                if (correspondingDBVT != null)
                                {
                                    if (correspondingDBVT.completesJob)
                                    {
                                        // Indexing the first row assumes the job is stored. If it
                                        // is not, the exception rolls back the whole deactivation
                                        // phase.
                                        var dbVjob = conn.Query<DBJob>("select * from DBJob where jobId = ?", newestVisit.jobId)[0];
                                        dbVjob.isCompleted = true;
                                        dbVjob.isVisitFinal = true;
                                        dbVjob.isVisitCreated = true;
                                        conn.Update(dbVjob);
                                    }
                                    else
                                    {
                                        var dbVjob = conn.Query<DBJob>("select * from DBJob where jobId = ?", newestVisit.jobId)[0];
                                        dbVjob.isVisitFinal = true;
                                        dbVjob.isVisitCreated = true;
                                        conn.Update(dbVjob);
                                    }
                                }
                            }
                            else
                            {
                                // A newest visit that is not final marks the job as having a
                                // created but open visit, so it is neither final nor completed.
                                var dbVjob = conn.Query<DBJob>("select * from DBJob where jobId = ?", newestVisit.jobId)[0];
                                dbVjob.isVisitCreated = true;
                                dbVjob.isVisitFinal = false;
                                dbVjob.isCompleted = false;
                                conn.Update(dbVjob);
                            }

                        }
                    }

                    foreach (var reasonId in allReasonsIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(reasonId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Reasons collected from the photo tasks survive; all others are deleted.
                    conn.Query<DBNoPhotoReason>("delete from DBNoPhotoReason where reasonId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var photoCatId in allPhotoCatIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(photoCatId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Categories are deleted by categoryId alone, independent of the task they are
                    // stored under.
                    conn.Query<DBPhotoCategory>("delete from DBPhotoCategory where categoryId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var questionCategoryID in allQuestionCategoryIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(questionCategoryID));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Question categories not sent by any question task are removed.
                    conn.Query<DBQuestionCategory>("delete from DBQuestionCategory where categoryId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var storeId in allStoreIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(storeId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Outlets not returned by the outlet request are removed.
                    conn.Query<DBStore>("delete from DBStore where storeId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var taskId in allTaskIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(taskId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // The task list combines project tasks, visit type tasks, photo tasks and
                    // question tasks.
                    conn.Query<DBBaseTask>("delete from DBBaseTask where taskId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var jobId in allJobIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(jobId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Jobs survive only if kept in the project phase or added for a finished
                    // server visit; archived and unlisted jobs are removed.
                    conn.Query<DBJob>("delete from DBJob where jobId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var jobTaskId in allJobTaskIDs)
                    {
                        inString.Append("'");
                        inString.Append(EscapeSql(jobTaskId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Job-task links are filtered by taskId, not by jobId, so a link survives if
                    // its task is relevant to any kept job.
                    conn.Query<DBJobTasks>("delete from DBJobTasks where taskId NOT IN (" + inString + ")");
                    inString.Clear();

                    foreach (var projId in allProjectIDs)
                    {

                        inString.Append("'");
                        inString.Append(EscapeSql(projId));
                        inString.Append("'");
                        inString.Append(",");

                    }
                    if (inString.Length > 2)
                    {
                        inString.Remove(inString.Length - 1, 1);
                    }

                    // Projects are removed by projectId regardless of username, so rows stored
                    // under other users are deleted too when the current server list lacks them.
                    conn.Query<DBProject>("delete from DBProject where projectId NOT IN (" + inString + ")");
                    inString.Clear();

                    // Commits the whole cleanup; on failure none of these deletions or flag
                    // updates remain.
                    conn.Commit();
                }
                catch (SQLiteException exc)
                {
                    System.Console.WriteLine("Rolling back, SQLiteException occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Exception occured: " + exc.Message + " " + exc.StackTrace);
                    conn.Rollback();
                    throw exc;
                }
            }
            catch (Exception exc)
            {
                // Outermost handler for every phase after authentication: it closes the progress
                // dialog of whichever activity started the sync, then rethrows so the caller sees
                // the failure.
                if (loginActivity != null)
                {
                    loginActivity.dialog.Dismiss();
                }
                else if (projectActivity != null)
                {
                    projectActivity.dialog.Dismiss();
                }
                throw exc;
            }
        }
    }
}
