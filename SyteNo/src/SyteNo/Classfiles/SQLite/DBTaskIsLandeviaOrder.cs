/*
 * SQLite row holding, per project and task id, the two flags bestellliste_landevia and
 * bestellmengen_anzeigen, under an auto-incremented key.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBTaskIsLandeviaOrder
    {
        [PrimaryKey, AutoIncrement]
        public int dbTaskIsLandeviaOrderId { get; set; }
        public string projektID { get; set; }
        public string taskID { get; set; }
        public bool bestellliste_landevia { get; set; }
        public bool bestellmengen_anzeigen { get; set; }
    }
}
