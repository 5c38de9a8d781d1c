/*
 * Static helpers over Android services: reading an image's pixel dimensions without loading its
 * pixels, classifying the active network as none, WiFi or mobile, and reading and writing string
 * values in the app's default shared preferences. Each call fetches its service or preferences
 * from the application context again, so nothing is cached between calls. The uploader uses the
 * network check to gate transfers and the preferences to read stored credentials.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Net;
using SQLite;
using Android.Media;
using Android.Preferences;
using Java.Net;
using Java.IO;
using Android.App;

namespace Shared {

    public class ImageSize {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class AppUser {
        public String username {get;private set;}
        public String password {get;private set;}
    }

    /// <summary>
    /// Tools provides some static supporting functions
    /// </summary>
    public static class Tools {

        /// <summary>
        /// extracts size of image
        /// </summary>
        /// <returns>ImageSize object, w, h in px</returns>
        public static ImageSize GetImageSize(String filepath) {
            ImageSize s = new ImageSize ();
            Java.IO.File file = new Java.IO.File (filepath);

            // InJustDecodeBounds makes DecodeFile read only the image header and fill OutWidth and
            // OutHeight instead of allocating a bitmap, so large photos can be measured cheaply.
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(file.Path, options);

            s.Width = options.OutWidth;
            s.Height = options.OutHeight;

            return s;
        }

        /// <summary>
        /// Flag for connectivity 
        /// </summary>
        public static ConnectionType GetConnectionInfo() {
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

            // With no active network, or one that is not connected, the result is None before WiFi
            // is looked at.
            if ((activeConnection == null) || (!activeConnection.IsConnected))
                return ConnectionType.None;

            // Any connected network other than WiFi is reported as Mobile.
            NetworkInfo wifiInfo = connectivityManager.GetNetworkInfo(ConnectivityType.Wifi);
            if (wifiInfo.GetState() == NetworkInfo.State.Connected)
                return ConnectionType.WiFi;
            else
                return ConnectionType.Mobile;
        }

        public static class Preferences {
            public static bool HasKey(String key) {
                using (var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context)) {
                    return prefs.Contains (key);
                }
            }
            public static string ReadKey(String key) {
                using (var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context)) {
                    // A missing key reads as an empty string, so callers can only tell missing
                    // from empty by calling HasKey.
                    return prefs.GetString(key, "");
                }
            }

            public static void WriteKey(String key, String value) {
                using (var prefs = PreferenceManager.GetDefaultSharedPreferences(Application.Context)) {
                    using (var prefsEditor = prefs.Edit ()) {
                        prefsEditor.PutString (key, value);
                        // Commit writes the value synchronously before the editor and preferences
                        // are disposed.
                        prefsEditor.Commit ();
                    }
                }
            }
        }

    }
}
