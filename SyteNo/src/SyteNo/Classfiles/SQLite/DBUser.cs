/*
 * SQLite-net row for a user, keyed by the string userId without auto-increment.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    class DBUser
    {
        [PrimaryKey]
        public string userId { get; set; }
        public string userName { get; set; }
    }
}
