/*
 * Draws Windows Forms style frames onto a Graphics surface and shrinks the caller's rectangle to
 * the area inside them. DrawBorder picks colors for each BorderStyle and paints them through
 * DrawBevel. DrawBevel draws the right and bottom edges with one pen and the top and left edges
 * with the other. ResizeRect then moves the rectangle inward through its ref parameter, so later
 * drawing stays inside the frame.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Chipmunk.Windows.Forms
{
    class CanvasUtilities
    {
        public static void DrawBevel(Graphics g, Rectangle r, Color light, Color dark)
        {
            // A rectangle two pixels or less in either size gets no lines at all; for example,
            // width 2 returns here.
            if (r.Width <= 2 || r.Height <= 2)
            {
                return;
            }

            using (Pen l = new Pen(light))
            {
                using (Pen d = new Pen(dark))
                {
                    //
                    // Draw the rectangle.
                    //
                    g.DrawLine(l, r.Right, r.Top, r.Right, r.Bottom);
                    g.DrawLine(l, r.Right, r.Bottom, r.Left, r.Bottom);
                    // Top and left edges take the second color. So passing a light color first and
                    // a dark one second makes the frame look sunken, and swapping them makes it
                    // look raised.
                    g.DrawLine(d, r.Right, r.Top, r.Left, r.Top);
                    g.DrawLine(d, r.Left, r.Top, r.Left, r.Bottom);
                }
            }
        }

        /// <summary>
        /// Moves the top-left corner inward by resizeBy. With centered, both sides shrink, so X 0
        /// and width 100 with resizeBy 1 becomes X 1 and width 98. Otherwise only the top-left
        /// moves, giving width 99.
        /// </summary>
        public static void ResizeRect(ref Rectangle rect, int resizeBy, bool centered)
        {
            rect.X += resizeBy;
            rect.Y += resizeBy;
            if (centered)
            {
                rect.Width -= resizeBy * 2;
                rect.Height -= resizeBy * 2;
            }
            else
            {
                rect.Width -= resizeBy;
                rect.Height -= resizeBy;
            }
        }

        public static void DrawBorder(Graphics g, ref Rectangle r, BorderStyle borderStyle)
        {
            switch (borderStyle)
            {
                //
                // No frame.
                //
                case BorderStyle.None:
                    {
                        // Returning here skips the shrink after the switch, so with no frame r
                        // stays as passed.
                        return;
                    }

                //
                // The frame is 3D, with borders shaded to show the top and left edges of the frame are higher than its bottom and right edges.
                //
                case BorderStyle.Sunken:
                    {
                        DrawBevel(g, r, SystemColors.ControlLightLight, SystemColors.ControlDark);
                    }
                    break;

                //
                // The frame is 3D, with borders shaded to show the bottom and right edges of the frame are higher than its top and left edges.
                //
                case BorderStyle.Raised:
                    {
                        DrawBevel(g, r, SystemColors.ControlDark, SystemColors.ControlLightLight);
                    }
                    break;

                //
                // The frame is a ThreeDDarkShadow.
                //
                case BorderStyle.Flat:
                    {
                        DrawBevel(g, r, SystemColors.ControlDarkDark, SystemColors.ControlDarkDark);
                    }
                    break;

                //
                // The frame is raised.
                //
                case BorderStyle.Ridge:
                    {
                        g.DrawRectangle(new Pen(SystemColors.ControlDark), r.X, r.Y, r.Width + 1, r.Height + 1);
                        DrawBevel(g, new Rectangle(r.X + 1, r.Y + 1, r.Width, r.Height), SystemColors.ControlDark, SystemColors.ControlDark);
                        DrawBevel(g, r, SystemColors.ControlLightLight, SystemColors.ControlLightLight);

                        // Ridge and Groove frames are two pixels thick, so r shrinks here and once
                        // more after the switch. X 0 and width 100 ends as X 2 and width 98.
                        ResizeRect(ref r, 1, false);
                    }
                    break;

                //
                // The frame is sunken.
                //
                case BorderStyle.Groove:
                    {
                        g.DrawRectangle(new Pen(SystemColors.ControlLightLight), r.X, r.Y, r.Width + 1, r.Height + 1);
                        DrawBevel(g, new Rectangle(r.X + 1, r.Y + 1, r.Width, r.Height), SystemColors.ControlLightLight, SystemColors.ControlLightLight);
                        DrawBevel(g, r, SystemColors.ControlDark, SystemColors.ControlDark);

                        ResizeRect(ref r, 1, false);
                    }
                    break;
            }

            //
            // Resize the rectangle.
            //
            ResizeRect(ref r, 1, false);
        }
    }
}
