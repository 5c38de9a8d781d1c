using System;

namespace AppApi.ServiceModel.Responses
{
    /// <summary>
    /// Result of a question
    /// </summary>
    public class QuestionResult
    {
        /// <summary>
        /// The backing fields let the setters normalise values before storing them.
        /// </summary>
        private DateTime? _dateAnswer;
        private DateTime? _timeSpanStart;
        private DateTime? _timeSpanEnd;

        public QuestionResult()
        {
        }

        public QuestionResult(string questionId, string categoryId)
        {
            this.questionId = questionId;
            this.categoryId = categoryId;
        }

        /// <summary>
        /// Unique id of the question the answer belongs to (use this to identify the question together with the visitId)
        /// </summary>
        public string questionId { get; set; }

        /// <summary>
        /// Id of the category the question belongs to
        /// </summary>
        public string categoryId { get; set; }

        /// <summary>
        /// Answer if the question type is a YesNo answer
        /// </summary>
        public bool? yesNoAnswer { get; set; }

        /// <summary>
        /// Answer if the question type is an Int answer
        /// </summary>
        public int? intAnswer { get; set; }

        /// <summary>
        /// Answer if the question type is a Decimal answer
        /// </summary>
        public float? decimalAnswer { get; set; }

        /// <summary>
        /// Answer if the question type is a Text answer 
        /// </summary>
        public string textAnswer { get; set; }

        /// <summary>
        /// Answer if the question type is a Date answer
        /// </summary>
        public DateTime? dateAnswer
        {
            get
            {
                return _dateAnswer;
            }
            set
            {
                // The time of day is dropped: 17:42 on day 5 is stored as 00:00 on day 5. The
                // input's Kind is not kept, so the stored value is Unspecified.
                _dateAnswer = value.HasValue ?
                    new DateTime(value.Value.Year,
                        value.Value.Month,
                        value.Value.Day,
                        0, 0, 0) :
                            null;
            }
        }

        /// <summary>
        /// Answer if the question type is a TimeSpan answer
        /// </summary>
        public DateTime? timeSpanStart 
        {
            get
            {
                return _timeSpanStart;
            }
            set
            {
                // Only hour, minute and second are kept, on a fixed base day. 17:42:09.500 on any
                // date becomes 17:42:09 on that day, so milliseconds and the date are lost.
                _timeSpanStart = value.HasValue ?
                    new DateTime(1900, 1, 1,
                        value.Value.Hour,
                        value.Value.Minute,
                        value.Value.Second) : null;
            }
        }

        /// <summary>
        /// If the question type is a timespan and start is set then the end is optional
        /// </summary>
        public DateTime? timeSpanEnd 
        {
            get
            {
                return _timeSpanEnd;
            }
            set
            {
                // Normalised to the same base day as the start, so end minus start gives the span
                // within one day. An end earlier than the start gives a negative span.
                _timeSpanEnd = value.HasValue ?
                    new DateTime(1900, 1, 1,
                        value.Value.Hour,
                        value.Value.Minute,
                        value.Value.Second) : null;
            }
        }

        /// <summary>
        /// Override the default hashcode method
        /// </summary>
        /// <returns>an int with the hashcode</returns>
        public override int GetHashCode()
        {
            // A null questionId hashes to 0.
            return questionId == null ? 0 : questionId.GetHashCode();
        }

        /// <summary>
        /// Override the default equals method for question results
        /// </summary>
        /// <param name="obj">other object to check equals with</param>
        /// <returns>true if both results belong to the same question</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null)
                return false;
            // The type must match exactly, so an instance of a subclass never equals a
            // QuestionResult.
            if (obj.GetType() != GetType())
                return false;
            // Only questionId is compared; categoryId and the answers are ignored, so a set keeps
            // one result per question.
            return ((QuestionResult)obj).questionId == questionId;
        }
    }
}
