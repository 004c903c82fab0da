// Stand-in for the Android OS (Android.Views, Android.Widget): only the members that the Digger code calls. Views keep
// their state and draw nothing; Activity shows a started activity's views on the terminal (see Android.App).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        FillHorizontal = 0x7,
        Top = 0x30
    }

    public class View
    {
        public View(Context context)
        {
        }

        public event EventHandler Click;

        /// <summary>Raises Click, as a tap on the view does.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public IReadOnlyList<View> Children => children;

        /// <summary>Adds the child view; a null view (no view given) adds nothing.</summary>
        public void AddView(View child)
        {
            if (child != null)
            {
                children.Add(child);
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }

        public void SetGravity(GravityFlags gravity)
        {
        }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }
}
