/*
 * SQLite-net row holding one reason text and its reasonId for a task, keyed locally by
 * auto-increment.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    class DBNoPhotoReason
    {
        [PrimaryKey, AutoIncrement]
        public int dbReasonId { get; set; }
        public string reasonId { get; set; }
        public string reasonText { get; set; }
        public string taskId { get; set; }
    }
}
