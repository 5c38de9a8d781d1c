// Stand-in for Xamarin.Android.Support.v4: fragments and the view pager (the pager shows its current page).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment
    {
        public FragmentActivity Activity { get; internal set; }
        public Bundle Arguments { get; set; }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }
    }

    public class FragmentManager
    {
        internal FragmentManager(FragmentActivity activity)
        {
            Activity = activity;
        }

        internal FragmentActivity Activity { get; private set; }
    }

    public class FragmentActivity : Activity
    {
        FragmentManager manager;

        public FragmentManager SupportFragmentManager
        {
            get { return manager ?? (manager = new FragmentManager(this)); }
        }
    }

    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager fm;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            this.fm = fm;
        }

        public abstract Fragment GetItem(int position);

        /// <summary>
        /// Each time a page is shown, GetItem runs again and only OnCreateView is called, with no
        /// saved state; Android's FragmentPagerAdapter adds the fragment through a fragment
        /// transaction and keeps it for reuse.
        /// </summary>
        internal override Android.Views.View CreatePage(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            fragment.Activity = fm.Activity;
            return fragment.OnCreateView(new LayoutInflater(fm.Activity), container, null);
        }
    }
}

namespace Android.Support.V4.View
{
    using Android.Views;

    public abstract class PagerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public void NotifyDataSetChanged()
        {
            if (Changed != null)
                Changed();
        }

        internal abstract Android.Views.View CreatePage(ViewGroup container, int position);
    }

    /// <summary>holds the view of its current page</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;

        public ViewPager(Context context) : base(context) { }

        public int CurrentItem { get; private set; }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                CurrentItem = 0;
                if (adapter != null)
                    adapter.Changed += () => { if (adapter == value) ShowPage(); };
                ShowPage();
            }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // Out-of-range items and smoothScroll are ignored here; Android clamps the item to the
            // first or last page and can animate the scroll.
            if (adapter == null || item < 0 || item >= adapter.Count)
                return;
            bool changed = item != CurrentItem;
            CurrentItem = item;
            ShowPage();
            if (changed && PageSelected != null)
                PageSelected(this, new PageSelectedEventArgs(item));
        }

        void ShowPage()
        {
            RemoveAllViews();
            if (adapter == null || adapter.Count == 0)
                return;
            Android.Views.View page = adapter.CreatePage(this, CurrentItem);
            if (page != null)
                AddView(page);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }
    }
}
