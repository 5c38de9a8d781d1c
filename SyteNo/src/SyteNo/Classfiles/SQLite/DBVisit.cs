/*
 * Defines one visit as a row of a local SQLite table, mapped by sqlite-net attributes, with each
 * public property stored as a column.
 */
using System;
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
	public class DBVisit
	{
		/// <summary>
		/// SQLite assigns this local key on insert; it is separate from the string visitId.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int dbVisitId { get; set; }
		public string visitId { get; set; }
		public string visitTypeId { get; set; }
		public string jobId { get; set; }
		public string contactPerson { get; set; }
		public string function { get; set; }
		public DateTime visitDate { get; set; }
		public DateTime createdDate { get; set; }
		/// <summary>
		/// Nullable, so the column stays empty until a date is set.
		/// </summary>
		public DateTime? sentDate { get; set; }
		public DateTime? finishedDate { get; set; }
		public Guid visitGuid { get; set; }
		public string comment { get; set; }
		public bool isFinal { get; set; }
		public bool isVisitTaskUploaded { get; set; }
		public bool hasComment { get; set; }
		public bool filterOn { get; set; }
		public string contactPersonSignature { get; set; }
		public bool completesJob { get; set; }
	}
}
