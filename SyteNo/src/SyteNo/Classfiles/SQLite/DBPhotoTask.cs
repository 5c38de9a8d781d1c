/*
 * SQLite-net row recording, per visit, job and photo category, whether photos are done, with an
 * optional noPhotoReason text.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    class DBPhotoTask
    {
        [PrimaryKey, AutoIncrement]
        public int photoTaskId { get; set; }
        public string dbVisitId { get; set; }
        public string jobId { get; set; }
        public string categoryId { get; set; }
        public bool isPhotoDone { get; set; }
        public string noPhotoReason { get; set; }
    }
}
