/*
 * Per-project flag saying whether a task is shown, returned by GetBaseTaskHide.
 */
namespace AppApi.ServiceModel.Responses
{
    public class BaseTaskHide
    {
        public string projektID { get; set; }
        public string taskId { get; set; }
        public bool showTask { get; set; }
    }
}
