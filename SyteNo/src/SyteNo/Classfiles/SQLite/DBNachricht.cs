/*
 * SQLite table whose rows hold only an auto-incremented primary key.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBNachricht
    {
        [PrimaryKey, AutoIncrement]
        public int dbNachrichtId { get; set; }
    }
}
