/*
 * Holds process-wide static state that screens share: the service URL, the current project, task,
 * visit and store selections, and a lazily opened SQLite connection whose file name comes from the
 * user ID. Calling setDBName before the first db access fixes the file. Calling reloadDbPath drops
 * the cached connection so that the next db access opens the file at the newly computed path. The
 * uploader is likewise created on first access and then reused.
 */
using SQLite;
using SyteNo.Classfiles.SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using SyteNo;
using Shared;
using SyteNo.Classfiles;
using Android.OS;
using Android.Telephony;
using Android.Content;
using ServiceStack.ServiceClient.Web;
using ServiceStack.Common.Web;
using ServiceStack.ServiceInterface;

namespace SyteNo
{
    public class Constants
    {
        public static string WebServiceUrl = "https://service.example/tasappapi";
        public static String jobId = "9";
        public static string cameraOption = "";
        public static bool isCheckboxChecked = false;
        public static string DBName { get; set; }
        public static string dbPath { get; set; }
        public static string projectId;
        public static string taskId;
        public static string visitId;
        public static string storeId;


        /// <summary>
        /// Derives a per-user file name and recomputes the path. For example, user "42" gives
        /// "42_test_TME.db" in the personal folder.
        /// </summary>
        public static void setDBName(string userID)
        {
            DBName = userID + "_test_TME.db";
            reloadDbPath();
        }

        public static void reloadDbPath()
        {
            // Clearing the cached connection makes the db getter open a fresh one at the new path.
            // Without this, callers would keep using the previous user's file.
            _db = null;
            dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), DBName);
        }

        public static string photoPath
        {
            get
            {
                return System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).Path, "LanvidorPictures");
            }
        }
        public static string categoryId;

        private static SQLiteConnection _db;
        public static List<int> photoGalleryImageList = new List<int>();
        private static Uploader _uploader = null;

        /// <summary>
        /// Opens the connection once and caches it in _db. If no path was computed yet, it builds
        /// one from DBName, so DBName must already be set; Path.Combine throws on a null part.
        /// </summary>
        public static SQLiteConnection db
        {
            get
            {
                if (_db == null)
                {
                    if(dbPath == null || dbPath == "")
                    {
                        dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), DBName);
                    }
                    // FullMutex opens the connection in serialized mode, so this one shared
                    // instance can be used from several threads.
                    _db = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false);
                }
                    return _db;
            }
        }

        public static Shared.Uploader uploader
        {
            get
            {
                if (_uploader == null)
                {
                    _uploader = new Shared.Uploader();
                }
                return _uploader;
            }
        }
    }
    /// <summary>
    /// SQLite row type linking a task to a job and a project. SQLite assigns jobTaskId on insert.
    /// </summary>
    class DBJobTasks
    {
        [PrimaryKey, AutoIncrement]
        public int jobTaskId { get; set; }
        public string taskId { get; set; }
        public string jobId { get; set; }
        public string projectId { get; set; }
    }
}
