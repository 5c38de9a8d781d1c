// Stand-in for Mono.Android: Android.App dialogs, shown to the device with their buttons.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;

namespace Android.App
{
    public class Dialog : IDialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        internal readonly SortedDictionary<int, Tuple<string, Action>> buttons = new SortedDictionary<int, Tuple<string, Action>>();

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }
        public string Title { get; private set; }
        public string Message { get; protected set; }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void Show()
        {
            lock (Device.UiLock)
            {
                Device.ShowDialog(this);
            }
        }

        public void Dismiss()
        {
            lock (Device.UiLock)
            {
                Device.DismissDialog(this);
            }
        }

        /// <summary>the device presses a button: the dialog closes, then the button's action runs</summary>
        internal bool Press(string label)
        {
            foreach (var button in buttons)
            {
                if (string.Equals(button.Value.Item1, label, StringComparison.OrdinalIgnoreCase))
                {
                    Dismiss();
                    button.Value.Item2();
                    return true;
                }
            }
            return false;
        }

        internal virtual string Describe()
        {
            return "";
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message)
        {
            lock (Device.UiLock)
                Message = message;
        }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons[ButtonPositive] = Tuple.Create<string, Action>(text, () => handler(this, new DialogClickEventArgs(ButtonPositive)));
        }

        public void SetButton(string text, IDialogInterfaceOnClickListener listener)
        {
            buttons[ButtonPositive] = Tuple.Create<string, Action>(text, () => listener.OnClick(this, ButtonPositive));
        }

        public class Builder
        {
            readonly Context context;
            string title, message;
            readonly List<Tuple<int, string, EventHandler<DialogClickEventArgs>>> buttons = new List<Tuple<int, string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(ButtonPositive, text, handler); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(ButtonNegative, text, handler); }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(ButtonNeutral, text, handler); }

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Item1 == which);
                buttons.Add(Tuple.Create(which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                foreach (var button in buttons)
                {
                    var b = button;
                    dialog.buttons[b.Item1] = Tuple.Create<string, Action>(b.Item2, () => b.Item3(dialog, new DialogClickEventArgs(b.Item1)));
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        /// <summary>
        /// The indeterminate argument is ignored, and the dialog keeps only its title and message,
        /// with no progress indicator.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context);
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }
    }

    public class DatePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
    {
        readonly EventHandler<DateSetEventArgs> callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            // Only an OK button is added here, while Android's date picker dialog also gets a
            // Cancel button.
            SetButton("OK", this);
        }

        /// <summary>the date the picker shows (set by the device)</summary>
        public DateTime Date { get; set; }

        public void OnClick(IDialogInterface dialog, int which)
        {
            callBack(this, new DateSetEventArgs(Date));
        }

        internal override string Describe()
        {
            return "Datum: " + Date.ToString("dd.MM.yyyy");
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; private set; }
        }
    }

    public class TimePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
    {
        readonly EventHandler<TimeSetEventArgs> callBack;

        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            this.callBack = callBack;
            HourOfDay = hourOfDay;
            Minute = minute;
            // Only an OK button is added, unlike Android's time picker, which also has Cancel.
            // is24HourView is ignored, so Describe always gives the 24-hour form, such as 14:05
            // for hour 14 and minute 5.
            SetButton("OK", this);
        }

        /// <summary>the time the picker shows (set by the device)</summary>
        public int HourOfDay { get; set; }
        public int Minute { get; set; }

        public void OnClick(IDialogInterface dialog, int which)
        {
            callBack(this, new TimeSetEventArgs(HourOfDay, Minute));
        }

        internal override string Describe()
        {
            return string.Format("Uhrzeit: {0}:{1:00}", HourOfDay, Minute);
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; private set; }
            public int Minute { get; private set; }
        }
    }
}
