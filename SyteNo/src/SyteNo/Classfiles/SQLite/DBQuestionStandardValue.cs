/*
 * SQLite row pairing a question id with a standard value kept as text.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBQuestionStandardValue
    {
        [PrimaryKey, AutoIncrement]
        public int dbStandardValueId { get; set; }
        public string questionId { get; set; }
        public string standardValue { get; set; }
    }
}
