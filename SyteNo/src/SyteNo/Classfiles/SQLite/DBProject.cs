using System;
using System.Linq;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    /// <summary>
    /// Table Holding data for Projects for Login User
    /// </summary>
    public class DBProject
    {
        /// <summary>
        /// Name of Project Client
        /// </summary>
        public string customerName { get; set; }
        /// <summary>
        /// End Date For Project
        /// </summary>
        public DateTime? endDate { get; set; }
        /// <summary>
        /// SQLite assigns this local key. Nothing enforces one row per projectId or per username.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int dbProjectId { get; set; }
        /// <summary>
        /// Id of Project from Server
        /// </summary>
        public string projectId { get; set; }
        /// <summary>
        /// Name of Project
        /// </summary>
        public string projectName { get; set; }
        /// <summary>
        /// Non-nullable, so an unset start date stores DateTime.MinValue, while endDate above can
        /// be NULL.
        /// </summary>
        public DateTime startDate { get; set; }
        /// <summary>
        /// User name of to figure out a table with that name
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// Number of Finished Visits in Project
        /// </summary>
        public int countFinishedVisits { get; set; }
        /// <summary>
        /// Flag for Confirming Project type is landevia Prokjekt
        /// </summary>
        public bool isLandeviaProjekt { get; set; }
    }
}
