/*
 * Metadata for one photo, identified by photoGuid. Equals and GetHashCode use only that guid, so a
 * HashSet of Photo keeps one entry per guid whatever the other fields hold.
 */
using System;
using ServiceStack;

namespace AppApi.ServiceModel.Responses
{
    public class Photo // Not derived from BaseEntity because it needs customized behaviour
    {
        public Photo()
        {
            photoSentDate = null;
        }
        public Guid photoGuid { get; set; }
        public string categoryId { get; set; }
        public int longSidePixels { get; set; }
        public int shortSidePixels { get; set; }

        private string _fileExtension;
        public string fileExtension
        {
            get { return _fileExtension; }
            set
            {
                // Strips every dot, so ".jpg" is stored as "jpg"; null or empty becomes an empty
                // string, so the getter returns null only before any assignment.
                if (!String.IsNullOrEmpty(value))
                    _fileExtension = value.Replace(".", string.Empty);
                else
                    _fileExtension = string.Empty;
            }
        }

        public DateTime? photoSentDate { get; set; }

        /// <summary>
        /// True once a send date is set; the constructor leaves it null.
        /// </summary>
        public bool PhotoSent()
        {
            return photoSentDate.HasValue;
        }

        public override int GetHashCode()
        {
            return photoGuid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            if (obj == null)
                return false;

            if (obj.GetType() != GetType())
                return false;

            return ((Photo)obj).photoGuid == photoGuid;
        }
    }
}
