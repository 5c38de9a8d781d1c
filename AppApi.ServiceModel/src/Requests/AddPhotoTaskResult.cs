/*
 * Request to POST a new PhotoTaskResult for a visit, answered with a PhotoTaskResult.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;

namespace AppApi.ServiceModel.Requests
{
    [Route("/visits/{visitId}/taskresults/photo/", "POST")]
    public class AddPhotoTaskResult : IReturn<PhotoTaskResult>
    {
        public AddPhotoTaskResult()
        {
        }

        /// <summary>
        /// Copies visitId out of the result so it fills the route; a null result throws here.
        /// </summary>
        public AddPhotoTaskResult(PhotoTaskResult resultToAdd)
        {
            result = resultToAdd;
            visitId = resultToAdd.visitId;
        }

        public string visitId { get; set; }

        public PhotoTaskResult result { get; set; }
    }
}
