using ServiceStack;

namespace AppApi.ServiceModel.Responses
{
	/// <summary>
	/// The class contains a mapping between a photo task and the photo categories that should not be visualized
	/// for that task on the device.
	/// </summary>
	public class PhotoCatHide 
	{
        public string taskID { get; set; }
		public string fotoCatID { get; set; }
		/// <summary>
		/// Holds the visibility flag for one pair of task and photo category.
		/// </summary>
		public bool showCat { get; set; }
	}
}
