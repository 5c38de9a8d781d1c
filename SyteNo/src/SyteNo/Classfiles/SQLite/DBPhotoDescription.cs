using System;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    /// <summary>
    /// holds photo Description/Photo File name until uploading Starts
    /// </summary>
    public class DBPhotoDescription
    {
        /// <summary>
        /// SQLite assigns this local key. The visit, job, task and category ids are all strings
        /// here, unlike the int dbVisitId in DBLandeviaArtikelVisit. A null photoSentDate stores as
        /// NULL.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int photoDescId { get; set; }
        /// <summary>
        /// Id of File in Mobile 
        /// </summary>
        public string photoPath { get; set; }
        /// <summary>
        /// Category Id
        /// </summary>
        public string categoryId { get; set; }
        /// <summary>
        /// Visit Id
        /// </summary>
        public string dbVisitId { get; set; }
        /// <summary>
        /// Job Id
        /// </summary>
        public string jobId { get; set; }
        /// <summary>
        /// Task Id
        /// </summary>
        public string taskId { get; set; }
        /// <summary>
        /// To be Uploaded For Marking sent, used for bulk
        /// </summary>
        public Guid photoGuid { get; set; }
        /// <summary>
        /// Sent Date for Uploads
        /// </summary>
        public DateTime? photoSentDate { get; set; }
        /// <summary>
        /// Flag for Image Captured From Gallery
        /// </summary>
        public bool fromGallery { get; set; }
    }
}
