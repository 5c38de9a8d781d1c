/*
 * Splits a project's jobs over five pager pages by their three status flags. GetItem filters the
 * list handed to the adapter with IsOnPage and gives the result to a JobsFragment. The fragment
 * keeps only the job ids in its arguments and reloads each job and its store from the database
 * when it builds its view. Tapping a row opens that job's details and finishes the hosting
 * activity.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using SyteNo.Classfiles.Jobs;
using SyteNo.Classfiles.SQLite;

namespace SyteNo
{
    /// <summary>
    /// The pages of the jobs: Alle, Offen, In Bearbeitung, NB, Erledigt
    /// </summary>
    public class MyPagerAdapter : FragmentPagerAdapter
    {
        private List<DBJob> jobs;
        private string projectId;

        public MyPagerAdapter(FragmentManager fm, List<DBJob> jobs, string projectId) : base(fm)
        {
            this.jobs = jobs;
            this.projectId = projectId;
        }

        public override int Count
        {
            // Fixed at five; positions 0 to 4 must match the cases in IsOnPage.
            get { return 5; }
        }

        public override Fragment GetItem(int position)
        {
            // Page membership is fixed when the page is built; later flag changes only show in the
            // Status text that the fragment reloads.
            return new JobsFragment(jobs.Where(j => IsOnPage(j, position)).ToList());
        }

        /// <summary>
        /// the page a job is listed on, besides Alle (0)
        /// </summary>
        public static bool IsOnPage(DBJob job, int position)
        {
            // Example: a job whose visit is created and final but not completed is listed on page
            // 3 (NB) and on page 0, not on 1, 2 or 4.
            switch (position)
            {
                case 1: return !job.isVisitCreated;
                case 2: return job.isVisitCreated && !job.isVisitFinal;
                case 3: return job.isVisitFinal && !job.isCompleted;
                case 4: return job.isCompleted;
                // Position 0 and any position out of range list every job.
                default: return true;
            }
        }
    }

    /// <summary>
    /// A page of jobs; a row opens the job's details. The page's job ids are its arguments, so that Android can restore it.
    /// </summary>
    public class JobsFragment : Fragment
    {
        /// <summary>
        /// Kept for Android, which recreates the fragment through this constructor and restores
        /// Arguments.
        /// </summary>
        public JobsFragment()
        {
        }

        public JobsFragment(List<DBJob> jobs)
        {
            Arguments = new Bundle();
            // Only the ids are stored, so the rows show the database state at the time the view is
            // built.
            Arguments.PutStringArray("jobIds", jobs.Select(j => j.jobId).ToArray());
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.jobslist, container, false);
            LinearLayout lstJobs = view.FindViewById<LinearLayout>(Resource.Id.lstJobs);

            foreach (JobItem item in GetJobItems())
            {
                // attachToRoot false gives the row the list's layout parameters; the row is added
                // explicitly below.
                View itemView = inflater.Inflate(Resource.Layout.jobitem, lstJobs, false);
                itemView.FindViewById<TextView>(Resource.Id.txtStoreName).Text = item.StoreName;
                itemView.FindViewById<TextView>(Resource.Id.txtStoreAddress).Text = item.Address;
                itemView.FindViewById<TextView>(Resource.Id.txtStoreCity).Text = item.ZipCode + " " + item.City;
                itemView.FindViewById<TextView>(Resource.Id.txtJobPeriod).Text = item.startDate.ToString("dd.MM.yyyy") + " - " + item.endDate.ToString("dd.MM.yyyy");
                itemView.FindViewById<TextView>(Resource.Id.txtJobStatus).Text = item.Status;
                itemView.Click += delegate
                {
                    Intent intent = new Intent(Activity, typeof(JobDetailsTabs));
                    intent.PutExtra("jobId", item.jobId);
                    intent.PutExtra("storeId", item.StoreId);
                    Activity.StartActivity(intent);
                    // Finishes the hosting activity, so back from the details does not return to
                    // this list.
                    Activity.Finish();
                };
                lstJobs.AddView(itemView);
            }
            return view;
        }

        private List<JobItem> GetJobItems()
        {
            var items = new List<JobItem>();
            foreach (string jobId in Arguments.GetStringArray("jobIds"))
            {
                // First throws when an id in the arguments is no longer in DBJob.
                DBJob job = Constants.db.Query<DBJob>("select * from DBJob where jobId = ?", jobId).First();
                // A missing store gives an empty DBStore, so the row shows blank store fields
                // instead of failing.
                DBStore store = Constants.db.Query<DBStore>("select * from DBStore where storeId = ?", job.storeId).FirstOrDefault() ?? new DBStore();
                // Status follows the same order as the pages: Erledigt, then NB, then In
                // Bearbeitung, else Offen; a completed job reads Erledigt whatever its other flags
                // are.
                items.Add(new JobItem
                {
                    jobId = job.jobId,
                    ProjectId = job.projectId,
                    StoreId = job.storeId,
                    StoreName = store.storeName,
                    Address = store.address,
                    ZipCode = store.zipCode,
                    City = store.city,
                    startDate = job.startDate,
                    endDate = job.endDate,
                    isVisitCreated = job.isVisitCreated,
                    isVisitFinal = job.isVisitFinal,
                    isCompleted = job.isCompleted,
                    Status = job.isCompleted ? "Erledigt" : job.isVisitFinal ? "NB" : job.isVisitCreated ? "In Bearbeitung" : "Offen"
                });
            }
            return items;
        }
    }
}
