using System.Linq;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    /// <summary>
    /// Internal, so it is visible only inside this assembly. The key is local, and answerId and
    /// questionId carry no uniqueness constraint.
    /// </summary>
    class DBListAnswer
    {
        [PrimaryKey, AutoIncrement]
        public int dbAnswerId { get; set; }
        /// <summary>
        /// id fetched from Server
        /// </summary>
        public string answerId { get; set; }
        /// <summary>
        /// Answer fetched from Server
        /// </summary>
        public string answerText { get; set; }
        /// <summary>
        /// id fetched from Server
        /// </summary>
        public string taskId { get; set; }
        /// <summary>
        /// id fetched from Server
        /// </summary>
        public string questionId { get; set; }


    }
}
