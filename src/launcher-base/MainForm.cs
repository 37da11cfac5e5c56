/*
 * Builds a borderless 640 by 360 launcher window and draws, hit-tests and clicks its buttons
 * itself. The buttons are plain UiButton records in Buttons: the two window controls, two web
 * links and Play. The constructor creates them through Add. The mouse handlers then set Hover and
 * Pressed on them, and keep the pressed one in down so that OnMouseUp can decide whether its Click
 * runs. OnPaint draws the title, the badge and then each visible button through Draw. Play starts
 * the game under root, with the game's own folder as working directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MeldaLin
{
    // The launcher window of a game folder. It has no border, so every clickable part,
    // the window controls included, is a UiButton drawn and hit here.
    internal sealed class MainForm : Form
    {
        /// <summary>
        /// List order matters: OnMouseDown takes the first button hit, and OnPaint draws later
        /// buttons over earlier ones.
        /// </summary>
        public List<UiButton> Buttons = new List<UiButton>();
        private readonly Config cfg;
        /// <summary>
        /// The button that took the current press, or null; OnMouseUp always clears it.
        /// </summary>
        private UiButton down;

        public MainForm(Config cfg, string root)
        {
            this.cfg = cfg;
            Text = cfg.Name;
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = new Size(640, 360);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.FromArgb(24, 24, 28);
            DoubleBuffered = true;

            // 576 + 32 = 608 and 608 + 32 = 640, so the two window buttons sit flush against the
            // right edge of the 640-wide client area.
            Add(UiButton.Kind.Window, "_", 576, 0, 32, 28, () => WindowState = FormWindowState.Minimized);
            Add(UiButton.Kind.Window, "X", 608, 0, 32, 28, Close);
            // An empty address hides the link, and Hit ignores hidden buttons, so the link can
            // neither be seen nor clicked.
            Add(UiButton.Kind.Link, "Website", 24, 324, 70, 20, () => Open(cfg.Website))
                .Visible = cfg.Website.Length > 0;
            Add(UiButton.Kind.Link, "Discord", 100, 324, 70, 20, () => Open(cfg.Discord))
                .Visible = cfg.Discord.Length > 0;

            // The existence of the game is checked only here. A game that appears later leaves
            // Play disabled until a new form is built.
            string game = Path.Combine(root, cfg.GameExe);
            UiButton play = Add(UiButton.Kind.Normal, "Play", 476, 292, 140, 48, () =>
            {
                ProcessStartInfo run = new ProcessStartInfo(game);
                // The game runs in its own folder: for example, GameExe "system/game.sh" under
                // root runs in root/system.
                run.WorkingDirectory = Path.GetDirectoryName(game);
                Process.Start(run);
            });
            play.Highlight = true;
            play.Enabled = File.Exists(game);
        }

        // Mono never hands an address to xdg-open itself (a slip in its fallback), so Unix asks for it by name.
        private static void Open(string address)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", address);
            else
                Process.Start(address);
        }

        /// <summary>
        /// Add returns the button so that the caller can set Visible, Highlight or Enabled after
        /// adding it.
        /// </summary>
        private UiButton Add(UiButton.Kind style, string text, float x, float y, float w, float h, Action click)
        {
            UiButton b = new UiButton();
            b.Style = style;
            b.Text = text;
            b.Rect = new RectangleF(x, y, w, h);
            b.Click = click;
            Buttons.Add(b);
            return b;
        }

        // Hidden and disabled buttons take no mouse.
        private static bool Hit(UiButton b, Point p)
        {
            return b.Visible && b.Enabled && b.Rect.Contains(p);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            foreach (UiButton b in Buttons)
                b.Hover = Hit(b, e.Location);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            foreach (UiButton b in Buttons)
                b.Hover = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            down = Buttons.Find(b => Hit(b, e.Location));
            if (down != null)
                down.Pressed = true;
            Invalidate();
        }

        // A click counts only where the mouse is let go over the button that took it.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // down is cleared and Pressed is reset before Click runs, so the button is released
            // and redrawn whatever Click does, including closing the form.
            UiButton b = down;
            down = null;
            if (b == null)
                return;
            b.Pressed = false;
            Invalidate();
            // Hit is checked again at the release point. Letting go elsewhere, or over a button
            // that has meanwhile been disabled or hidden, only releases the button.
            if (Hit(b, e.Location) && b.Click != null)
                b.Click();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // The title and badge are painted before the buttons, so a button placed over them
            // covers them.
            if (cfg.ShowTitle)
                using (Font f = new Font(Font.FontFamily, 22, FontStyle.Bold))
                    g.DrawString(cfg.Name, f, Brushes.White, 24, 36);
            if (cfg.Badge.Length > 0)
                using (Font f = new Font(Font.FontFamily, 10, FontStyle.Bold))
                using (SolidBrush accent = new SolidBrush(cfg.Accent))
                    g.DrawString(cfg.Badge, f, accent, 28, 80);
            // Round buttons are never painted here, but Hit does not skip them, so they can still
            // take clicks.
            foreach (UiButton b in Buttons)
                if (b.Visible && b.Style != UiButton.Kind.Round)
                    Draw(g, b);
        }

        private void Draw(Graphics g, UiButton b)
        {
            if (b.Style != UiButton.Kind.Link)
            {
                // A highlighted button takes the accent colour. A window button takes the form's
                // own BackColor, so it shows only on hover or press. Any other button is dark
                // grey. Disabled wins over pressed, and pressed wins over hover.
                Color back = b.Highlight ? cfg.Accent
                    : b.Style == UiButton.Kind.Window ? BackColor : Color.FromArgb(56, 56, 64);
                if (!b.Enabled)
                    back = Color.FromArgb(48, 48, 52);
                else if (b.Pressed)
                    back = ControlPaint.Dark(back);
                else if (b.Hover)
                    back = ControlPaint.Light(back);
                using (SolidBrush fill = new SolidBrush(back))
                    g.FillRectangle(fill, b.Rect);
            }
            // Link buttons get no fill, only text, which is grey when disabled, white while
            // hovered or pressed, and silver otherwise.
            Color fore = !b.Enabled ? Color.Gray : b.Hover || b.Pressed ? Color.White : Color.Silver;
            FontStyle style = b.Style == UiButton.Kind.Link ? FontStyle.Underline
                : b.Style == UiButton.Kind.Normal ? FontStyle.Bold : FontStyle.Regular;
            // Normal buttons use bold 14 pt. Link buttons use underlined 10 pt, and Window buttons
            // regular 10 pt.
            using (Font f = new Font(Font.FontFamily, b.Style == UiButton.Kind.Normal ? 14 : 10, style))
            using (SolidBrush text = new SolidBrush(fore))
            using (StringFormat center = new StringFormat())
            {
                center.Alignment = StringAlignment.Center;
                center.LineAlignment = StringAlignment.Center;
                g.DrawString(b.Text, f, text, b.Rect, center);
            }
        }
    }
}
