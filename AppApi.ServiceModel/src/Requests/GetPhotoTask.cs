/*
 * GET request for one PhotoTask, selected by taskId in the route.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    [Route("/tasks/photo/{taskId}", "GET")]
    public class GetPhotoTask : IReturn<PhotoTask>
    {
        public string taskId { get; set; }
    }
}
