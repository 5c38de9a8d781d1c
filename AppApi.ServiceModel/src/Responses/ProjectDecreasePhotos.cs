/*
 * Reply to the project photos query: the projectID plus one Boolean decreasePhotos flag.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class ProjectDecreasePhotos
    {
        public string projectID { get; set; }
        public Boolean decreasePhotos { get; set; }
    }
}
