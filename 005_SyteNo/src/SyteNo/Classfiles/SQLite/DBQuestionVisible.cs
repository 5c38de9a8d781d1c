using SQLite;

namespace SyteNo.ClassFiles.SQLite
{
    public class DBQuestionVisible
    {
        [PrimaryKey, AutoIncrement]
        public int dbQuestionVisibleId { get; set; }
        public string questionId { get; set; }
        public bool hideQuestion { get; set; }
    }
}
