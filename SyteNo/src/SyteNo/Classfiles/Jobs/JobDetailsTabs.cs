/*
 * Shows one job's details screen. OnCreate requires stored login credentials, then loads the job
 * row for JobId from the local SQLite database together with its store and visits. It fills the
 * labels and wires two tabs that swap the Stammdaten and Besuche panels. Tapping the phone or
 * address label hands off to a call or a map, the visit button routes to CreateVisitActivity or
 * TasksActivity depending on the job's visit flags, and each visit row opens TasksActivity for
 * that visit. OnCreate marks the intent with an action string that OnResume consumes once; a later
 * resume restarts the activity so its contents are reloaded from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ServiceStack.Service;
using ServiceStack.ServiceInterface.ServiceModel;
using AppApi.ServiceModel;
using ServiceStack.Text;
using ServiceStack.ServiceClient.Web;
using SyteNo.Classfiles.SQLite;
using SyteNo.Classfiles.Task;
using SyteNo.Classfiles.Controller;
using SQLite;
using Android.Preferences;
using Android.Telephony;
using Android.Net;
using Android.Content.PM;
using Android.Text;

using Android.Views.Animations;

namespace SyteNo.Classfiles.Jobs
{
    /// <summary>
    /// Class for showing the Contents of Job in Tabs
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light",
    ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]   
        public class JobDetailsTabs : Activity
    {
        /// <summary>
        /// Stammdaten button
        /// </summary>
        private Button btnStammdaten;
        /// <summary>
        /// Besuche button
        /// </summary>
        private Button btnBesuche;
        /// <summary>
        /// Button to create visit details
        /// </summary>
        private Button btnCreateVisitDetails;
        /// <summary>
        /// View containing your visits
        /// </summary>
        private LinearLayout linVisitsLst;
        /// <summary>
        /// Image info icon
        /// </summary>
        private ImageView imginfoicon;
        /// <summary>
        /// TextView for displaying the phone number
        /// </summary>
        private TextView txtTelephone;
        /// <summary>
        /// TextView for displaying the address
        /// </summary>
        private TextView txtAddress;
        /// <summary>
        /// TextView for displaying the location
        /// </summary>
        private TextView txtOrt;
        /// <summary>
        /// Visit rows for the current job; OnCreate loads them before calling
        /// PopulateVisitListItems, which reads this field and needs it set.
        /// </summary>
        private List<DBVisit> visits;
        /// <summary>
        /// Home button; its click handler does the same as OnBackPressed.
        /// </summary>
        private ImageButton btnHome;
        /// <summary>
        /// JobId and StoreId are read from the "jobId" and "storeId" extras only when both are
        /// still null or empty. OnCreate later replaces StoreId with the id from the store row, or
        /// "0" when none is found. Both are forwarded in the outgoing intents.
        /// </summary>
        public string JobId { get; set; }
        public string StoreId { get; set; }
        /// <summary>
        /// Taken from the job row's projectId and passed to JobsPagerActivity by the home button
        /// and OnBackPressed.
        /// </summary>
        public string ProjectId { get; set; }

        private string jobId;
        /// <summary>
        /// Which panel is showing: 0 for Stammdaten (the default, matching the startup animation)
        /// and 1 for Besuche. The tab handlers check this value and flip it.
        /// </summary>
        private int selectedTab;

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // Extras are read only when neither id is set, so ids already in the properties
                // are kept. A missing extra becomes an empty string rather than null.
                if (String.IsNullOrEmpty(this.JobId) && String.IsNullOrEmpty(this.StoreId))
                {
                    this.JobId = this.Intent.GetStringExtra("jobId") ?? "";
                    this.StoreId = this.Intent.GetStringExtra("storeId") ?? "";
                }
                base.OnCreate(bundle);
                SetContentView(Resource.Layout.jobdetails);

                // Login gate: if either the stored "userName" or "password" preference is empty,
                // the login screen opens and this activity finishes before any view lookup or
                // query, so nothing below runs.
                var prefs = PreferenceManager.GetDefaultSharedPreferences(this);
                String username = prefs.GetString("userName", "");
                String password = prefs.GetString("password", "");

                if (username == "" || password == "")
                {
                    // Start LoginView
                    Intent i = new Intent(this, typeof(LoginActivity));
                    this.StartActivity(i);
                    this.Finish();
                    return;
                }

                // Marker for OnResume: the first resume after this OnCreate sees this action and
                // clears it instead of restarting. It is set before the database work, so it stays
                // set even if a later step throws.
                this.Intent.SetAction("Already Created");

                #region Data from DB
                txtTelephone = FindViewById<TextView>(Resource.Id.txttelephone_jbdtl);
                txtAddress = FindViewById<TextView>(Resource.Id.txtaddress);
                txtOrt = FindViewById<TextView>(Resource.Id.txtVisitLocation);

                var db = Constants.db;

                jobId = JobId;

                //from given jobid , get project id
                var jobRow = db.Query<DBJob>("select * from DBJob where jobId=?", JobId);
                // Only the first matching row is used. If no DBJob has this jobId, the index
                // throws and the catch below shows the message as a toast, leaving the screen only
                // partly filled.
                this.ProjectId = jobRow[0].projectId;
                // get current job from db
                var currentJob = jobRow[0];
                // find store in db
                var storeRows = db.Query<DBStore>("select * from DBStore where storeId=?", currentJob.storeId);
                DBStore currentStore = null;

                // With no matching store, a placeholder keeps the bindings below working: storeId
                // "0" and an empty name, address and city. Its empty name skips the header and
                // store-name lines, and its empty city and address skip those labels.
                if (storeRows.Count == 0)
                {
                    System.Console.WriteLine("Store not found");
                    currentStore = new DBStore();
                    currentStore.storeId = "0";
                    currentStore.storeName = "";
                    currentStore.address = "";
                    currentStore.city = "";
                }

                else
                {
                    currentStore = storeRows[0];
                }
                // StoreId now follows the job's store rather than the extra. With the placeholder
                // it becomes "0", which is what CreateVisitActivity and TasksActivity then
                // receive.
                this.StoreId = currentStore.storeId;



                //Bind JOb Id / Store to txtJobStoreId
                if (!string.IsNullOrEmpty(currentJob.jobId) && !string.IsNullOrEmpty(currentStore.storeName))
                {
                    TextView txtJobStoreId = FindViewById<TextView>(Resource.Id.txtjbhdr);
                    // Text is appended with +=, so any text the layout gives the view stays in
                    // front; for jobId "A1" and store "Shop" the view gains "A1/Shop". The other
                    // labels below are appended the same way.
                    txtJobStoreId.Text += currentJob.jobId + "/" + currentStore.storeName;
                }
                //Bind Period Details
                if (!string.IsNullOrEmpty(currentJob.startDate.ToString()) && !string.IsNullOrEmpty(currentJob.endDate.ToString()))
                {
                    TextView txtJobPeriod = FindViewById<TextView>(Resource.Id.txt_period);
                    // Both dates are DateTime values, whose ToString() is never empty, so this
                    // block always runs. Each date is written as day.month.four-digit year, joined
                    // by " - ".
                    txtJobPeriod.Text += currentJob.startDate.ToString("dd.MM.yyyy") + " - " + currentJob.endDate.ToString("dd.MM.yyyy");
                }
                //Bind Contact Person Details
                if (!string.IsNullOrEmpty(currentJob.contactPerson))
                {
                    TextView txtContactPerson = FindViewById<TextView>(Resource.Id.txtcntct);
                    txtContactPerson.Text += currentJob.contactPerson;
                }
                //Bind Description Details
                if (!string.IsNullOrEmpty(currentJob.longDescription))
                {
                    TextView txtDescription = FindViewById<TextView>(Resource.Id.txt_description);
                    txtDescription.Text += currentJob.longDescription;
                }
                //competitor store ID
                if (!String.IsNullOrEmpty(currentJob.shownId))
                {
                    TextView compShopperId = FindViewById<TextView>(Resource.Id.compShopperId);
                    compShopperId.Text += currentJob.shownId;
                }

                //competitor store name
                if (!string.IsNullOrEmpty(currentStore.storeName))
                {
                    TextView compShopperName = FindViewById<TextView>(Resource.Id.compShopperName);
                    compShopperName.Text += currentStore.storeName;
                }

                //Bind Store Phone
                if (!string.IsNullOrEmpty(currentJob.telephone))
                {
                    // This label is replaced rather than appended and is underlined through HTML.
                    // The click handler later reads the plain Text and turns its "Telefon: "
                    // prefix into "tel:".
                    txtTelephone.TextFormatted = Html.FromHtml("Telefon: <u>" + currentJob.telephone + "</u>");
                }
                //Bind Location City
                if (!string.IsNullOrEmpty(currentStore.city))
                {
                    // Zip code and city are joined with a space, so "12345" and "Town" give "12345
                    // Town". A null zipCode concatenates as an empty string, leaving a leading
                    // space.
                    txtOrt.Text += currentStore.zipCode + " " + currentStore.city;
                }
                //Bind Address
                if (!string.IsNullOrEmpty(currentStore.address))
                {
                    // Like the phone label, the address gets an "Adresse: " prefix, which the
                    // address click handler strips again.
                    txtAddress.TextFormatted = Html.FromHtml("Adresse: <u>" + currentStore.address + "</u>");
                }
                //Bind Infos
                if (!String.IsNullOrEmpty(currentJob.storeInfo))
                {
                    TextView txtStoreInfo = FindViewById<TextView>(Resource.Id.txtplcInfo);
                    txtStoreInfo.Text += currentJob.storeInfo;
                }

                #endregion

                //buttons
                btnStammdaten = FindViewById<Button>(Resource.Id.btnStammdaten);
                btnBesuche = FindViewById<Button>(Resource.Id.btnBesuche);

                //create visit
                linVisitsLst = FindViewById<LinearLayout>(Resource.Id.visits);
                // Visits are matched on the job row's jobId and must be loaded here, before
                // PopulateVisitListItems reads the visits field.
                visits = db.Query<DBVisit>("select * from DBVisit where jobId=?", currentJob.jobId);
                PopulateVisitListItems();

                //other views
                LinearLayout stammdatenView = FindViewById<LinearLayout>(Resource.Id.stammdatenView);
                // Runs the panel animation with the same arguments the Stammdaten tab uses,
                // matching the initial selectedTab of 0.
                stammdatenView.StartAnimation(new ExpandCollapseAnimation(stammdatenView, 10, 0));

                //create visit details
                btnCreateVisitDetails = FindViewById<Button>(Resource.Id.btnCreateVisitDetails);

                //set background of Stammdaten button
                btnStammdaten.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.tab_left_select));

                // Button Home
                btnHome = FindViewById<ImageButton>(Resource.Id.btnHome);
                // Home opens JobsPagerActivity with this job's ProjectId and finishes this screen,
                // the same as OnBackPressed.
                btnHome.Click += (a, b) =>
                {
                    Intent intent = new Intent(this, typeof(JobsPagerActivity));

                    intent.PutExtra("ProjectId", this.ProjectId);
                    StartActivityForResult(intent, 1);
                    this.Finish();
                };

                //Switching Views
                btnStammdaten.Click += (object sender, EventArgs args) =>
                {
                    // Acts only when Besuche is selected, so clicking the active tab does nothing.
                    // It resets both buttons, highlights this one, runs the two panel animations
                    // with their last arguments swapped relative to the Besuche handler, and
                    // records tab 0.
                    if (selectedTab == 1)
                    {
                        ResetButtons();
                        btnStammdaten.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.tab_left_select));
                        LinearLayout besucheView = FindViewById<LinearLayout>(Resource.Id.besucheView);
                        stammdatenView.StartAnimation(new ExpandCollapseAnimation(stammdatenView, 10, 0));
                        besucheView.StartAnimation(new ExpandCollapseAnimation(besucheView, 10, 1));
                        selectedTab = 0;
                    }

                };

                btnBesuche.Click += (object sender, EventArgs args) =>
                {
                    // Mirror of the Stammdaten handler: it acts only when tab 0 is selected and
                    // switches to tab 1.
                    if (selectedTab == 0)
                    {
                        ResetButtons();
                        btnBesuche.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.tab_left_select));
                        LinearLayout besucheView = FindViewById<LinearLayout>(Resource.Id.besucheView);
                        stammdatenView.StartAnimation(new ExpandCollapseAnimation(stammdatenView, 10, 1));
                        besucheView.StartAnimation(new ExpandCollapseAnimation(besucheView, 10, 0));
                        selectedTab = 1;
                    }
                };

                txtTelephone.Click += (object sender, EventArgs args) =>
                {
                    // Builds a tel: URI from the label's plain text, so "Telefon: 0123 456"
                    // becomes "tel:0123 456". Intent.ActionCall places the call directly instead
                    // of opening the dialer.
                    string uriString = txtTelephone.Text.Trim();
                    uriString = uriString.Replace("Telefon: ", "tel:");
                    // Perform action on clicks

                    Intent intent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse(uriString));
                    StartActivity(intent);
                };

                txtAddress.Click += (object sender, EventArgs args) =>
                {
                    // Builds a map query from the address and location labels, after removing any
                    // "Ort: " prefix from the location. With "Adresse: Main St 1" and "12345
                    // Town", the text becomes "Main St 1, 12345 Town", spaces turn into '+', and
                    // the URI is "geo:0,0?q=Main+St+1,+12345+Town".
                    string uriString = txtAddress.Text.Trim();
                    uriString = uriString.Replace("Adresse: ", "");
                    uriString = uriString + ", " + txtOrt.Text.Replace("Ort: ", "");

                    uriString = uriString.Replace(" ", "+");
                    uriString = "geo:0,0?q=" + uriString;
                    // Perform action on clicks
                    Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uriString));
                    StartActivity(intent);
                };

                #region Customization for btnCreateVisitDetails

                // set display according to the visit status
                if (currentJob.isVisitCreated && !currentJob.isVisitFinal)
                {
                    // A visit that is created but not final makes the button visible and relabels
                    // it; the click handler below sends this case to TasksActivity.
                    btnCreateVisitDetails.Visibility = ViewStates.Visible;
                    btnCreateVisitDetails.Text = "FORTSETZEN";
                }

                // A job that is both final and completed gets a disabled, gray button, so no click
                // branch can run for it.
                if (currentJob.isVisitFinal && currentJob.isCompleted)
                {
                    btnCreateVisitDetails.Enabled = false;
                    btnCreateVisitDetails.SetBackgroundResource(Resource.Drawable.light_gray);
                }
                // The handler reads the currentJob captured here, so it acts on the flags as they
                // were when the screen was built. Each branch passes jobId and storeId and
                // finishes this activity. With no visit yet it goes to CreateVisitActivity, with a
                // created but not final visit to TasksActivity, and with a final but not completed
                // visit back to CreateVisitActivity.
                btnCreateVisitDetails.Click += (object sender, EventArgs args) =>
                {
                    if (!currentJob.isVisitCreated)
                    {
                        Intent intent = new Intent(this, typeof(CreateVisitActivity));
                        intent.PutExtra("jobId", JobId);
                        intent.PutExtra("storeId", StoreId);
                        this.StartActivity(intent);
                        this.Finish();
                    }
                    else if (currentJob.isVisitCreated && !currentJob.isVisitFinal)
                    {
                        // need to finish tasks
                        Intent intent = new Intent(this, typeof(TasksActivity));
                        intent.PutExtra("jobId", JobId);
                        intent.PutExtra("storeId", StoreId);
                        this.StartActivity(intent);
                        this.Finish();
                    }
                    else if (currentJob.isVisitCreated && currentJob.isVisitFinal && !currentJob.isCompleted)
                    {
                        // Visit created,tasks filled but job not completed
                        // edit visit details
                        Intent intent = new Intent(this, typeof(CreateVisitActivity));
                        intent.PutExtra("jobId", JobId);
                        intent.PutExtra("storeId", StoreId);
                        this.StartActivity(intent);
                        this.Finish();
                    }
                };

                if (currentJob.isVisitFinal && currentJob.isCompleted)
                {
                    btnCreateVisitDetails.Enabled = false;
                    btnCreateVisitDetails.SetBackgroundResource(Resource.Drawable.light_gray);
                }

                #endregion
                imginfoicon = FindViewById<ImageView>(Resource.Id.imgInfo);

                imginfoicon.Click += (object sender, EventArgs args) =>
                {
                };
            }
            catch (System.Exception ex)
            {
                // Any exception in the setup above lands here. Its message is shown as a long
                // toast, and the activity stays open with whatever was bound so far.
                Toast.MakeText(this, string.Format("{0}", ex.Message), ToastLength.Long).Show();
            }

        }
        /// <summary>
        /// Resets Buttons
        /// </summary>
        public void ResetButtons()
        {
            // Puts both tab buttons back to the unselected drawable with fixed widths of 117 and
            // 92 pixels. Callers set the selected tab's drawable afterwards, so this must run
            // first.
            btnStammdaten.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.right));
            btnStammdaten.SetWidth(117);
            btnBesuche.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.right));
            btnBesuche.SetWidth(92);
        }
        /// <summary>
        /// Populated visit list items
        /// </summary>
        public void PopulateVisitListItems()
        {
            // i counts the rows added, so only the first row is added without layout params; each
            // later row gets a 5-pixel top margin.
            var i = 0;
            LayoutInflater inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);

            var db = Constants.db;
            // Clears existing rows first, so calling this again rebuilds the list instead of
            // adding duplicates.
            linVisitsLst.RemoveAllViewsInLayout();
            if (visits.Count > 0)
            {
                // Each iteration has its own item variable, so every row's handlers open
                // TasksActivity for that row's visit.
                foreach (DBVisit item in visits)
                {
                    //create item view
                    View itemView = LayoutInflater.Inflate(Resource.Layout.tabjobvisitsitem, null);

                    // Tapping the row and tapping its edit icon both call showJobTasks with the
                    // visit's jobId and local dbVisitId, whether or not the visit is final.
                    itemView.FindViewById<RelativeLayout>(Resource.Id.relvisiew).Click += (sender, args) =>
                    {
                        this.showJobTasks(item.jobId, item.dbVisitId);
                    };

                    if (!item.isFinal)
                    {
                        itemView.FindViewById<ImageView>(Resource.Id.imgEditVisit).Click += (sender, args) =>
                        {
                            this.showJobTasks(item.jobId, item.dbVisitId);
                        };
                    }
                    else
                    {
                        itemView.FindViewById<ImageView>(Resource.Id.imgEditVisit).Click += (sender, args) =>
                        {
                            this.showJobTasks(item.jobId, item.dbVisitId);
                        };
                    }
                    var visitDate = item.visitDate.ToString("dd.MM.yyyy");
                    // The label is the visit date in dd.MM.yyyy, then " - ", then the visit type
                    // name. The type is looked up per visit and the first match is used, so a
                    // visit with no matching DBVisitType throws, and OnCreate's catch reports it.
                    var visitTypeText = visitDate + " - " + db.Query<DBVisitType>("select * from DBVisitType where visitTypeId=?", item.visitTypeId)[0].visitTypeName;
                    itemView.FindViewById<TextView>(Resource.Id.lblDateAndType).Text = visitTypeText;
                    itemView.FindViewById<TextView>(Resource.Id.lblClient).Text = item.contactPerson;
                    itemView.FindViewById<TextView>(Resource.Id.lblComment).Text = item.comment;


                    // Icon order matters: a non-final visit gets the edit icon, then an uploaded
                    // visit is switched to the tick, so the tick wins when both apply. A final
                    // visit that is not uploaded keeps the layout's icon.
                    if (!item.isFinal)
                    {
                        itemView.FindViewById<ImageView>(Resource.Id.imgEditVisit).SetImageResource(
                            Resource.Drawable.ic_edit_visit
                        );
                    }

                    if (item.isVisitTaskUploaded)
                    {
                        itemView.FindViewById<ImageView>(Resource.Id.imgEditVisit).SetImageResource(
                            Resource.Drawable.ic_tick
                        );
                    }
                    var param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.WrapContent);
                    if (i > 0)
                    {
                        param.SetMargins(0, 5, 0, 0);
                        linVisitsLst.AddView(itemView, param);
                    }
                    else
                    { linVisitsLst.AddView(itemView); }
                    i = i + 1;
                }
            }
        }

        //Redirect To Tasks
        public void showJobTasks(string jobId, int dbVisitId)
        {
            // edit visit
            Intent intent = new Intent(this, typeof(TasksActivity));
            // The visit id is passed as the string extra "visitId". This activity is not finished,
            // so returning to it triggers OnResume, which restarts the screen and reloads the
            // visit list.
            intent.PutExtra("jobId", jobId);
            intent.PutExtra("visitId", dbVisitId.ToString());
            this.StartActivity(intent);
        }

        protected override void OnResume()
        {
            String action = Intent.Action;
            // Same fallback as OnCreate: extras are read only if neither id is set yet.
            if (String.IsNullOrEmpty(this.JobId) && String.IsNullOrEmpty(this.StoreId))
            {
                this.JobId = this.Intent.GetStringExtra("jobId") ?? "";
                this.StoreId = this.Intent.GetStringExtra("storeId") ?? "";
            }

            // On the first resume after OnCreate, the action still holds the "Already Created"
            // marker and is just cleared. On a later resume, such as coming back from
            // TasksActivity, the marker is gone, so the activity starts a fresh copy of itself and
            // finishes, reloading everything from the database.
            if (action != null && action.Equals("Already Created"))
            {
                this.Intent.SetAction(null);
            }
            else
            {
                // The restart passes StoreId as OnCreate last set it, which is the store row's id
                // or "0" rather than the original extra.
                Intent intent = new Intent(this, typeof(JobDetailsTabs));
                intent.PutExtra("storeId", this.StoreId);
                intent.PutExtra("jobId", this.JobId);
                this.StartActivity(intent);
                this.Finish();
            }
            base.OnResume();
        }

        public override void OnBackPressed()
        {
            // Back replaces the base behavior: like the home button, it opens JobsPagerActivity
            // with ProjectId and finishes this screen.
            Intent intent = new Intent(this, typeof(JobsPagerActivity));

            intent.PutExtra("ProjectId", this.ProjectId);
            StartActivityForResult(intent, 1);
            this.Finish();
        }
    }
}
