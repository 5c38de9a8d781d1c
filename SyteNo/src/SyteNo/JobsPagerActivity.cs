/*
 * Shows a project's jobs in a five-page ViewPager, whose page is picked by swiping or by five
 * header buttons, with a collapsible filter panel for store text and a date range. Filter values
 * and the chosen tab are saved in default shared preferences. CheckFilterValues restores them in
 * OnCreate and OnResume, rebuilds lstdbAllJobs through GetAllJobsFromDB and hands that list to a
 * new MyPagerAdapter. The is* flags record the active tab for the search and clear handlers.
 * Button clicks and ChangeTabSelection keep those flags in step. OnResume relaunches the activity
 * unless the intent carries the "Already Created" action that OnCreate sets. Without stored
 * credentials the screen forwards to LoginActivity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using SyteNo;
using System.Collections.Generic;
using System.Threading;
using Android.Preferences;
using SyteNo.Classfiles.SQLite;
using SyteNo.Classfiles.Project;
using System.Linq;
using SQLite;
using SyteNo.Classfiles;
using Android.Graphics;
using ServiceStack.Common.Web;
using ServiceStack.ServiceInterface;
using SyteNo.Classfiles.Controller;

namespace SyteNo
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself instead of being recreated,
    /// and it is locked to portrait.
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class JobsPagerActivity : FragmentActivity
    {
        List<DBJob> lstdbAllJobs;
        /// <summary>
        /// Static, so the value outlives a single instance. Values 1 to 5 stand for Alle, Offen,
        /// Inbear, Nb and Erledigt, one above the matching pager index. Only the button handlers
        /// set it; swiping does not.
        /// </summary>
        public static int tabCounter = 1;
        MyPagerAdapter pageAdapter;
        ViewPager pager;
        ImageButton imgsearch, imgjobhead, btnClearSearch;
        bool isStartDate = false;
        /// <summary>
        /// The button handlers and ChangeTabSelection set one of these flags and clear the rest.
        /// The search and clear handlers read them to choose which page to return to.
        /// </summary>
        bool isAll = false, isOffen = false, isInBear = false, isNB = false, isErledigt = false;
        String projectId;
        Button btnAlle, btnOffen, btnInbear, btnNb, btnErledigt;
        LinearLayout linearJobFragments;
        ImageButton btnCalStart, btnCalEnd;
        EditText txtStartDate, txtEndDate, edtxtmarkt;
        ImageView imgArrow;


        DateTime date;
        private const int DATE_DIALOG_ID = 0;
        /// <summary>
        /// A null value means no bound was picked. These values are persisted through ToString in
        /// the search handler.
        /// </summary>
        DateTime? startDateStatic, endDateStatic;
        bool checkVal = false;
        RelativeLayout relJobHead;
        LinearLayout lstJobsLayout;
        public GestureDetector gesturedetector;
        /// <summary>
        /// Held during the visit upload in CheckVisitUploaded so that the screen stays on while the
        /// work runs.
        /// </summary>
        private Android.OS.PowerManager.WakeLock _wakeLock;
        private string ProjectId { get; set; }

        /// <summary>
        /// Reads the project, checks the stored login, binds every view, restores saved filters and
        /// wires all click handlers. The order matters because CheckFilterValues writes into views
        /// and into the pager, so those must be bound first.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                var pm = (PowerManager)GetSystemService(Context.PowerService);
                _wakeLock = pm.NewWakeLock(WakeLockFlags.ScreenDim | WakeLockFlags.AcquireCausesWakeup, "Lanvidor");
                if (string.IsNullOrEmpty(ProjectId))
                {
                    // Falls back to an empty string so the later queries and the relaunch in
                    // OnResume never pass null for the project.
                    ProjectId = Intent.GetStringExtra("ProjectId") ?? "";
                }
                base.OnCreate(bundle);
                SetContentView(Resource.Layout.JobsPagerLayout);
                ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                string userName = prefs.GetString("userName", "");
                string userPass = prefs.GetString("password", "");
                // If either stored credential is missing, the screen goes to login and this
                // activity finishes. The return skips the rest of setup, so no views or handlers
                // are bound.
                if (userName == "" || userPass == "")
                {
                    var intent = new Intent(this, typeof(LoginActivity));
                    StartActivity(intent);
                    this.Finish();
                    return;
                }

                Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                linearJobFragments = (LinearLayout)FindViewById(Resource.Id.linearJobFragments);
                relJobHead = (RelativeLayout)FindViewById(Resource.Id.relJobHead);
                edtxtmarkt = FindViewById<EditText>(Resource.Id.edtxtmarkt);
                btnAlle = FindViewById<Button>(Resource.Id.btnAlle);
                btnOffen = FindViewById<Button>(Resource.Id.btnOffen);
                btnInbear = FindViewById<Button>(Resource.Id.btnInbear);
                btnNb = FindViewById<Button>(Resource.Id.btnNb);
                btnErledigt = FindViewById<Button>(Resource.Id.btnErledigt);

                imgjobhead = FindViewById<ImageButton>(Resource.Id.imgjobhead);
                btnCalStart = FindViewById<ImageButton>(Resource.Id.btnCalStart);
                btnCalEnd = FindViewById<ImageButton>(Resource.Id.btnCalEnd);
                txtStartDate = FindViewById<EditText>(Resource.Id.txtStartDate);
                txtEndDate = FindViewById<EditText>(Resource.Id.txtEndDate);
                lstJobsLayout = FindViewById<LinearLayout>(Resource.Id.lstJobsLayout);


                imgsearch = FindViewById<ImageButton>(Resource.Id.imgsearch);
                imgArrow = FindViewById<ImageView>(Resource.Id.imgArrow);
                btnClearSearch = FindViewById<ImageButton>(Resource.Id.btnClearSearch);
                setButtonMargins();
                // Toggles the filter panel and flips the arrow. mActive false means the down arrow
                // is showing; each click swaps both the arrow and the flag.
                relJobHead.Click += delegate
                {
                    if (linearJobFragments.IsShown)
                        linearJobFragments.Visibility = ViewStates.Gone;
                    else
                        linearJobFragments.Visibility = ViewStates.Visible;
                    if (mActive)
                    {
                        imgArrow.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.DownArrow));
                        mActive = false;
                    }
                    else
                    {
                        imgArrow.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.UpArrow));
                        mActive = true;
                    }
                };

                // This field is what the queries and every MyPagerAdapter built below receive.
                projectId = ProjectId;
                pager = FindViewById<ViewPager>(Resource.Id.pager);

                // Restores saved filters and the saved tab, then builds the first adapter. It runs
                // before the PageSelected handler is attached, so its page changes do not go
                // through ChangeTabSelection.
                CheckFilterValues();

                // Moves back to the first page after any tab CheckFilterValues restored. Together
                // with the Alle highlight set further down, this makes the screen start on the
                // first tab.
                pager.SetCurrentItem(0, true);
                // Keeps button highlighting and the is* flags in step with swipes. The delegate is
                // async but awaits nothing.
                this.pager.PageSelected += async delegate (object sender, ViewPager.PageSelectedEventArgs e)
                {
                    ChangeTabSelection(e.Position);
                };

                // Marks this intent so that the next OnResume treats the instance as freshly
                // created and does not relaunch it.
                this.Intent.SetAction("Already Created");
                imgjobhead.Click += delegate
                {
                    var intent = new Intent(this, typeof(ProjectsActivity));
                    StartActivity(intent);
                    this.Finish();
                };

                // Every tab button follows the same steps. It sets tabCounter, highlights itself,
                // sets its flag and clears the others, saves its key under "filterSelectedTab",
                // then moves the pager. The saved keys must match the strings CheckFilterValues
                // compares against.
                btnAlle.Click += delegate
                {
                    tabCounter = 1;
                    ResetButtons();
                    btnAlle.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnAlle");
                    isAll = true;
                    isOffen = false;
                    isNB = false;
                    isErledigt = false;
                    isInBear = false;
                    // Refills lstdbAllJobs from the current filter fields. The pager's adapter is
                    // left as it is here.
                    GetAllJobsFromDB();

                    ISharedPreferencesEditor _editor = prefs.Edit();
                    _editor.PutString("filterSelectedTab", "all");
                    _editor.Commit();

                    pager.SetCurrentItem(0, true);
                };

                btnOffen.Click += delegate
                {
                    tabCounter = 2;
                    ResetButtons();
                    btnOffen.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnOffen");
                    isOffen = true;
                    isAll = false;
                    isNB = false;
                    isErledigt = false;
                    isInBear = false;

                    ISharedPreferencesEditor _editor = prefs.Edit();
                    _editor.PutString("filterSelectedTab", "offen");
                    _editor.Commit();

                    pager.SetCurrentItem(1, true);
                };

                btnErledigt.Click += delegate
                {
                    tabCounter = 5;
                    ResetButtons();
                    btnErledigt.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnErledigt");
                    isErledigt = true;
                    isAll = false;
                    isOffen = false;
                    isInBear = false;
                    isNB = false;

                    ISharedPreferencesEditor _editor = prefs.Edit();
                    // The stored key "isErledgt" is the exact string CheckFilterValues checks, so
                    // both places must change together.
                    _editor.PutString("filterSelectedTab", "isErledgt");
                    _editor.Commit();

                    pager.SetCurrentItem(4, true);
                };
                btnInbear.Click += delegate
                {
                    tabCounter = 3;
                    ResetButtons();
                    btnInbear.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnInbear");
                    isInBear = true;
                    isAll = false;
                    isOffen = false;
                    isErledigt = false;
                    isNB = false;

                    ISharedPreferencesEditor _editor = prefs.Edit();
                    _editor.PutString("filterSelectedTab", "inProgress");
                    _editor.Commit();

                    pager.SetCurrentItem(2, true);
                };
                btnNb.Click += delegate
                {
                    tabCounter = 4;
                    ResetButtons();
                    btnNb.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnNb");
                    isNB = true;

                    ISharedPreferencesEditor _editor = prefs.Edit();
                    _editor.PutString("filterSelectedTab", "nb");
                    _editor.Commit();

                    isAll = false;
                    isOffen = false;
                    isErledigt = false;
                    isInBear = false;

                    pager.SetCurrentItem(3, true);
                };

                // Starts the button row with Alle highlighted, matching the first page selected
                // above.
                ResetButtons();
                btnAlle.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                setTextColors("btnAlle");
                btnCalStart.Click += delegate
                {
                    StartDateCalendar();
                };
                // The date picker opens on this date. It starts as today and later holds the last
                // date picked.
                date = DateTime.Today;
                btnCalEnd.Click += delegate
                {
                    EndDateCalendar();
                };

                // Clears the text and date fields, their backing values and the four saved
                // preference keys. It then rebuilds the adapter with the unfiltered job list and
                // returns to the page of the current tab flag. When no flag is set, it returns to
                // page 0.
                btnClearSearch.Click += delegate
                {
                    txtStartDate.Text = "";
                    startDateStatic = null;
                    txtEndDate.Text = "";
                    endDateStatic = null;
                    edtxtmarkt.Text = "";
                    ISharedPreferencesEditor filterPrefs = prefs.Edit();
                    filterPrefs.PutString("filterText", "");
                    filterPrefs.PutString("filterStart", "");
                    filterPrefs.PutString("filterEnd", "");
                    filterPrefs.PutString("filterSelectedTab", "");

                    // Detaches the old adapter before a new one is built from the fresh list.
                    // CheckFilterValues uses the same sequence.
                    pager.Adapter = null;

                    GetAllJobsFromDB();
                    pageAdapter = new MyPagerAdapter(SupportFragmentManager, lstdbAllJobs, projectId);
                    pager.Adapter = pageAdapter;
                    pager.Adapter.NotifyDataSetChanged();

                    filterPrefs.Commit();

                    if (isAll)
                    {
                        pager.SetCurrentItem(0, true);
                    }
                    else if (isOffen)
                    {
                        pager.SetCurrentItem(1, true);
                    }
                    else if (isInBear)
                    {
                        pager.SetCurrentItem(2, true);
                    }
                    else if (isNB)
                    {
                        pager.SetCurrentItem(3, true);
                    }
                    else if (isErledigt)
                    {
                        pager.SetCurrentItem(4, true);
                    }
                    else
                    {
                        pager.SetCurrentItem(0, true);
                    }
                };

                // Saves the current filters, requeries, replaces the adapter and returns to the
                // active tab's page, saving that tab's key too. A null date is saved as an empty
                // string, because Nullable ToString returns "" without a value. CheckFilterValues
                // then treats that as no bound.
                imgsearch.Click += delegate
                {
                    ISharedPreferencesEditor filterPrefs = prefs.Edit();
                    filterPrefs.PutString("filterText", edtxtmarkt.Text);
                    // Dates are saved with the current culture's ToString and read back with
                    // Convert.ToDateTime under that same culture.
                    filterPrefs.PutString("filterStart", startDateStatic.ToString());
                    filterPrefs.PutString("filterEnd", endDateStatic.ToString());

                    GetAllJobsFromDB();
                    pager.Invalidate();
                    pageAdapter = new MyPagerAdapter(SupportFragmentManager, lstdbAllJobs, projectId);
                    pager.Adapter = pageAdapter;
                    pager.Adapter.NotifyDataSetChanged();
                    pager.SetCurrentItem(0, true);
                    filterPrefs.Commit();
                    // The trim happens after the query and after filterText was saved. So for this
                    // search, leading or trailing spaces are still part of the LIKE pattern and
                    // the stored text.
                    edtxtmarkt.Text = edtxtmarkt.Text.Trim();

                    if (isAll)
                    {
                        filterPrefs.PutString("filterSelectedTab", "all");
                        filterPrefs.Commit();
                        pager.SetCurrentItem(0, true);
                    }
                    else if (isOffen)
                    {
                        filterPrefs.PutString("filterSelectedTab", "offen");
                        filterPrefs.Commit();
                        pager.SetCurrentItem(1, true);
                    }
                    else if (isInBear)
                    {
                        filterPrefs.PutString("filterSelectedTab", "inProgress");
                        filterPrefs.Commit();
                        pager.SetCurrentItem(2, true);
                    }
                    else if (isNB)
                    {
                        filterPrefs.PutString("filterSelectedTab", "nb");
                        filterPrefs.Commit();
                        pager.SetCurrentItem(3, true);
                    }
                    else if (isErledigt)
                    {
                        filterPrefs.PutString("filterSelectedTab", "isErledgt");
                        filterPrefs.Commit();
                        pager.SetCurrentItem(4, true);
                    }
                    else
                    {
                        filterPrefs.PutString("filterSelectedTab", "all");
                        filterPrefs.Commit();
                        pager.SetCurrentItem(0, true);
                    }

                };
                // Starts the panel animation and sets the arrow to down with mActive false, the
                // state the header click handler expects.
                ExpandCollapseAnimation ex = new ExpandCollapseAnimation(linearJobFragments, 100, 0);
                imgArrow.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.DownArrow));
                linearJobFragments.StartAnimation(ex);
                mActive = false;
            }
            catch (Exception e)
            {
                // Any exception during setup shows its message as a toast. The activity stays open
                // with whichever views and handlers were bound before the failure.
                Toast.MakeText(this, string.Format("{0}", e.Message), ToastLength.Long).Show();
            }
        }


        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Measures the button row. It then gives each of the five tab buttons new layout params
        /// from Functions.getNewLayoutParams with the factor 0.19 for "width".
        /// </summary>
        private void setButtonMargins()
        {
            View view = FindViewById<RelativeLayout>(Resource.Id.linearbtns);
            view.Measure(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
            int viewwidth = view.MeasuredWidth;
            int allbtnWidth = viewwidth / 5;
            int margin = (viewwidth - 20 - (allbtnWidth * 5)) / 4;
            var scale = Resources.DisplayMetrics.Density;

            Button[] allButtons = { btnAlle, btnOffen, btnInbear, btnNb, btnErledigt };
            // The loop counts from 1, so each button is read at index i - 1.
            for (int i = 1; i <= allButtons.Length; i++)
            {
                allButtons[i - 1].LayoutParameters = Functions.getNewLayoutParams(allButtons[i - 1], 0.19, "width");
            }

        }

        /// <summary>
        /// Maps pager pages 0 to 4 onto the five buttons in the order Alle, Offen, Inbear, Nb,
        /// Erledigt. Any other index leaves every button reset and the flags unchanged.
        /// </summary>
        public void ChangeTabSelection(int currentItem)
        {
            ResetButtons();
            if (currentItem == 0)
            {
                btnAlle.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                setTextColors("btnAlle");
                isAll = true;
                isOffen = false;
                isNB = false;
                isErledigt = false;
                isInBear = false;
            }
            else if (currentItem == 1)
            {
                btnOffen.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                setTextColors("btnOffen");
                isAll = false;
                isOffen = true;
                isNB = false;
                isErledigt = false;
                isInBear = false;
            }
            else if (currentItem == 2)
            {
                btnInbear.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                setTextColors("btnInbear");
                isAll = false;
                isOffen = false;
                isNB = false;
                isErledigt = false;
                isInBear = true;
            }
            else if (currentItem == 3)
            {
                btnNb.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                setTextColors("btnNb");
                isAll = false;
                isOffen = false;
                isNB = true;
                isErledigt = false;
                isInBear = false;
            }
            else if (currentItem == 4)
            {
                btnErledigt.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                setTextColors("btnErledigt");
                isAll = false;
                isOffen = false;
                isNB = false;
                isErledigt = true;
                isInBear = false;
            }
        }


        /// <summary>
        /// Collects visits marked final but not yet uploaded. If there are any, it shows a progress
        /// dialog, holds the wake lock and sends them on a thread-pool thread. The finally block
        /// releases the lock and dismisses the dialog on the UI thread even when a send throws.
        /// </summary>
        public void CheckVisitUploaded()
        {
            var _db = Constants.db;
            List<DBVisit> lstDbVisits = _db.Query<DBVisit>("select * from DBVisit where isVisitTaskUploaded=0 and isFinal=1");
            if (lstDbVisits.Count > 0)
            {
                var dialog = ProgressDialog.Show(this, "", "Besuche werden gesendet... Bitte warten!", true);
                dialog.Show();
                _wakeLock.Acquire();
                ThreadPool.QueueUserWorkItem(o =>
                 {
                     try
                     {
                         foreach (DBVisit dbVisit in lstDbVisits)
                         {
                             // A visit without a visitId first goes through AddNewVisit, then
                             // FinalizeVisit. Both calls receive the local dbVisitId.
                             if (!string.IsNullOrEmpty(dbVisit.visitId))
                             {
                                 Shared.LanvidorUpdateService.FinalizeVisit(dbVisit.dbVisitId.ToString(), dbVisit.jobId);
                             }
                             else
                             {
                                 Shared.LanvidorUpdateService.AddNewVisit(dbVisit.dbVisitId);
                                 Shared.LanvidorUpdateService.FinalizeVisit(dbVisit.dbVisitId.ToString(), dbVisit.jobId);
                             }

                         }
                     }
                     finally
                     {
                         _wakeLock.Release();

                         RunOnUiThread(() =>
                         {
                             dialog.Dismiss();
                         });
                     }
                 });
            }
        }

        /// <summary>
        /// Relaunch cycle: OnCreate sets "Already Created", and the first OnResume sees it and
        /// clears it. Any later resume finds a null action, starts a new instance with the same
        /// ProjectId and finishes this one. The new instance's OnCreate sets the marker again.
        /// Finish does not return early, so CheckFilterValues still runs on this instance.
        /// </summary>
        protected override void OnResume()
        {
            mActive = false;

            String action = Intent.Action;
            if (string.IsNullOrEmpty(ProjectId))
            {
                ProjectId = Intent.GetStringExtra("ProjectId") ?? "";
            }

            if ((action == null || !action.Equals("Already Created")))
            {
                Intent i = new Intent(this, typeof(JobsPagerActivity));
                i.PutExtra("ProjectId", ProjectId);
                StartActivity(i);
                Finish();
            }
            else
            {
                this.Intent.SetAction(null);
            }
            base.OnResume();
            CheckFilterValues();
        }

        /// <summary>
        /// Both calendar buttons share one dialog id, and isStartDate decides which field OnDateSet
        /// fills. The flag is set before the user can confirm, because the dialog is shown
        /// asynchronously.
        /// </summary>
        private void StartDateCalendar()
        {
            ShowDialog(DATE_DIALOG_ID);
            isStartDate = true;
        }

        private void EndDateCalendar()
        {
            ShowDialog(DATE_DIALOG_ID);
            isStartDate = false;
        }

        /// <summary>
        /// Adds the current time of day to the picked date. For example, 05.03 picked at 14:20
        /// gives 05.03 14:20. Picking a start clears the end text field but not endDateStatic.
        /// GetAllJobsFromDB needs both text fields, so the date filter is off until an end date is
        /// picked. An end date earlier than the start shows an alert and keeps the previous end
        /// date.
        /// </summary>
        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            DateTime datetimeval = e.Date;
            date = datetimeval.Add(DateTime.Now.TimeOfDay);
            if (isStartDate)
            {
                txtStartDate.Text = date.ToString("dd.MM.yyyy");
                startDateStatic = date;
                txtEndDate.Text = "";
            }
            else
            {
                if (!string.IsNullOrEmpty(txtStartDate.Text) && startDateStatic != null)
                {
                    if (DateTime.Compare(date, (DateTime)startDateStatic) < 0)
                    {
                        var alertDialog = new AlertDialog.Builder(this).Create();
                        alertDialog.SetTitle("Datum");
                        alertDialog.SetMessage("Das Enddatum muss größer sein als das Startdatum.");
                        alertDialog.SetButton("Ok", (s, ev) =>
                        {
                        });
                        alertDialog.Show();
                        return;
                    }
                    else
                    {
                        txtEndDate.Text = date.ToString("dd.MM.yyyy");
                        endDateStatic = date;
                    }
                }
                else
                {
                    txtEndDate.Text = date.ToString("dd.MM.yyyy");
                    endDateStatic = date;
                }
            }
        }

        /// <summary>
        /// Android creates a managed dialog once per id and reuses it, so the picker's starting
        /// date comes from date at its first showing. DatePickerDialog months are zero-based, so
        /// March (month 3) is passed as 2.
        /// </summary>
        protected override Dialog OnCreateDialog(int id)
        {
            if (id == DATE_DIALOG_ID)
            {
                DatePickerDialog datepickerdialog = new DatePickerDialog(this, OnDateSet, date.Year, date.Month - 1, date.Day);
                datepickerdialog.SetTitle("Datum festlegen");
                // The dialog itself serves as the click listener, so pressing this button reports
                // the date through OnDateSet.
                datepickerdialog.SetButton("Anwenden", datepickerdialog);
                return datepickerdialog;
            }
            return null;
        }

        /// <summary>
        /// Sets every tab button to flat grey (241, 241, 241). Callers then give the chosen button
        /// its highlight drawable.
        /// </summary>
        public void ResetButtons()
        {
            btnAlle.SetBackgroundColor(new Color(241, 241, 241));
            btnOffen.SetBackgroundColor(new Color(241, 241, 241));
            btnErledigt.SetBackgroundColor(new Color(241, 241, 241));
            btnInbear.SetBackgroundColor(new Color(241, 241, 241));
            btnNb.SetBackgroundColor(new Color(241, 241, 241));
        }

        /// <summary>
        /// Text search wraps the input as %text% and matches it against store name, city, store id,
        /// address or zip code. Both queries keep active jobs, plus inactive jobs whose visit is
        /// created but not final, ordered by zip code. The date filter runs in memory only when
        /// both date text fields are filled, and it then needs startDateStatic and endDateStatic to
        /// hold values.
        /// </summary>
        public void GetAllJobsFromDB()
        {
            var _dbFTS = Constants.db;
            List<DBJob> getJobs = new List<DBJob>();
            lstdbAllJobs = new List<DBJob>();
            if (!string.IsNullOrEmpty(edtxtmarkt.Text))
            {
                string name = edtxtmarkt.Text;
                name = "%" + name + "%";
                getJobs.AddRange(_dbFTS.Query<DBJob>("select j.* from DBJob as j INNER JOIN DBStore as s ON j.storeId = s.storeId WHERE projectId=? and s.storeId IN (select s.storeId from DBStore as s where storeName like ? or city like ? or storeId like ? or address like ? or zipCode like ?) AND (j.isActive = 1 OR (j.isActive = 0 AND j.isVisitCreated = 1 AND j.isVisitFinal = 0)) ORDER BY s.zipCode ASC", projectId,name,name,name,name,name).ToList());
            }
            else
            {
                getJobs = _dbFTS.Query<DBJob>("select j.* from DBJob as j INNER JOIN DBStore as s ON j.storeId = s.StoreId WHERE j.projectId=? AND (j.isActive = 1 OR (j.isActive = 0 AND j.isVisitCreated = 1 AND j.isVisitFinal = 0)) ORDER BY s.zipCode ASC", projectId ?? "");
            }
            if (!string.IsNullOrEmpty(txtStartDate.Text) && !string.IsNullOrEmpty(txtEndDate.Text))
            {
                foreach (DBJob dbJob in getJobs)
                {
                    // A job is kept if it starts on or before either bound and ends on or after
                    // either bound. With filter 10.-20., a job running 15.-25. is kept (15 <= 20
                    // and 25 >= 10). A job running 21.-25. is dropped (21 is after both 10 and
                    // 20).
                    if ((dbJob.startDate.Date <= startDateStatic.Value.Date || dbJob.startDate.Date <= endDateStatic.Value.Date) && (dbJob.endDate.Date >= startDateStatic.Value.Date || dbJob.endDate.Date >= endDateStatic.Value.Date))
                    {
                        lstdbAllJobs.Add(dbJob);
                    }
                }
            }
            else
            {
                lstdbAllJobs = getJobs;
            }
            System.Console.WriteLine("Elements found count: {0}", lstdbAllJobs.Count);
        }

        /// <summary>
        /// Reads the saved text, dates and tab. Only non-empty values are written into the fields;
        /// empty ones leave the fields as they are. It then queries, rebuilds the adapter and moves
        /// to the saved tab's page. That tab's flag is set without clearing the others.
        /// </summary>
        public void CheckFilterValues()
        {
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            String filterText = prefs.GetString("filterText", "");
            String filterStart = prefs.GetString("filterStart", "");
            String filterEnd = prefs.GetString("filterEnd", "");

            // An empty string means the date was never saved or was saved from a null date.
            if (filterStart != "")
                startDateStatic = Convert.ToDateTime(filterStart);

            if (filterEnd != "")
                endDateStatic = Convert.ToDateTime(filterEnd);

            string filterSelectedTab = prefs.GetString("filterSelectedTab", "");

            if (filterText != "")
            {
                edtxtmarkt.Text = filterText;
                checkVal = true;
            }
            if (filterStart != "")
            {
                // This cast relies on startDateStatic having just been parsed from the same
                // non-empty string.
                txtStartDate.Text = ((DateTime)this.startDateStatic).ToString("dd.MM.yyyy");
                checkVal = true;
            }
            if (filterEnd != "")
            {
                txtEndDate.Text = ((DateTime)this.endDateStatic).ToString("dd.MM.yyyy");
                checkVal = true;
            }
            GetAllJobsFromDB();

            pager.Adapter = null;
            pageAdapter = new MyPagerAdapter(SupportFragmentManager, lstdbAllJobs, projectId);
            pager.Adapter = pageAdapter;
            pager.Adapter.NotifyDataSetChanged();

            // The pager stays on page 0 when no tab was saved or the saved string matches none of
            // the five keys.
            pager.SetCurrentItem(0, true);

            if (filterSelectedTab != "")
            {
                if (filterSelectedTab == "all")
                {
                    ResetButtons();
                    btnAlle.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnAlle");
                    isAll = true;
                    pager.SetCurrentItem(0, true);
                }
                else if (filterSelectedTab == "offen")
                {
                    ResetButtons();
                    isOffen = true;
                    btnOffen.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnOffen");
                    pager.SetCurrentItem(1, true);
                }
                else if (filterSelectedTab == "nb")
                {
                    ResetButtons();
                    isNB = true;
                    btnNb.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnNb");
                    pager.SetCurrentItem(3, true);
                }
                else if (filterSelectedTab == "isErledgt")
                {
                    ResetButtons();
                    isErledigt = true;
                    btnErledigt.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnErledigt");
                    pager.SetCurrentItem(4, true);
                }
                else if (filterSelectedTab == "inProgress")
                {
                    ResetButtons();
                    isInBear = true;
                    btnInbear.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.HeadOne3));
                    setTextColors("btnInbear");
                    pager.SetCurrentItem(2, true);
                }
            }
        }


        /// <summary>
        /// Tracks the arrow state: false means the down arrow is showing. OnCreate and OnResume
        /// reset it to false.
        /// </summary>
        private bool mActive = true;

        /// <summary>
        /// Goes back to ProjectsActivity and finishes this screen instead of returning through the
        /// back stack.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent(this, typeof(ProjectsActivity));
            StartActivity(intent);
            this.Finish();
        }

        /// <summary>
        /// Sets every button's text to black, then sets the named button's text to white. A name
        /// that matches no button leaves all of them black.
        /// </summary>
        private void setTextColors(String selectedButton)
        {
            Button[] lstButtons = new Button[] { btnAlle, btnErledigt, btnInbear, btnOffen, btnNb };
            foreach (Button btn in lstButtons)
            {
                btn.SetTextColor(new Color(0, 0, 0));
            }
            if (selectedButton == "btnAlle")
            {
                btnAlle.SetTextColor(new Color(255, 255, 255));
            }
            else if (selectedButton == "btnErledigt")
            {
                btnErledigt.SetTextColor(new Color(255, 255, 255));
            }
            else if (selectedButton == "btnInbear")
            {
                btnInbear.SetTextColor(new Color(255, 255, 255));
            }
            else if (selectedButton == "btnOffen")
            {
                btnOffen.SetTextColor(new Color(255, 255, 255));
            }
            else if (selectedButton == "btnNb")
            {
                btnNb.SetTextColor(new Color(255, 255, 255));
            }
        }
    }
}
