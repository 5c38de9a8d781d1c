using System;

namespace Shared
{
	public enum ConnectionType
	{
		None,
		WiFi,
		Mobile
	}

	public enum OperationState
	{
		Idle,
		Starting,
		Running,
		Completed,
		Canceled
	}

	/// <summary>
	/// settings of an upload: which connection may be used, time-outs of the requests
	/// </summary>
	public class UploadSettings
	{
		/// <summary>
		/// WiFiOnly cancels the whole upload on a mobile connection. WiFiPhotos only skips photo
		/// requests there. AnyConnection allows both.
		/// </summary>
		public enum Options
		{
			AnyConnection,
			WiFiOnly,
			WiFiPhotos
		}

		public Options ConnectionOption { get; set; }

		public TimeSpan SmallTimeOut
		{
			get { return TimeSpan.FromSeconds(30); }
		}

		public TimeSpan MediumTimeOut
		{
			get { return TimeSpan.FromSeconds(90); }
		}
	}
}
