/*
 * Plain property holder combining a job's dates, contact person and visit flags with its store's
 * id, name, city and zip code, plus display fields such as Status, Info and ForVisit; it has no
 * behavior of its own.
 */
using System;

namespace SyteNo.Classfiles.Jobs
{
    public class JobItem
    {
        /// <summary>
        /// holds job/store status
        /// </summary>
        public string Status { get; set; }
        public string MarketId { get; set; }
        public string ProjectId { get; set; }
        public string Address { get; set; }
        public string ShortDescription { get; set; }
        public string longDescription { get; set; }
        public int Info { get; set; }//0-No, 1-green, 2-red, 3-orange
        public int ForVisit { get; set; }// 0-No, 1-Yes
        /// <summary>
        /// Although the note gives 0/1 values, IsCreateGo is a string, so comparisons must use the
        /// text "0" or "1" rather than numbers.
        /// </summary>
        public string IsCreateGo { get; set; }// 0-No, 1-Yes
        public string jobId { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public string telephone { get; set; }
        public string contactPerson { get; set; }
        public bool isVisitCreated { get; set; }
        public bool isVisitFinal { get; set; }
        public bool isCompleted { get; set; }
        public int jobStatus { get; set; }
        public string StoreId { get; set; }
        public string StoreInfo { get; set; }
        public string StoreName { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
    }
}
