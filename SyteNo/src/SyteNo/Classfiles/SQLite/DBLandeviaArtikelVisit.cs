using System.Linq;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    /// <summary>
    /// Landevia Artikel Visit, in this office article are Created when Visiting Shop
    /// </summary> 
    public class DBLandeviaArtikelVisit
    {
        /// <summary>
        /// SQLite assigns this local key. Here dbVisitId is an int, while DBPhotoDescription,
        /// DBPhotoTask and DBSignTask hold the visit id as a string, so joining them needs a
        /// conversion.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbEAVid { get; set; }
        /// <summary>
        /// ID of DBVisit Table
        /// </summary>
        public int dbVisitId { get; set; }
        /// <summary>
        /// ID of Landevia Article, form Server Table
        /// </summary>
        public int frageID { get; set; }
        /// <summary>
        /// TaskId form Server form Table
        /// </summary>
        public string taskID { get; set; }
        /// <summary>
        /// ProjektId from Server
        /// </summary>
        public string projektId { get; set; }
        /// <summary>
        /// EAN from Server
        /// </summary>
        public string serverEAN { get; set; }
        /// <summary>
        /// Article Name from Server
        /// </summary>
        public string artikelbezeichnung { get; set; }
        /// <summary>
        /// Content from Server
        /// </summary>
        public string kartoninhalt { get; set; }
        /// <summary>
        /// number from Server
        /// </summary>
        public int bestellmenge { get; set; }
    }

}
