// Stand-in for Mono.Android: Android.Views. Views hold their state; the device reads and drives them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public Context Context { get; private set; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public ViewGroup Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int MeasuredWidth { get; private set; }

        /// <summary>
        /// A visible view with no parent counts as shown here. Android's isShown also needs the
        /// view to be attached to a window, so a detached view gives false there.
        /// </summary>
        public bool IsShown
        {
            get { return Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown); }
        }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>
        /// A disabled view raises no Click here, whereas Android's performClick calls the click
        /// listener whatever the enabled state.
        /// </summary>
        public virtual bool PerformClick()
        {
            if (!Enabled || Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        internal void ChangeFocus(bool hasFocus)
        {
            if (FocusChange != null)
                FocusChange(this, new FocusChangeEventArgs(hasFocus));
        }

        /// <summary>
        /// Neither this nor SetBackgroundColor keeps a background. SetBackgroundResource only
        /// checks that the drawable exists.
        /// </summary>
        public void SetBackgroundDrawable(Drawable d)
        {
        }

        public void SetBackgroundColor(Color color)
        {
        }

        /// <summary>fails as Android does for an id with no drawable</summary>
        public void SetBackgroundResource(int resid)
        {
            Context.Resources.GetDrawable(resid);
        }

        /// <summary>
        /// Both measure specs are ignored: MeasuredWidth becomes the display width, and no measured
        /// height is kept.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasuredWidth = Device.DisplayMetrics.WidthPixels;
        }

        public void Invalidate()
        {
        }

        /// <summary>animations end at once</summary>
        public void StartAnimation(Animation animation)
        {
            animation.Run();
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual string Describe()
        {
            return "";
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; private set; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        /// <summary>
        /// A child that already has a parent is silently moved from the old parent, whereas Android
        /// throws IllegalStateException until the child is removed first.
        /// </summary>
        public void AddView(View child)
        {
            if (child.Parent != null)
                child.Parent.children.Remove(child);
            child.Parent = this;
            children.Add(child);
        }

        public void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child);
        }

        public void RemoveAllViews()
        {
            foreach (var child in children)
                child.Parent = null;
            children.Clear();
        }

        public void RemoveAllViewsInLayout()
        {
            RemoveAllViews();
        }

        public override View FindViewById(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children)
            {
                var found = child.FindViewById(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public class LayoutInflater
    {
        readonly Context context;

        public LayoutInflater(Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        /// <summary>
        /// With a root and attachToRoot, this returns the inflated view, while Android returns the
        /// root. A root given without attaching is not used to build layout parameters, as Android
        /// does.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Device.Inflate(context, resource);
            if (root != null && attachToRoot)
                root.AddView(view);
            return view;
        }
    }

    public enum SoftInput
    {
        StateAlwaysHidden = 3
    }

    public class Window
    {
        public void SetSoftInputMode(SoftInput mode)
        {
        }
    }

    public static class WindowManagerLayoutParams
    {
        public const int WrapContent = -2;
    }

    public class GestureDetector
    {
    }
}

namespace Android.Views.Animations
{
    public class Transformation
    {
    }

    public class Animation
    {
        public long Duration { get; set; }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }

        internal void Run()
        {
            ApplyTransformation(1.0f, new Transformation());
        }
    }
}
