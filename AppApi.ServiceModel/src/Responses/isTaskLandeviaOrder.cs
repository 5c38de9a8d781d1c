/*
 * Reply for the task-level query: the projektID and taskID plus two boolean flags.
 */
namespace AppApi.ServiceModel.Responses
{
    public class isTaskLandeviaOrder
    {
        public string projektID { get; set; }
        public string taskID { get; set; }
        public bool bestellliste_landevia { get; set; }
        public bool bestellmengen_anzeigen { get; set; }
    }
}
