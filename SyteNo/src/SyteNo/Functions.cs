using System.IO;
using Android.Content;
using Android.Net;
using Android.Views;

namespace SyteNo
{
    /// <summary>
    /// helpers of the screens
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// layout parameters that size the view to the given share of the screen ("width" or "height")
        /// </summary>
        public static ViewGroup.LayoutParams getNewLayoutParams(View view, double share, string dimension)
        {
            // the view must already have layout parameters, because these are changed in place and
            // returned rather than newly made.
            var metrics = view.Context.Resources.DisplayMetrics;
            var layoutParams = view.LayoutParameters;
            // any dimension other than "width" sets the height. For example, share 0.19 of a
            // 1080-pixel width gives 205 pixels, since the cast drops the fraction of 205.2.
            if (dimension == "width")
            {
                layoutParams.Width = (int)(metrics.WidthPixels * share);
            }
            else
            {
                layoutParams.Height = (int)(metrics.HeightPixels * share);
            }
            return layoutParams;
        }

        /// <summary>
        /// true if there is an internet connection of any kind
        /// </summary>
        public static bool CheckInternetState(Context context)
        {
            var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            // with no active network the info is null, which counts as not connected.
            return activeConnection != null && activeConnection.IsConnected;
        }

        /// <summary>
        /// the photo folder, made when missing
        /// </summary>
        public static string getFileDir()
        {
            // CreateDirectory does nothing if the folder already exists, so every call returns the
            // same path.
            Directory.CreateDirectory(Constants.photoPath);
            return Constants.photoPath;
        }
    }
}
