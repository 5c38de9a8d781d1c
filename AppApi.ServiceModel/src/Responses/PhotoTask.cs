/*
 * BaseTask of type "photo" carrying its photo categories and no-photo reasons.
 */
using System.Collections.Generic;

namespace AppApi.ServiceModel.Responses
{
    public class PhotoTask : BaseTask
    {
        /// <summary>
        /// Both lists start empty and their setters are private, so callers fill them in place.
        /// </summary>
        public PhotoTask() : base("photo")
        {
            photoCategories = new List<PhotoCategory>();
            noPhotoReasons = new List<NoPhotoReason>();
        }

        public IList<PhotoCategory> photoCategories { get; private set; }
        public IList<NoPhotoReason> noPhotoReasons { get; private set; }
    }
}
