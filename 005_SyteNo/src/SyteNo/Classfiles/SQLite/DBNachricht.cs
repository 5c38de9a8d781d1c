using SQLite;

namespace SyteNo.ClassFiles.SQLite
{
    public class DBNachricht
    {
        [PrimaryKey, AutoIncrement]
        public int dbNachrichtId { get; set; }
    }
}
