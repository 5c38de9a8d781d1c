using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    /// <summary>
    /// The results of a question task
    /// </summary>
    public class QuestionTaskResult : TaskResult
    {
        /// <summary>
        /// questionList starts empty. As a HashSet it ignores a result that QuestionResult's
        /// equality treats as already present.
        /// </summary>
        public QuestionTaskResult()
        {
            questionList = new HashSet<QuestionResult>();
        }
        /// <summary>
        /// List of individual question results
        /// </summary>
        public HashSet<QuestionResult> questionList { get; private set; }
    }
}
