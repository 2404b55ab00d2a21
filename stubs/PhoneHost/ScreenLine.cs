// Part of the phone stand-in's text screen: one visible thing on the phone's screen, as one line of text.
using System;
using Xamarin.Forms;

namespace PhoneHost
{
    public sealed class ScreenLine
    {
        public int Number;
        public int Depth;
        public string Kind;
        public string Name;
        public string AutomationId;
        public string Text;
        public string Value;
        public bool Disabled;
        /// <summary>The element shown on this line (null for tabs, flyout items and toolbar items).</summary>
        public Element Element;
        /// <summary>What a tap on this line does when it isn't the element's own tap (rows, tabs, menus).</summary>
        public Action Tap;

        public override string ToString()
        {
            var line = $"{Number,3} {new string(' ', Depth * 2)}{Kind}";
            if (!string.IsNullOrEmpty(Name))
                line += " #" + Name;
            if (!string.IsNullOrEmpty(AutomationId) && AutomationId != Name)
                line += " @" + AutomationId;
            if (Text != null)
                line += " " + Quote(Text);
            if (Value != null)
                line += " = " + Value;
            return Disabled ? line + " (disabled)" : line;
        }

        public static string Quote(string text)
        {
            text = (text ?? "").Replace("\r", "").Replace("\n", "\\n");
            return "\"" + (text.Length > 120 ? text.Substring(0, 117) + "..." : text) + "\"";
        }
    }
}
