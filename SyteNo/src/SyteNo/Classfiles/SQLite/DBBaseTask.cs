/*
 * SQLite-net table row for one task tied to a job, project and visit type. It holds completion
 * flags for photos, questions and signatures, plus optional sent timestamps.
 */
using System;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBBaseTask
    {
        public string taskDescription { get; set; }
        /// <summary>
        /// dbTaskId is the local auto-increment key; the task's own id is the separate string
        /// taskId.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbTaskId { get; set; }
        public string jobId { get; set; }
        public string taskId { get; set; }
        public string taskName { get; set; }
        public string taskType { get; set; }
        public string projectId { get; set; }
        public string visitTypeId { get; set; }
        public bool isComplete { get; set; }
        public DateTime? sentDate { get; set; }
        public DateTime? pictureSentDate { get; set; }
        public bool isPhotoDone { get; set; }
        public bool isQuestionDone { get; set; }
        public bool isSignDone { get; set; }
        public bool isSignDenied { get; set; }
        public bool showTask { get; set; }
    }
}
