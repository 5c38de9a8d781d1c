/*
 * SQLite-net table row for one job. JobDetailsTabs looks rows up by the string jobId and uses the
 * first match, not the local auto-increment key dbJobId.
 */
using System;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBJob
    {
        public string contactPerson { get; set; }
        public DateTime endDate { get; set; }
        public string jobAlert { get; set; }
        [PrimaryKey, AutoIncrement]
        public int dbJobId { get; set; }
        public string jobId { get; set; }
        public string longDescription { get; set; }
        public string projectId { get; set; }
        public string shortDescription { get; set; }
        public string shownId { get; set; }
        public DateTime startDate { get; set; }
        public string storeId { get; set; }
        public string storeInfo { get; set; }
        public string telephone { get; set; }
        /// <summary>
        /// These three flags decide the visit button's state and destination in JobDetailsTabs.
        /// </summary>
        public bool isVisitCreated { get; set; }
        public bool isVisitFinal { get; set; }
        public bool isCompleted { get; set; }
        public bool isActive { get; set; }
    }
}
