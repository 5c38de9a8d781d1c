/*
 * SQLite-net row for one question of a task and visit. It holds the question type, a mandatory
 * flag, optional numeric and date bounds, a separate nullable answer field for each kind of
 * answer, and flags for completion, standard-value filling and hiding.
 */
using System;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBQuestion
    {
        [PrimaryKey, AutoIncrement]
        public int dbQuestionId { get; set; }
        public DateTime? dateMaxValue { get; set; }
        public DateTime? dateMinValue { get; set; }
        public bool isMandatory { get; set; }
        public double? numberMaxValue { get; set; }
        public double? numberMinValue { get; set; }
        public string questionId { get; set; }
        public string questionText { get; set; }
        public string taskId { get; set; }
        public string visitId { get; set; }
        public string categoryId { get; set; }
        public bool isQuestionDone { get; set; }
        /// <summary>
        /// SQLite-net stores enum properties as their integer values by default, so reordering
        /// QuestionType would change what stored rows mean.
        /// </summary>
        public QuestionType questionType { get; set; }
        public int? intAnswer { get; set; }
        public float? floatAnswer { get; set; }
        public string textanswer { get; set; }
        public string listanswer { get; set; }
        public bool? yesnoAnswer { get; set; }
        public DateTime? simpleDate { get; set; }
        /// <summary>
        /// Unlike the bounds and simpleDate, startDate and endDate are stored as strings.
        /// </summary>
        public string startDate { get; set; }
        public string endDate { get; set; }
        public DateTime? quesSentDate { get; set; }
        public bool fillStandardValue { get; set; }
        public bool hideQuestion { get; set; }
        //Variable to Read for Standardfüllung
        public string standardValue { get; set; }
        public int vorlauftage  { get; set; }
        public string relationsdatum  { get; set; }

    }
}
