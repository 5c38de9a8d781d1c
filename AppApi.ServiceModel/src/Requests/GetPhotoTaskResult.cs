/*
 * GET request for the PhotoTaskResult of one task within one visit; both ids fill the route.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    [Route("/visits/{visitId}/taskresults/photo/{taskId}/", "GET")]
    public class GetPhotoTaskResult : IReturn<PhotoTaskResult>
    {
        public GetPhotoTaskResult()
        {
        }

        /// <summary>
        /// Sets both route values at once; neither is checked for null or empty.
        /// </summary>
        public GetPhotoTaskResult(string visitId, string taskId)
        {
            this.visitId = visitId;
            this.taskId = taskId;
        }

        public string visitId { get; set; }
        public string taskId { get; set; }
    }
}
