/*
 * One photo category of a PhotoTask; maxPhotos and longSidePixels are nullable, so null means no
 * value was given.
 */
using ServiceStack;

namespace AppApi.ServiceModel.Responses
{
    public class PhotoCategory
    {
        public string categoryId { get; set; }
        public string categoryName { get; set; }
        public short? maxPhotos { get; set; }
        public bool isMandatory { get; set; }
        public short? longSidePixels { get; set; }
    }
}
