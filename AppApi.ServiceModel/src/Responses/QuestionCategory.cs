using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    /// <summary>
    /// Category of questions in a question task
    /// </summary>
    public class QuestionCategory
    {
        public QuestionCategory()
        {
            // Starts with an empty list so questions is not null after construction, though the
            // setter still accepts null.
            questions = new List<Question>();
        }

        public string categoryId { get; set; }
        public string categoryName { get; set; }
        public string categoryDescription { get; set; }

        /// <summary>
        /// questions of this category
        /// </summary>
        public IList<Question> questions { get; set; }
    }
}
