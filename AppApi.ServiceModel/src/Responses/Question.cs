using System;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    /// <summary>
    /// Base class for questions
    /// </summary>
    public class Question
    {
        /// <summary>
        /// possibleAnswers starts as an empty list and is never null after construction.
        /// questionType keeps its default of YesNo, the first enum member.
        /// </summary>
        public Question()
        {
            possibleAnswers = new List<ListAnswer>();
        }

        /// <summary>
        /// This is the only way to set questionType, because its setter is private.
        /// </summary>
        public Question(QuestionType type) : this()
        {
            questionType = type;
        }

        /// <summary>
        /// Unique id of the question
        /// </summary>
        public string questionId { get; set; }

        /// <summary>
        /// Text of the question
        /// </summary>
        public string questionText { get; set; }

        /// <summary>
        /// Internal type of questions
        /// </summary>
        public QuestionType questionType { get; private set; }

        /// <summary>
        /// Flag if this question is mandatory to answer or not
        /// </summary>
        public bool isMandatory { get; set; }

        /// <summary>
        /// Lower bounds for the question type integer and decimal
        /// </summary>
        public double? numberMinValue { get; set; }

        /// <summary>
        /// Upper bounds for the question type integer and decimal
        /// </summary>
        public double? numberMaxValue { get; set; }

        /// <summary>
        /// Lower bounds for the question type date and timespan
        /// </summary>
        public DateTime? dateMinValue { get; set; }

        /// <summary>
        /// Upper bounds for the question type date and timespan
        /// </summary>
        public DateTime? dateMaxValue { get; set; }

        /// <summary>
        /// Possible answers of a list question
        /// </summary>
        public IList<ListAnswer> possibleAnswers { get; private set; }
    }

    /// <summary>
    /// Class for possible answers in a question list
    /// </summary>
    public class ListAnswer
    {
        /// <summary>
        /// Unique answerid in a question
        /// </summary>
        public string answerId { get; set; }

        /// <summary>
        /// Text of this answer
        /// </summary>
        public string answerText { get; set; }
    }
}
