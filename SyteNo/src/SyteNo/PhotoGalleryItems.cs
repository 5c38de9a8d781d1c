/*
 * Holds two photo ids and paths, their category id and name, and a photo count for one gallery
 * item.
 */
namespace SyteNo
{
    public class PhotoGalleryItems
    {
        public string photoIdFirst { get; set; }
        public string photoIdSecond { get; set; }
        public string categoryId { get; set; }
        public string categoryName { get; set; }
        public string photoFirstPath { get; set; }
        public string photoSecondPath { get; set; }
        public int photoCount { get; set; }
    }
}
