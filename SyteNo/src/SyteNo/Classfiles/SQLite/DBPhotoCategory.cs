using System;
using System.Linq;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    /// <summary>
    /// Table Holds Data for Photo Tasks in Offline DB
    /// </summary>
    public class DBPhotoCategory
    {
        /// <summary>
        /// SQLite assigns this local key. Nothing stops the same categoryId from repeating under
        /// different taskId values.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbCategoryId { get; set; }
        /// <summary>
        /// holds category Id from Server
        /// </summary>
        public string categoryId { get; set; }
        /// <summary>
        /// holds category Name from Server
        /// </summary>
        public string categoryName { get; set; }
        /// <summary>
        /// holds Mandatory override from Server
        /// </summary>
        public bool isMandatory { get; set; }
        /// <summary>
        /// Int16 caps these at 32767, and a null value leaves the column NULL.
        /// </summary>
        public Int16? longSidePixels { get; set; }
        public Int16? maxPhotos { get; set; }
        /// <summary>
        /// holds Task Id from Server
        /// </summary>
        public string taskId { get; set; }
        /// <summary>
        /// Category Completion Flag
        /// </summary>
        public bool isPhotoComplete { get; set; }
        /// <summary>
        /// holds count for Photo Tasks overall, with same relationship to Job/Store/Project
        /// </summary>
        public int photoTaskCount { get; set; }

        public bool showCat { get; set; }
    }
}
