/*
 * Request to POST one photo of a photo task result, answered with a Photo; visitId, taskId and
 * photoGuid fill the route template.
 */
using AppApi.ServiceModel.Responses;
using ServiceStack;
using ServiceStack.ServiceHost;
using System;

namespace AppApi.ServiceModel.Requests
{
    [Route("/visits/{visitId}/taskresults/photo/{taskId}/{photoGuid}/", "POST")]
    public class AddPhoto : IReturn<Photo>
    {
        public AddPhoto()
        {
        }

        public AddPhoto(PhotoTaskResult ptr, Guid _photoGuid)
        {
            visitId = ptr.visitId;
            taskId = ptr.taskId;
            photoGuid = _photoGuid;
        }

        public Guid photoGuid { get; set; }
        public string visitId { get; set; }
        public string taskId { get; set; }

        /// <summary>
        /// Utility Method to unify UploadUrl accross Dot-Net and Mono Clients
        /// </summary>
        /// <returns>the Url a photo should be uploaded to</returns>
        public string PhotoUploadUrl()
        {
            // Returns null unless visitId, taskId and a non-empty guid are all set; the "N" format
            // writes the guid as 32 hex digits without hyphens, and the path lacks the route's
            // leading slash.
            if ((!string.IsNullOrEmpty(visitId) && !string.IsNullOrEmpty(taskId)) && !photoGuid.Equals(Guid.Empty))
                return string.Format("visits/{0}/taskresults/photo/{1}/{2}/", visitId, taskId, photoGuid.ToString("N"));

            return null;
        }
    }
}
