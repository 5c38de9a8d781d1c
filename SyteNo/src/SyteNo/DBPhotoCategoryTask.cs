/*
 * SQLite row for one photo category of a task within a visit, with mandatory and done flags,
 * optional size and count limits, and a running photo count.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using SyteNo.Classfiles;
using SyteNo.Classfiles.SQLite;
using ServiceStack;
using SQLite;

namespace SyteNo
{
    public class DBPhotoCategoryTask
    {
        [PrimaryKey, AutoIncrement]
        public int dbCategoryId { get; set; }
        public string categoryId { get; set; }
        public string categoryName { get; set; }
        public bool isMandatory { get; set; }

        /// <summary>
        /// Nullable short, so a row can hold no value and any set value tops out at 32767.
        /// </summary>
        public short? longSidePixels { get; set; }

        public short? maxPhotos { get; set; }

        /// <summary>
        /// These string ids link the row to its visit and task, and no constraint attribute
        /// enforces that link.
        /// </summary>
        public string dbVisitId { get; set; }
        public string taskId { get; set; }
        public int photoTaskCount { get; set; }
        public bool isPhotoCategoryTaskDone { get; set; }
    }
}
