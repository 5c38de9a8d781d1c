/*
 * SQLite row linking a task id to a visit type id and a project id, keyed by an auto-assigned
 * integer.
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
    class DBVisitTypeTask
    {
        [PrimaryKey, AutoIncrement]
        public int visitTypeTaskId { get; set; }
        public string taskId { get; set; }
        public string visitTypeId { get; set; }
        public string projectId { get; set; }
    }
}
