/*
 * SQLite row storing, per question id, a flag whether that question is hidden.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBQuestionVisible
    {
        [PrimaryKey, AutoIncrement]
        public int dbQuestionVisibleId { get; set; }
        public string questionId { get; set; }
        public bool hideQuestion { get; set; }
    }
}
