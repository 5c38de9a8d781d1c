using System.Linq;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    /// <summary>
    /// LandeVia Data in Offline 
    /// </summary>
    public class DBLandeviaArtikel
    {
        /// <summary>
        /// Despite its name, this is the local auto-increment row key. The EAN is kept in serverEAN
        /// as text, which keeps any leading zeros.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbEAN { get; set; }
        /// <summary>
        /// Id of Question from Server
        /// </summary>
        public int frageID { get; set; }
        /// <summary>
        /// Task Id from Server
        /// </summary>
        public string taskID { get; set; }
        /// <summary>
        /// Contrast to Server Id
        /// </summary>
        public string projektID { get; set; }
        /// <summary>
        /// Contrast to Server Id
        /// </summary>
        public string serverEAN { get; set; }
        /// <summary>
        /// Fetched From Server
        /// </summary>
        public string artikelbezeichnung { get; set; }
        /// <summary>
        /// Fetched from Server
        /// </summary>
        public string kartoninhalt { get; set; }
        /// <summary>
        /// Fetched from Server
        /// </summary>
        public int bestellmenge { get; set; }
    }
}
