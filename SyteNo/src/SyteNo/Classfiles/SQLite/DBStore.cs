using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    class DBStore
    {
        /// <summary>
        /// holds store address
        /// </summary>
        public string address { get; set; }
        /// <summary>
        /// store city
        /// </summary>
        public string city { get; set; }
        /// <summary>
        /// Internal, with a key SQLite assigns locally. storeId has no uniqueness constraint, so
        /// duplicate store ids are not rejected.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbStoreId { get; set; }
       
        public string storeId { get; set; }
        /// <summary>
        /// name of store
        /// </summary>
        public string storeName { get; set; }        
      
        /// <summary>
        /// holds store zip code
        /// </summary>
        public string zipCode { get; set; }
    }
}
