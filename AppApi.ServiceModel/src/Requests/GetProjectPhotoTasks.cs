/*
 * GET request for the PhotoTask list of one project; projectId fills the route and is the only
 * parameter.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Requests
{
    [Route("/projects/{projectId}/tasks/photo/", "GET")]
    public class GetProjectPhotoTasks : IReturn<IList<PhotoTask>>
    {
        public string projectId { get; set; }
    }
}
