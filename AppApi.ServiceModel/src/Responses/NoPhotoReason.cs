/*
 * Pairs a reason id with its text; PhotoTask carries a list of these.
 */
using ServiceStack;

namespace AppApi.ServiceModel.Responses
{
    public class NoPhotoReason
    {
        public string reasonId { get; set; }
        public string reasonText { get; set; }
    }
}
