/*
 * GET request for the list of PhotoTaskResult belonging to one visit, named by visitId in the
 * route.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;
using System.Collections.Generic;

namespace AppApi.ServiceModel.Requests
{
    [Route("/visits/{visitId}/taskresults/photo/", "GET")]
    public class GetPhotoTaskResults : IReturn<IList<PhotoTaskResult>>
    {
        public GetPhotoTaskResults()
        {
        }

        /// <summary>
        /// Fills the single route value; it is not checked.
        /// </summary>
        public GetPhotoTaskResults(string visitId)
        {
            this.visitId = visitId;
        }

        public string visitId { get; set; }
    }
}
