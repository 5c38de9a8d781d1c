/*
 * SQLite-net row for a question category of a task, with its categoryId, name and description and
 * a local auto-increment key.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBQuestionCategory
    {
        [PrimaryKey, AutoIncrement]
        public int dbcategoryId { get; set; }
        public string categoryDescription { get; set; }
        public string categoryId { get; set; }
        public string categoryName { get; set; }
        public string taskId { get; set; }
    }
}
