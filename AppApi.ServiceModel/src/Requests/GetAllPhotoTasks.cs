/*
 * Parameterless GET request answered with a list of PhotoTask; unlike GetProjectPhotoTasks, its
 * route names no project.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Requests
{
    [Route("/tasks/photo/", "GET")]
    public class GetAllPhotoTasks : IReturn<IList<PhotoTask>>
    {
        public GetAllPhotoTasks()
        {
        }
    }
}
