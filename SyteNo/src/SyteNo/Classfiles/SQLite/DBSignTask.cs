/*
 * SQLite-net row for a signature task of a visit. It holds the stored signPath, done and denied
 * flags, and nullable timestamps for sending the data and the picture.
 */
using System;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    class DBSignTask
    {
        [PrimaryKey, AutoIncrement]
        public int signId { get; set; }
        public string dbVisitId { get; set; }
        public string taskId { get; set; }
        public string signPath { get; set; }
        public bool isSignDone { get; set; }
        public bool isSignDenied { get; set; }
        public DateTime? sentDate { get; set; }
        public DateTime? pictureSentDate { get; set; }
    }
}
