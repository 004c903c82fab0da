// Stand-in for the Android screen (used by Android.App): prints views on stdout and reads the person's answers from
// Console.In, one line each (read anew each time, so the reader can be replaced).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    internal static class Terminal
    {
        /// <summary>Prints the view tree and returns its views in order.</summary>
        public static List<View> Print(View view, string indent)
        {
            var views = new List<View>();
            if (view != null)
            {
                views.Add(view);
                Console.WriteLine(indent + view.GetType().Name + (view is CheckBox box ? (box.Checked ? " [x]" : " [ ]") : "") +
                    (view is TextView text ? " \"" + text.Text + "\"" : ""));
                foreach (var child in (view as ViewGroup)?.Children ?? new View[0])
                {
                    views.AddRange(Print(child, indent + "  "));
                }
            }

            return views;
        }

        /// <summary>Asks each CheckBox and EditText, then a Button and clicks it. False when the person leaves.</summary>
        public static bool Answer(List<View> views)
        {
            foreach (var view in views)
            {
                if ((view is CheckBox box && !AskCheck(box)) || (view is EditText field && !AskText(field)))
                {
                    return false;
                }
            }

            var buttons = views.OfType<Button>().Where(b => !(b is CompoundButton)).ToArray();
            var index = Choose(buttons.Select(b => b.Text).ToArray(), true);
            if (index < 0)
            {
                return false;
            }

            buttons[index].PerformClick();
            return true;
        }

        /// <summary>Reads y/n for the box (empty keeps it). False at the end of input.</summary>
        public static bool AskCheck(CheckBox box)
        {
            while (true)
            {
                Console.WriteLine("[Android] CheckBox \"" + box.Text + "\" " + (box.Checked ? "[x]" : "[ ]") + ": y/n (empty keeps it)");
                var line = Console.In.ReadLine()?.Trim().ToLowerInvariant();
                if (line == null || line == "")
                {
                    return line != null;
                }

                if (line == "y" || line == "yes" || line == "n" || line == "no")
                {
                    box.Checked = line[0] == 'y';
                    return true;
                }
            }
        }

        /// <summary>Reads a line for the field (empty keeps it). False at the end of input.</summary>
        public static bool AskText(EditText field)
        {
            Console.WriteLine("[Android] Field \"" + field.Text + "\": type a line (empty keeps it)");
            var line = Console.In.ReadLine();
            if (line != "" && line != null)
            {
                field.Text = line;
            }

            return line != null;
        }

        /// <summary>Reads the choice of a button by number (from 1) or text; -1 for back or at the end of input.</summary>
        public static int Choose(string[] texts, bool allowBack)
        {
            while (true)
            {
                Console.WriteLine("[Android] Buttons: " + string.Join("  ", texts.Select((t, i) => (i + 1) + ") " + t)) + (allowBack ? "  back" : ""));
                Console.WriteLine("[Android] Choose a button: number or text" + (allowBack ? ", or back" : ""));
                var line = Console.In.ReadLine()?.Trim();
                if (line == null || (allowBack && line.Equals("back", StringComparison.OrdinalIgnoreCase)))
                {
                    return -1;
                }

                var index = int.TryParse(line, out var number) && number >= 1 && number <= texts.Length ? number - 1
                    : Array.FindIndex(texts, t => t.Trim().Equals(line, StringComparison.OrdinalIgnoreCase));
                if (index >= 0 && line != "")
                {
                    return index;
                }
            }
        }
    }
}
