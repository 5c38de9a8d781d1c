/*
 * SQLite-net row for a question task within a project, keyed locally by dbQuesTaskId, while taskId
 * holds the separate string id.
 */
using SQLite;

namespace SyteNo.Classfiles.SQLite
{
    public class DBQuestionTask
    {
        public string taskDescription{ get; set; }        
        [PrimaryKey,AutoIncrement]
	    public int dbQuesTaskId{ get; set; }        
	    public string taskId{ get; set; }        
	    public string taskName{ get; set; }        
	    public string taskType{ get; set; }        
	    public string projectId{ get; set; }
    }
}
