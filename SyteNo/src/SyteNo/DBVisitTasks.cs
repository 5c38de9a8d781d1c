/*
 * SQLite row for one task of a visit, holding its type, name, description, ids, done, upload and
 * download flags, and the dates its download and picture upload finished.
 */
using System;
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
    public class DBVisitTasks
    {
        /// <summary>
        /// SQLite assigns this key on insert, and taskId holds the task's own id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbVisitTaskId { get; set; }

        public string dbVisitId { get; set; }

        public string taskType { get; set; }

        public string visitId { get; set; }

        public string jobId { get; set; }

        public string taskName { get; set; }

        public string taskDescription { get; set; }

        public string taskId { get; set; }
        public bool isTaskDone { get; set; }

        /// <summary>
        /// Nullable, unlike the isWifi flags in DBNoVisitPhotoReason and DBWifiCheck, so a row can
        /// leave it unset.
        /// </summary>
        public bool? isWifi { get; set; } //for picturetask

        public DateTime? sentDate { get; set; } //task download complete date
        public DateTime? pictureSentDate { get; set; } // picturetask upload complete Date

        /// <summary>
        /// The upload and download flags are plain bools that start false on a new row.
        /// </summary>
        public bool isTaskUploaded { get; set; }
        public bool isTaskDownloaded { get; set; }

    }
}
