/*
 * SQLite row storing, per project id, whether that project's photos are decreased.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBProjectDecreasePhotos
    {
        [PrimaryKey, AutoIncrement]
        public int dbDecreasePhotosId { get; set; }
        public string projectId { get; set; }
        public bool decreasePhotos { get; set; }
    }
}
