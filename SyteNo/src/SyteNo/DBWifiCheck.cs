/*
 * SQLite row holding an isWifi flag for one visit id, keyed by an auto-assigned integer.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ServiceStack;
using SQLite;

namespace SyteNo
{
    class DBWifiCheck
    {
        [PrimaryKey, AutoIncrement]
        public int dbWifiId { get; set; }
        public string dbVisitId { get; set; }
        public bool isWifi { get; set; }
    }
}
