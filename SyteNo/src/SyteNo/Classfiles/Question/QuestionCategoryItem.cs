namespace SyteNo.Classfiles.Question
{
    /// <summary>
    /// A question category of a visit's question task
    /// </summary>
    public class QuestionCategoryItem
    {
        public string categoryId { get; set; }
        public string categoryName { get; set; }
        public string categoryDescription { get; set; }
        public string taskId { get; set; }
        public string dbVisitId { get; set; }
        public string jobId { get; set; }
        /// <summary>
        /// Whether the category's questions are complete. Shown in the group header and refreshed
        /// after each save.
        /// </summary>
        public bool isValid { get; set; }
    }
}
