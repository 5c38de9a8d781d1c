using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    /// <summary>
    /// Class for a question task
    /// </summary>
    public class QuestionTask: BaseTask
    {
        /// <summary>
        /// Passes "question" to the BaseTask constructor. categories starts empty, but its public
        /// setter allows it to be replaced or set to null later.
        /// </summary>
        public QuestionTask():base("question")
        {
            categories = new List<QuestionCategory>();
        }

        /// <summary>
        /// list if question categories in this question task
        /// </summary>
        public IList<QuestionCategory> categories { get; set; }
    }
}
