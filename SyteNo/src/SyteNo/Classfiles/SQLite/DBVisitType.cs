/*
 * Maps a visit type to a row of a local SQLite table.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
	public class DBVisitType
	{
		[PrimaryKey, AutoIncrement]
		public int dbVisitTypeId { get; set; }
		public string visitTypeId { get; set; }
		public string visitTypeName { get; set; }
		public string projectId { get; set; }
		public bool completesJob { get; set; }

		/// <summary>
		/// Gives just the name, which is null if unset.
		/// </summary>
		public override string ToString()
		{
			return visitTypeName;
		}
	}
}
