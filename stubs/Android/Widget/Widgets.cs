// Stand-in for Mono.Android: Android.Widget. Widgets hold text, checked state and selection.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
            }
        }

        /// <summary>
        /// The getter wraps the plain text in a new SpannableString, and the setter keeps only
        /// ToString, so spans and styling are lost, unlike Android, which keeps the given text.
        /// </summary>
        public ICharSequence TextFormatted
        {
            get { return new Android.Text.SpannableString(text); }
            set { Text = value == null ? "" : value.ToString(); }
        }

        public string Hint { get; set; }
        public void SetTextColor(Color color)
        {
        }

        /// <summary>
        /// Writes the pixel count into the current layout parameters, whereas Android's
        /// TextView.setWidth fixes its own minimum and maximum width and leaves layout parameters
        /// alone.
        /// </summary>
        public void SetWidth(int pixels)
        {
            LayoutParameters.Width = pixels;
        }

        internal override string Describe()
        {
            return "\"" + (text.Length == 0 && !string.IsNullOrEmpty(Hint) ? "(" + Hint + ")" : text) + "\"";
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;

        protected CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (value && this is RadioButton && Parent is RadioGroup group)
                    group.CheckOnly(this);
                if (CheckedChange != null)
                    CheckedChange(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// Unlike Android, a disabled button is neither toggled nor clicked. Here true comes back
        /// even with no Click handler, where Android's performClick reports false.
        /// </summary>
        public override bool PerformClick()
        {
            if (!Enabled)
                return false;
            Checked = this is RadioButton ? true : !Checked;
            base.PerformClick();
            return true;
        }

        internal override string Describe()
        {
            return base.Describe() + (Checked ? " [x]" : " [ ]");
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; private set; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }

        internal void CheckOnly(CompoundButton button)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton other && other != button)
                    other.Checked = false;
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetImageResource(int resId)
        {
            Drawable = Context.Resources.GetDrawable(resId);
        }

        internal override string Describe()
        {
            return Drawable == null ? "" : "<" + Drawable.Name + ">";
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The context and duration are ignored; Show passes only the text to the device.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Device.ShowToast(text);
        }
    }

    public class ItemSelectedEventArgs : EventArgs
    {
        public ItemSelectedEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; private set; }
    }

    public interface ISpinnerAdapter
    {
        int Count { get; }
    }

    interface IItemText
    {
        string Text(int position);
    }

    public class ArrayAdapter<T> : ISpinnerAdapter, IItemText
    {
        readonly IList<T> objects;

        /// <summary>
        /// The context and item layout id are ignored. The adapter keeps the given list, and each
        /// item's text comes from Convert.ToString.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        string IItemText.Text(int position)
        {
            return position >= 0 && position < objects.Count ? Convert.ToString(objects[position]) : "";
        }
    }

    public class Spinner : View
    {
        int position = -1;
        ISpinnerAdapter adapter;

        public Spinner(Context context) : base(context) { }

        public ISpinnerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                // Setting an adapter selects the first item without raising ItemSelected, whereas
                // Android also reports that initial selection after layout.
                adapter = value;
                position = adapter != null && adapter.Count > 0 ? 0 : -1;
            }
        }

        public int SelectedItemPosition
        {
            get { return position; }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public void SetSelection(int position)
        {
            // Out-of-range or unchanged positions are ignored. Any other position raises
            // ItemSelected at once, not after layout as on Android.
            if (adapter == null || position < 0 || position >= adapter.Count || position == this.position)
                return;
            this.position = position;
            if (ItemSelected != null)
                ItemSelected(this, new ItemSelectedEventArgs(position));
        }

        internal override string Describe()
        {
            var text = adapter as IItemText;
            return "\"" + (text == null ? "" : text.Text(position)) + "\" (" + (position + 1) + "/" + (adapter == null ? 0 : adapter.Count) + ")";
        }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : IExpandableListAdapter
    {
        internal event Action Changed;

        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public void NotifyDataSetChanged()
        {
            if (Changed != null)
                Changed();
        }
    }

    /// <summary>shows the groups of its adapter, and the children of the expanded ones</summary>
    public class ExpandableListView : ViewGroup
    {
        IExpandableListAdapter adapter;
        readonly HashSet<int> expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            this.adapter = adapter;
            expanded.Clear();
            if (adapter is BaseExpandableListAdapter observable)
                observable.Changed += Build;
            Build();
        }

        public bool ExpandGroup(int groupPosition)
        {
            bool added = expanded.Add(groupPosition);
            Build();
            return added;
        }

        /// <summary>
        /// Every group row, and each child row of an expanded group, becomes a child view, rebuilt
        /// from scratch with no convertView reuse on every change or expansion. Android's list
        /// creates only the visible rows and recycles them.
        /// </summary>
        void Build()
        {
            RemoveAllViews();
            if (adapter == null)
                return;
            for (int g = 0; g < adapter.GroupCount; g++)
            {
                bool isExpanded = expanded.Contains(g);
                AddView(adapter.GetGroupView(g, isExpanded, null, this));
                if (!isExpanded)
                    continue;
                int count = adapter.GetChildrenCount(g);
                for (int c = 0; c < count; c++)
                    AddView(adapter.GetChildView(g, c, c == count - 1, null, this));
            }
        }
    }
}

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}
