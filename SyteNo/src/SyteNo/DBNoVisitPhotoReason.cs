/*
 * SQLite row for a reason text tied to a task, visit and job by string ids, plus a non-nullable
 * isWifi flag.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ServiceStack;
using SQLite;

namespace SyteNo
{
    class DBNoVisitPhotoReason
    {
        /// <summary>
        /// AutoIncrement makes SQLite assign this key when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbReasonId { get; set; }
        public string reasonText { get; set; }
        public string taskId { get; set; }

        public string dbVisitId { get; set; }
        public string jobId { get; set; }
        public bool isWifi { get; set; }
    }
}
