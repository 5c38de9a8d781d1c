/*
 * SQLite row for one question of a task in a visit. The first region holds the question's
 * definition: text, mandatory flag and optional date or number bounds. The second region holds the
 * answer state: the question type, nullable typed answer columns, start and end text, a sent time
 * and flags.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SyteNo.Classfiles;
using SyteNo.Classfiles.SQLite;
using ServiceStack;
using SQLite;

namespace SyteNo
{
    public class DBVisitQuestionTask
    {        
        #region Storing Data in Database

        /// <summary>
        /// SQLite assigns this key on insert, so it identifies the local row rather than the
        /// question, whose own id is questionId.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbQuestionId { get; set; }
        /// <summary>
        /// The date and number bounds are nullable, so a row can store a question with no limits.
        /// </summary>
        public DateTime? dateMaxValue { get; set; }
        public DateTime? dateMinValue { get; set; }
        public bool isMandatory { get; set; }
        public double? numberMaxValue { get; set; }
        public double? numberMinValue { get; set; }
        public string questionId { get; set; }
        public string questionText { get; set; }
        public string taskId { get; set; }
        public string dbVisitId { get; set; }
        public string jobId { get; set; }

        #endregion


        #region receive Data

        public string categoryId { get; set; }

        public bool isQuestionDone { get; set; }
        /// <summary>
        /// The question type is stored as a column of this row next to the answer columns below.
        /// </summary>
        public QuestionType questionType { get; set; }

        /// <summary>
        /// The answer columns are all nullable, so an unanswered row keeps null in each of them.
        /// </summary>
        public int? intAnswer { get; set; }

        public float? floatAnswer { get; set; }


        public string textanswer { get; set; }

        public string listanswer { get; set; }

        public bool? yesnoAnswer { get; set; }

        public DateTime? simpleDate { get; set; }
        /// <summary>
        /// Date Time In individual 
        /// </summary>
        public string startDate { get; set; }

        /// <summary>
        /// Date Time Out individual
        /// </summary>
        public string endDate { get; set; }

        public DateTime? quesSentDate { get; set; } //taskquestion send date and time


        /// <summary>
        /// Plain bool, so the column defaults to false until it is set.
        /// </summary>
        public bool standardInserted { get; set; }

        #endregion
    }
}
