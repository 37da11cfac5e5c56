/*
 * Holds one drawn control's state: rectangle, label, style, visibility, enabled, hover, pressed
 * and highlight flags, and a Click callback.
 */
using System;
using System.Drawing;

namespace MeldaLin
{
    internal sealed class UiButton
    {
        public RectangleF Rect;
        public string Text;
        public bool Enabled = true;
        public bool Visible = true;
        public Kind Style;
        public bool Hover;
        public bool Pressed;
        public bool Highlight;
        public Action Click;

        // Round icon, normal button, window control, text link
        public enum Kind { Round, Normal, Window, Link }
    }
}
