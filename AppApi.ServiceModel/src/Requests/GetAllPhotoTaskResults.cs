/*
 * Parameterless GET request answered with a list of PhotoTaskResult; unlike GetPhotoTaskResults,
 * its route names no visit.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Requests
{
    [Route("/taskresults/photo/", "GET")]
    public class GetAllPhotoTaskResults : IReturn<IList<PhotoTaskResult>>
    {
        public GetAllPhotoTaskResults()
        {
        }
    }
}
