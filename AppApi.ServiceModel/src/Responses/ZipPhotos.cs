/*
 * Record keyed by user and creation time and built like Backup. The constructor stamps
 * DateTime.Now, zipPhotosId formats both values into one string, and Equals and GetHashCode
 * compare that id.
 */
using System;

namespace AppApi.ServiceModel.Responses
{
    public class ZipPhotos
    {
        public string userId { get; set; }
        public DateTime zipPhotosDate { get; set; }

        public ZipPhotos(string userId)
        {
            this.userId = userId;
            this.zipPhotosDate = DateTime.Now;
        }

        public string zipPhotosId()
        {
            // The id is userId, an underscore and the time as yyyyMMdd_HHmmss, so two instances
            // for one user in the same second are equal.
            return string.Format("{0}_{1:yyyyMMdd_HHmmss}", userId, this.zipPhotosDate);
        }
        public override bool Equals(object obj)
        {
            return ((ZipPhotos)obj).zipPhotosId().Equals(this.zipPhotosId());
        }

        public override int GetHashCode()
        {
            return zipPhotosId().GetHashCode();
        }
    }
}
