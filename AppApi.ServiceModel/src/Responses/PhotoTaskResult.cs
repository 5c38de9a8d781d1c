using System.Collections.Generic;
using ServiceStack;

namespace AppApi.ServiceModel.Responses
{
    public class PhotoTaskResult : TaskResult
    {
        public PhotoTaskResult()
        {
            // Adding a Photo equal to one already present is silently ignored.
            photoList = new HashSet<Photo>();
        }

        /// <summary>
        /// Nothing here ties this flag to noPhotoReason being set.
        /// </summary>
        public bool photosImpossible { get; set; }
        /// <summary>
        /// Plain string, not a NoPhotoReason object.
        /// </summary>
        public string noPhotoReason { get; set; }
        /// <summary>
        /// The Photos of this PhotoTaskResult. 
        ///
        /// Holds all Photos for this PhotoTaskResult, irrespective if they have been already uploaded to the server 
        /// or not. 
        /// 
        /// </summary>
        public HashSet<Photo> photoList { get; private set; }
    }
}
