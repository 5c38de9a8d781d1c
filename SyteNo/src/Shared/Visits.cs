/*
 * Manages visit records in the SQLite database: it creates a visit, changes its visit type,
 * deletes it, and fills question answers with stored default values. Create, ChangeVisitType and
 * Delete each open their own transaction and refuse to run inside an existing one. Inside that
 * transaction they call the task helpers AddTasksToVisit and RemoveTasksFromVisit, which throw
 * unless a transaction is open. The tasks a visit should carry are the tasks shared by its job and
 * its visit type whose base task has showTask set. When no connection is passed, the static
 * Constants.db connection is used, as are several test helpers that generate sample questions and
 * visits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SQLite;
using SyteNo;
using SyteNo.Classfiles.SQLite;
using System.IO;
using Shared;
using Android.Telephony;

namespace Shared
{
    /// <summary>
    /// Stateless static helper class; everything it touches lives in the database, in files on
    /// disk, or in the static Constants members.
    /// </summary>
    public static class Visits
    {
        #region Interne Methoden

        /// <summary>
        /// Gibt die zur Besuchsart/jobid relevanten Aufgaben zurück.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="jobId">Die Job-Id (Priorität 1)</param>
        /// <param name="visitTypeId">Der Besuchstyp</param>
        /// <returns>Eine Liste der relevanten Aufgaben für diesen Besuchstyp/Job</returns>
        static List<DBBaseTask> GetRelevantTasks(SQLiteConnection db, string jobId, string visitTypeId)
        {
            // Collects the tasks that belong both to the job and to the visit type. Example: job
            // tasks A, B, C and visit-type tasks B, C, D yield B and C, provided their base tasks
            // exist and have showTask set.
            List<DBBaseTask> relevantTasks = new List<DBBaseTask>();
            //Jobtasks holen nach jobid
            var jobTasks = db.Query<DBJobTasks>("select * from DBJobTasks where jobId= ?", jobId);

            // The visit-type tasks are loaded once and then searched in memory for each job task,
            // so only one query hits this table.
            var vtTasks = db.Query<DBVisitTypeTask>("select * from DBVisitTypeTask where visitTypeId=?", visitTypeId);
            //Schnittmenge finden (muss in both sets vorkommen)
            foreach (var jobtask in jobTasks)
            {
                // Requires exactly one match: a task listed twice for the same visit type is not
                // treated as relevant. A task listed twice for the job is added twice.
                if (vtTasks.Where(t => t.taskId == jobtask.taskId).Count() == 1)
                {
                    //relevant
                    var dbtask = db.Query<DBBaseTask>("SELECT * FROM DBBaseTask WHERE taskId=? AND showTask = ?", jobtask.taskId, true).FirstOrDefault();
                    // A task with no base row, or with showTask false, is skipped silently.
                    if (dbtask != null)
                    {
                        relevantTasks.Add(dbtask);
                    }
                }
            }
            // The result follows the order of the job tasks and is empty when the two sets share
            // no task.
            return relevantTasks;
        }

        /// <summary>
        /// Gibt die zu einem Besuch zugeordneten Aufgaben zurück.
        /// </summary>
        /// <returns></returns>
        static List<DBBaseTask> GetVisitTasks(SQLiteConnection db, int dbVisitId)
        {
            // The inner join drops link rows whose base task is missing. There is no showTask
            // filter, so hidden tasks still linked to the visit are returned; ChangeVisitType will
            // then see them as not required and remove them.
            return db.Query<DBBaseTask>("SELECT bt.* FROM DBVisitTasks as vt INNER JOIN DBBaseTask as bt ON vt.taskId=bt.taskId WHERE vt.dbvisitid=?", dbVisitId);
        }

        /// <summary>
        /// Entfernt die angegebenen Aufgaben von einem Besuch
        /// </summary>
        private static void RemoveTasksFromVisit(SQLiteConnection db, List<DBBaseTask> tasksToRemove, int dbVisitId)
        {
            // The caller owns the transaction so that this removal commits or rolls back together
            // with the caller's other changes.
            if (db.IsInTransaction == false)
            {
                throw new InvalidOperationException("Invalid Call: Die Datenbank muss sich in einer Transaktion befinden.");
            }
            // For each task, the type-specific data rows are deleted first and the DBVisitTasks
            // link row last. A task with any other type only loses its link row.
            foreach (var task in tasksToRemove)
            {
                //Löschungen im Tasktyp ausführen, ggfs vorhandene Daten löschen
                if (task.taskType == "sign")
                {
                    // Only the first signature row for this visit and task is handled.
                    var dateiSign = db.Query<DBSignTask>("select * from DBSignTask where dbVisitId = ? and taskId = ?", dbVisitId, task.taskId).FirstOrDefault();
                    if (dateiSign != null)
                    {
                        if (File.Exists(dateiSign.signPath))
                        {
                            // The signature image is removed from disk immediately; a rollback of
                            // the transaction restores database rows only, not the file.
                            File.Delete(dateiSign.signPath);
                        }
                        db.Delete(dateiSign);
                    }
                }
                else if (task.taskType == "photo")
                {
                    // Every photo category row for this task and visit is deleted along with the
                    // photos recorded under it.
                    var dbphotoCats = db.Query<DBPhotoCategoryTask>("select * from DBPhotoCategoryTask where taskId = ? and dbVisitId=?", task.taskId, dbVisitId).ToList();
                    foreach (var cat in dbphotoCats)
                    {
                        //Hier gleich die evtl vorhandenen Photos löschen.
                        var dbphotoDescriptions = db.Query<DBPhotoDescription>("select * from DBPhotoDescription where categoryId = ? and dbVisitId = ?", cat.categoryId, dbVisitId).ToList();
                        // The Count guard only skips an empty loop; the category row itself is
                        // deleted regardless at the next step.
                        if (dbphotoDescriptions.Count > 0)
                        {
                            foreach (var fotodesc in dbphotoDescriptions)
                            {
                                //das foto und einträge löschen
                                if (File.Exists(fotodesc.photoPath))
                                {
                                    // As with signatures, the photo file is deleted at once and is
                                    // not restored by a rollback.
                                    File.Delete(fotodesc.photoPath);
                                }
                                db.Delete(fotodesc);
                            }
                        }
                        // The category row is deleted only after its photos, so no description row
                        // is left pointing at a removed category.
                        db.Delete(cat);
                    }
                    // Removing any photo task also resets the shared static camera option for the
                    // whole app.
                    Constants.cameraOption = "";
                    // Rows recording why no photo was taken for this task are removed as well.
                    var dbnophotos = db.Query<DBNoVisitPhotoReason>("select * from DBNoVisitPhotoReason where taskId=? and dbVisitId = ?", task.taskId, dbVisitId).ToList();
                    foreach (var noPhoto in dbnophotos)
                    {
                        db.Delete(noPhoto);
                    }
                }
                else if (task.taskType == "question")
                {
                    // The per-visit question copies, including any answers entered, are deleted.
                    // The question definitions in DBQuestion stay untouched.
                    var dbvQuestionTasks = db.Query<DBVisitQuestionTask>("select * from DBVisitQuestionTask where taskId = ? and dbVisitId = ?", task.taskId, dbVisitId);
                    foreach (var qt in dbvQuestionTasks)
                    {
                        db.Delete(qt);
                    }
                }

                // The link row goes last; GetVisitTasks finds tasks only through these rows, so
                // once it is gone the task no longer belongs to the visit.
                var visitTask = db.Query<DBVisitTasks>("SELECT * FROM DBVisitTasks WHERE dbvisitid=? AND taskId=?", dbVisitId, task.taskId).FirstOrDefault();
                if (visitTask != null)
                {
                    //Task löschen
                    db.Delete(visitTask);
                }
            }
        }

        /// <summary>
        /// Fügt die angegebenen Aufgaben der Besuch hinzu.
        /// </summary>
        private static void AddTasksToVisit(SQLiteConnection db, List<DBBaseTask> tasksToAdd, int dbvisitId)
        {
            // Same precondition as the removal: inserts must share the caller's transaction so a
            // failure rolls back every task row added so far.
            if (db.IsInTransaction == false)
            {
                throw new InvalidOperationException("Invalid Call: Die Datenbank muss sich in einer Transaktion befinden.");
            }

            // The visit row supplies the job id and the visit id copied into every new row. A
            // missing visit aborts before anything is inserted.
            var vis = db.Query<DBVisit>("SELECT * FROM DBVisit WHERE dbvisitId=?", dbvisitId).FirstOrDefault();
            if (vis == null)
            {
                throw new ArgumentException("dbvisitId", string.Format("Besuch mit der Id {0} existiert nicht.", dbvisitId));
            }
            // The current tasks are read once before the loop. If tasksToAdd names the same task
            // twice, both copies pass the check below and are inserted twice.
            var currentVisitTasks = GetVisitTasks(db, dbvisitId);
            foreach (var relevantTask in tasksToAdd)
            {
                // Tasks already linked to the visit are skipped, so existing answers and photos
                // are kept.
                if (currentVisitTasks.Where(t => t.taskId == relevantTask.taskId).Count() == 0)
                {

                    //Auf Taskebene einfügen
                    if (relevantTask.taskType.Equals("sign"))
                    {
                        // The new link row starts as not done, not uploaded and not downloaded.
                        // The visit id is stored as a string.
                        DBVisitTasks newTask = new DBVisitTasks();
                        newTask.dbVisitId = vis.dbVisitId.ToString();
                        newTask.jobId = vis.jobId;
                        newTask.isTaskDone = false;
                        newTask.taskType = "sign";
                        newTask.taskName = relevantTask.taskName;
                        newTask.taskDescription = relevantTask.taskDescription;
                        newTask.taskId = relevantTask.taskId;
                        newTask.isTaskUploaded = false;
                        newTask.isTaskDownloaded = false;
                        db.Insert(newTask);
                    }
                    else if (relevantTask.taskType.Equals("question"))
                    {
                        DBVisitTasks newTask = new DBVisitTasks();
                        newTask.dbVisitId = vis.dbVisitId.ToString();
                        newTask.jobId = vis.jobId;
                        newTask.isTaskDone = false;
                        newTask.taskType = "question";
                        newTask.taskName = relevantTask.taskName;
                        newTask.taskDescription = relevantTask.taskDescription;
                        newTask.taskId = relevantTask.taskId;
                        newTask.isTaskUploaded = false;
                        newTask.isTaskDownloaded = false;
                        db.Insert(newTask);
                        // Bei Fragen alle Fragen daraus holen
                        var categories = db.Query<DBQuestionCategory>("select * from DBQuestionCategory where taskId = ?", relevantTask.taskId);
                        if (categories.Count > 0)
                        {
                            foreach (var item in categories)
                            {
                                // Questions are matched on both category and task, so a category
                                // id reused by another task does not pull in that task's
                                // questions.
                                var questions = db.Query<DBQuestion>("select * from DBQuestion where categoryId = ? and taskId = ?", item.categoryId, item.taskId).ToList();
                                foreach (var question in questions)
                                {
                                    DBVisitQuestionTask visitQuestionTask = new DBVisitQuestionTask();
                                    visitQuestionTask.questionType = question.questionType;
                                    visitQuestionTask.categoryId = question.categoryId;
                                    visitQuestionTask.taskId = question.taskId;
                                    visitQuestionTask.dateMaxValue = question.dateMaxValue;
                                    visitQuestionTask.dateMinValue = question.dateMinValue;
                                    visitQuestionTask.isMandatory = question.isMandatory;
                                    visitQuestionTask.numberMaxValue = question.numberMaxValue;
                                    visitQuestionTask.numberMinValue = question.numberMinValue;
                                    visitQuestionTask.questionId = question.questionId;
                                    visitQuestionTask.questionText = question.questionText;
                                    visitQuestionTask.dbVisitId = vis.dbVisitId.ToString();
                                    // All answer fields start empty, which lets
                                    // insertStandardValuesForQuestions recognise them as
                                    // unanswered.
                                    visitQuestionTask.startDate = null;
                                    visitQuestionTask.endDate = null;
                                    visitQuestionTask.textanswer = null;
                                    visitQuestionTask.listanswer = null;
                                    visitQuestionTask.jobId = vis.jobId;
                                    // False marks the row as still needing its default value
                                    // filled in by insertStandardValuesForQuestions.
                                    visitQuestionTask.standardInserted = false;
                                    db.Insert(visitQuestionTask);
                                }
                            }
                        }
                    }
                    else if (relevantTask.taskType.Equals("photo"))
                    {
                        //Bei Photo alle Categorien holen
                        DBVisitTasks newTask = new DBVisitTasks();
                        newTask.dbVisitId = vis.dbVisitId.ToString();
                        newTask.jobId = vis.jobId;
                        newTask.isTaskDone = false;
                        newTask.taskType = "photo";
                        newTask.taskName = relevantTask.taskName;
                        newTask.taskDescription = relevantTask.taskDescription;
                        newTask.taskId = relevantTask.taskId;
                        newTask.isTaskUploaded = false;
                        newTask.isTaskDownloaded = false;
                        db.Insert(newTask);
                        // Only categories with showCat set are copied. Each copy carries the
                        // category's photo limits and its mandatory flag into the visit.
                        var photoCategories = db.Query<DBPhotoCategory>("select * from DBPhotoCategory where taskId=? AND showCat = ?", relevantTask.taskId, true);
                        foreach (var item in photoCategories)
                        {
                            DBPhotoCategoryTask photoCat = new DBPhotoCategoryTask();
                            photoCat.categoryId = item.categoryId;
                            photoCat.categoryName = item.categoryName;
                            photoCat.dbVisitId = vis.dbVisitId.ToString();
                            // Each copied category starts as not done for this visit.
                            photoCat.isPhotoCategoryTaskDone = false;
                            photoCat.maxPhotos = item.maxPhotos;
                            photoCat.taskId = item.taskId;
                            photoCat.isMandatory = item.isMandatory;
                            photoCat.longSidePixels = item.longSidePixels;
                            photoCat.photoTaskCount = item.photoTaskCount;
                            db.Insert(photoCat);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a fixed test task with generated question categories, questions and list
        /// answers, and links it to the visit's job and visit type so that GetRelevantTasks would
        /// include it. It does not link the task to the visit itself.
        /// </summary>
        private static void AddTestData(SQLiteConnection db, int dbVisitId)
        {
            if (db.IsInTransaction == false)
            {
                throw new InvalidOperationException("must be run in a transaction");
            }


            // First throws InvalidOperationException when the visit or its job is missing; the
            // caller's transaction then decides whether to roll back.
            var visit = db.Table<DBVisit>().Where(x => x.dbVisitId == dbVisitId).First();
            var job = db.Table<DBJob>().Where(x => x.jobId == visit.jobId).First();


            // Each fixture row is inserted only if missing, so repeated calls do not create
            // duplicates.
            if (db.Table<DBBaseTask>().Where(x => x.taskId == "TestQuestions").Count() == 0)
            {
                var newTask = new DBBaseTask { taskId = "TestQuestions", taskDescription = "TestQuestions", taskName = "TestQuestions", taskType = "question" };
                db.Insert(newTask);
            }
            var testTask = db.Table<DBBaseTask>().Where(x => x.taskId == "TestQuestions").First();

            if (db.Table<DBJobTasks>().Where(jt => jt.jobId == visit.jobId && jt.taskId == "TestQuestions").Count() == 0)
            {
                var jt = new DBJobTasks { jobId = visit.jobId, projectId = job.projectId, taskId = "TestQuestions" };
                db.Insert(jt);
            }
            // The visit-type link is scoped to the job's project and the visit's type, matching
            // the query GetRelevantTasks runs.
            if (db.Table<DBVisitTypeTask>().Where(x => x.projectId == job.projectId && x.taskId == "TestQuestions" && x.visitTypeId == visit.visitTypeId).Count() == 0)
            {
                var vt_jt = new DBVisitTypeTask { projectId = job.projectId, taskId = "TestQuestions", visitTypeId = visit.visitTypeId };
                db.Insert(vt_jt);
            }

            string testCategoryName = "TestCategory-";

            // The categories are generated only when the test task has none yet. This creates 5
            // categories, each holding two questions per QuestionType value.
            if (db.Table<DBQuestionCategory>().Where(x => x.taskId == "TestQuestions").Count() == 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    testCategoryName = string.Format("{0}{1}", "TestCategory-", i.ToString());
                    var newCat = new DBQuestionCategory() { categoryId = testCategoryName, categoryName = testCategoryName, categoryDescription = string.Format("{0} | Description", testCategoryName), taskId = testTask.taskId };
                    db.Insert(newCat);

                    bool optional = false;
                    for (int j = 0; j <= 1; j++)
                    {
                        // isMandatory takes this flag, so the second pass, whose ids end in "*",
                        // creates the mandatory questions. Example: "TestCategory-0-Text *" is
                        // mandatory, while "TestCategory-0-Text " with a trailing space is not.
                        optional = (j == 1);
                        foreach (QuestionType qtype in Enum.GetValues(typeof(QuestionType)))
                        {

                            var newQuest = new DBQuestion();
                            newQuest.categoryId = testCategoryName;
                            newQuest.taskId = testTask.taskId;
                            var qid = string.Format("{0}-{1} {2}", testCategoryName, Enum.GetName(typeof(QuestionType), qtype), optional ? "*" : "");
                            newQuest.questionId = qid;
                            newQuest.questionText = qid;
                            newQuest.questionType = qtype;
                            newQuest.isMandatory = optional;

                            if (qtype == QuestionType.Date)
                            {
                                // The allowed date range runs from yesterday to tomorrow, relative
                                // to the day the data is generated.
                                var minDate = DateTime.Today.AddDays(-1);
                                var maxDate = DateTime.Today.AddDays(1);
                                newQuest.dateMinValue = minDate;
                                newQuest.dateMaxValue = maxDate;
                                newQuest.questionText += string.Format(" (Rg: {0:d}-{1:d}", minDate, maxDate);
                            }
                            else if (qtype == QuestionType.Integer)
                            {
                                // The bounds come from the clock. Example: at 14:25 the range is
                                // 14 to 39.
                                int minnr = DateTime.Now.Hour;
                                int maxnr = minnr + DateTime.Now.Minute;

                                newQuest.numberMinValue = minnr;
                                newQuest.numberMaxValue = maxnr;
                                newQuest.questionText += string.Format(" (Rg: {0}-{1}", minnr, maxnr);

                            }
                            else if (qtype == QuestionType.Decimal)
                            {
                                // The stored bounds are widened by 0.3 and 0.7, while the text
                                // shows the whole-number range. At 14:25 the stored range is 14.3
                                // to 39.7 but the text reads "14-39".
                                float minnr = DateTime.Now.Hour;
                                float maxnr = minnr + DateTime.Now.Minute;

                                newQuest.numberMinValue = minnr + 0.3;
                                newQuest.numberMaxValue = maxnr + 0.7;
                                newQuest.questionText += string.Format(" (Rg: {0}-{1}", minnr, maxnr);
                            }
                            else if (qtype == QuestionType.List)
                            {
                                // Each list question gets five answers, with ids formed by
                                // appending " - answer0" through " - answer4" to the question id.
                                for (int k = 0; k <= 4; k++)
                                {
                                    var newAns = new DBListAnswer();
                                    newAns.taskId = testTask.taskId;
                                    newAns.questionId = qid;
                                    newAns.answerId = string.Format("{0} - answer{1}", qid, k);
                                    newAns.answerText = newAns.answerId;
                                    db.Insert(newAns);
                                }
                            }
                            // The question row is inserted after its list answers.
                            db.Insert(newQuest);
                        }
                    }
                }
            }
        }
        #endregion
        #region Öffentliche Methoden
        /// <summary>
        /// Erstellt einen Visit in der db zum Kunden mit dem angegebenen Besuchstyp.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="projectId"></param>
        /// <param name="visitTypeId"></param>
        /// <param name="jobId"></param>
        /// <param name="ap"></param>
        /// <param name="apFunktion"></param>
        /// <param name="visitDate"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Eine Transaktion wurde nicht ordnungsgemäß geschlossen.</exception>
        public static DBVisit Create(SQLiteConnection db, string projectId, string visitTypeId, string jobId, string ap, string apFunktion, DateTime visitDate)
        {
            // Nested transactions are refused, so this method cannot be called from inside another
            // transaction, including the task helpers.
            if (db.IsInTransaction)
            {
                throw new InvalidOperationException("Es ist bereits eine Transaktion geöffnet.");
            }
            try
            {
                //Transaktion starten
                db.BeginTransaction();

                // The visit takes completesJob from its visit type. An unknown type id does not
                // fail here and yields false.
                bool isFinal = false;

                var vtitem = db.Query<DBVisitType>("SELECT * FROM DBVisitType WHERE visittypeId = ?", visitTypeId).FirstOrDefault();
                if (vtitem != null)
                {
                    isFinal = vtitem.completesJob;
                }

                // The visit starts with an empty external visitId, its created date set to the
                // visit date, a fresh Guid, and isFinal false.
                DBVisit visit = new DBVisit()
                {
                    visitId = "",
                    visitTypeId = visitTypeId,
                    function = apFunktion,
                    contactPerson = ap,
                    visitDate = visitDate,
                    createdDate = visitDate,
                    visitGuid = System.Guid.NewGuid(),
                    jobId = jobId,
                    isFinal = false,
                    completesJob = isFinal,
                    comment = "",
                    contactPersonSignature = ""
                };

                db.Insert(visit);
                // The job is expected to exist; an empty result makes job[0] throw, which rolls
                // back the inserted visit.
                var job = db.Query<DBJob>("select * from DBJob where jobId= ?", jobId);
                // The job is flagged as having a visit that is not final.
                job[0].isVisitCreated = true;
                job[0].isVisitFinal = false;
                db.Update(job[0]);
                // The id read back from the inserted visit is used to attach the tasks shared by
                // the job and the visit type.
                AddTasksToVisit(db, GetRelevantTasks(db, visit.jobId, visit.visitTypeId), visit.dbVisitId);

                // The visit row, the job flags and all task rows become visible together only on
                // this commit.
                db.Commit();

                return visit;
            }
            catch (Exception ex)
            {
                // Any failure undoes the visit insert, the job update and the task rows before the
                // exception is passed on.
                db.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Fills unanswered per-visit question rows with their stored default values. It opens no
        /// transaction, so every updated row is saved one by one.
        /// </summary>
        public static void insertStandardValuesForQuestions(SQLiteConnection db, string dbVisitID)
        {
            try
            {
                if (db == null)
                {
                    // A null connection falls back to the shared static connection.
                    db = Constants.db;
                }
                // Only rows whose default has not been applied yet are read, so rows already
                // filled are never overwritten by a later call.
                var allQuestionTasks = db.Query<DBVisitQuestionTask>("SELECT * FROM DBVisitQuestionTask WHERE dbVisitId = ? AND standardInserted = 0", dbVisitID).ToList();
                foreach (var questionTask in allQuestionTasks)
                {
                    // Defaults are looked up by question id alone, and the first match wins.
                    DBQuestionStandardValue question = db.Query<DBQuestionStandardValue>("SELECT * FROM DBQuestionStandardValue WHERE questionId = ?", questionTask.questionId).FirstOrDefault();
                    // Questions without a default, or with an empty one, are skipped and keep
                    // standardInserted false.
                    if (question != null && question.standardValue != "" && question.standardValue != null)
                    {
                        switch (questionTask.questionType)
                        {
                            case QuestionType.Integer:
                                // Int32.Parse throws on text that is not a whole number. Rows
                                // updated before that failure stay saved, because the error is
                                // only logged and rethrown.
                                if (questionTask.intAnswer == null)
                                {
                                    questionTask.intAnswer = Int32.Parse(question.standardValue);
                                    questionTask.standardInserted = true;
                                }
                                break;
                            case QuestionType.Decimal:
                                if (questionTask.floatAnswer == null)
                                {
                                    // Single.Parse uses the device's current culture, so the
                                    // decimal separator in the stored default must match it.
                                    questionTask.floatAnswer = Single.Parse(question.standardValue);
                                    questionTask.standardInserted = true;
                                }
                                break;
                            case QuestionType.Text:
                                if (questionTask.textanswer == "" || questionTask.textanswer == null)
                                {
                                    questionTask.textanswer = question.standardValue;
                                    questionTask.standardInserted = true;
                                }
                                break;
                            case QuestionType.Date:
                                if (questionTask.simpleDate == null)
                                {
                                    // DateTime.Parse also follows the current culture's date
                                    // format.
                                    questionTask.simpleDate = DateTime.Parse(question.standardValue);
                                    questionTask.standardInserted = true;
                                }
                                break;
                            case QuestionType.TimeSpan:
                                // The default holds start and end separated by a comma. Example:
                                // "08:00,12:00" gives start "08:00" and end "12:00". A value
                                // without a comma makes the index [1] throw
                                // IndexOutOfRangeException.
                                if (questionTask.startDate == "" || questionTask.startDate == null)
                                {
                                    questionTask.startDate = question.standardValue.Split(',')[0];
                                    questionTask.endDate = question.standardValue.Split(',')[1];
                                    questionTask.standardInserted = true;
                                }
                                break;
                            case QuestionType.YesNo:
                                if (questionTask.yesnoAnswer == null)
                                {
                                    // Case is ignored: "Ja" or "JA" gives true, and any other text
                                    // gives false.
                                    questionTask.yesnoAnswer = (question.standardValue.ToLower() == "ja");
                                    questionTask.standardInserted = true;
                                }
                                break;
                            case QuestionType.List:
                                if (questionTask.listanswer == "" || questionTask.listanswer == null)
                                {
                                    questionTask.listanswer = question.standardValue;
                                    questionTask.standardInserted = true;
                                }
                                break;
                        }
                        // The row is saved even when an answer already existed. In that case, and
                        // for any question type not listed, standardInserted stays false and the
                        // row is checked again on every call.
                        db.Update(questionTask);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is written to the console before the exception is passed on.
                Console.WriteLine("Fehler beim Einfügen der Standardwerte: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Diese Methode löscht den angegebenen Besuch.
        /// </summary>
        /// <param name="dbVisitId">Die Id des Besuches, der gelöscht werden soll</param>
        /// <exception cref="InvalidOperationException">Eine Transaktion wurde nicht ordnungsgemäß geschlossen.</exception>
        public static void Delete(int dbVisitId, SQLiteConnection db)
        {
            // Like Create, this refuses to run inside an open transaction.
            if (db.IsInTransaction)
            {
                throw new InvalidOperationException("Es ist bereits eine Transaktion geöffnet.");
            }
            try
            {
                //Transaktion starten
                db.BeginTransaction();
                // A visit id that does not exist leaves vis null, so the next line throws and the
                // transaction is rolled back.
                var vis = db.Query<DBVisit>("select * from DBVisit where dbVisitId = ?", dbVisitId).FirstOrDefault();
                var job = db.Query<DBJob>("select * from DBJob where jobId = ?", vis.jobId).FirstOrDefault();
                // Task data and files are removed while the link rows still exist, since
                // GetVisitTasks finds the tasks through them.
                RemoveTasksFromVisit(db, GetVisitTasks(db, dbVisitId), dbVisitId);
                db.Delete(vis);
                // The job's remaining visits are counted after the delete. If any remain, both job
                // flags are set to true; otherwise both are set to false.
                var allVisits = db.Query<DBVisit>("select * from DBVisit where jobId = ?", job.jobId).ToList<DBVisit>();
                if (allVisits.Count > 0)
                {
                    job.isVisitCreated = true;
                    job.isVisitFinal = true;
                }
                else
                {
                    job.isVisitCreated = false;
                    job.isVisitFinal = false;
                }

                // The job flags are saved in the same transaction as the removals.
                db.Update(job);
                db.Commit();
            }
            catch (Exception ex)
            {
                // Database rows are restored on failure, but signature and photo files already
                // deleted from disk stay deleted.
                db.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Gibt den Namen des Besuchstypes der angegebenen Besuch Id zurück.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dbVisitId"></param>
        /// <returns></returns>
        public static string GetVisitTypeName(SQLiteConnection db, int dbVisitId)
        {
            // The visit is joined to its type by type id. No row comes back when the visit or its
            // type does not exist.
            return
                db.ExecuteScalar<string>("SELECT vt.visittypename FROM DBVisitType as vt INNER JOIN DBVisit as v ON vt.visittypeid = v.visittypeid WHERE v.dbvisitid=?", dbVisitId);
        }

        /// <summary>
        /// Ändert die Besuchstyp Id eines bestimmten Besuchs
        /// </summary>
        public static void ChangeVisitType(SQLiteConnection db, int dbVisitId, string newVisitTypeId)
        {
            //Aufgabenlisten müssen synchronisiert werden. 

            if (db.IsInTransaction)
            {
                // This refuses nested transactions, because the task helpers must run inside the
                // transaction opened here.
                throw new InvalidOperationException("Es ist bereits eine Transaktion geöffnet.");
            }
            try
            {
                db.BeginTransaction();
                //1. Sicherstellen dass die visittypeid existiert
                var newVt = db.Query<DBVisitType>("SELECT * FROM DBVisitType WHERE visittypeId=?", newVisitTypeId).FirstOrDefault();
                if (newVt == null)
                {
                    throw new ArgumentException("newVisitTypeId", "neue Besuchstyp-Id ist ungültig");
                }
                // The visit row supplies the job id used to compute the tasks the new type
                // requires.
                var vis = db.Query<DBVisit>("SELECT * FROM dbVisit WHERE dbvisitid=?", dbVisitId).FirstOrDefault();

                if (vis == null)
                {
                    throw new ArgumentException("dbvisitId", string.Format("Besuch mit der Id {0} existiert nicht.", dbVisitId));
                }
                // The set difference is taken by task id. Example: current {A, B} and required {B,
                // C} remove A and add C. B is left alone, so its answers and photos survive the
                // type change.
                var currentTasks = GetVisitTasks(db, dbVisitId);
                var requiredTasks = GetRelevantTasks(db, vis.jobId, newVisitTypeId);

                var tasksToAdd = new List<DBBaseTask>();
                var tasksToRemove = new List<DBBaseTask>();
                //2. Ermitteln welche tasks fehlen
                foreach (var needed in requiredTasks)
                {
                    if (currentTasks.Where(x => x.taskId == needed.taskId).Count() == 0)
                    {
                        tasksToAdd.Add(needed);
                    }
                }
                //3. Ermitteln welche tasks gelöscht werden müssen 
                foreach (var existing in currentTasks)
                {
                    if (requiredTasks.Where(x => x.taskId == existing.taskId).Count() == 0)
                    {
                        tasksToRemove.Add(existing);
                    }
                }
                //4. tasks löschen
                RemoveTasksFromVisit(db, tasksToRemove, dbVisitId);
                //5. tasks hinzufügen
                AddTasksToVisit(db, tasksToAdd, dbVisitId);

                // The visit takes over the new type's completesJob flag. isFinal is not changed.
                vis.visitTypeId = newVt.visitTypeId;
                vis.completesJob = newVt.completesJob;
                db.Update(vis);
                db.Commit();
            }
            catch (Exception ex)
            {
                db.Rollback();
                throw ex;
            }
        }
        #endregion

        #region Testmethoden
        /// <summary>
        /// Generates test visits on the shared connection. Each pass takes the first job that is
        /// not completed, creates a visit of a random visit type from that job's project, then
        /// marks the visit final and the job completed, so the next pass picks another job.
        /// </summary>
        public static void CreateTestVisits(int count)
        {
            SQLiteConnection db = Constants.db;
            //Zufallsgenerator
            Random r = new Random();
            for (int i = 0; i < count; i++)
            {
                //Job holen
                var j = db.Table<DBJob>().Where(dj => dj.isCompleted == false).FirstOrDefault();

                // Once no job is left uncompleted, the remaining passes do nothing.
                if (j != null)
                {
                    //Besuchsartenliste holen
                    var availableVisitTypes = db.Table<DBVisitType>().Where(v => v.projectId == j.projectId).ToList();
                    //Besuchtyp zufällig auswählen
                    var vt = availableVisitTypes[r.Next(availableVisitTypes.Count)];
                    var visit = Create(db, j.projectId, vt.visitTypeId, j.jobId, string.Format("ap{0}", i), string.Format("apfunktion{0}", i), DateTime.Today);
                    // These updates run after Create has committed, each as a separate write
                    // outside any transaction.
                    visit.isFinal = true;
                    db.Update(visit);
                    j.isCompleted = true;
                    db.Update(j);
                }
            }
        }
        #endregion

        /// <summary>
        /// Gibt die ID aller nicht abgeschlossen Besuche zurück
        /// </summary>
        /// <returns></returns>
        public static int[] GetUnfinishedVisits()
        {
            // Selects visits that have no finished date and whose isFinal flag is true, then
            // returns only their ids.
            var j = Constants.db.Table<DBVisit>().Where(v => v.finishedDate == null && v.isFinal == true);
            return j.ToList<DBVisit>().Select(x => x.dbVisitId).ToArray<int>();
        }
    }
}
