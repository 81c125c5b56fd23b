/*
 * Owner-draws one entry of a template list box: a 48-pixel icon, the template name, and a second
 * line giving the template's origin and local download date and time, in white when the row is
 * selected. It also widens the list's HorizontalExtent to fit the widest text drawn so far, so
 * horizontal scrolling can reach the end of long lines.
 */
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public static class TemplateListDraw
    {
        public static void OnTemplateListDrawItem(object sender, DrawItemEventArgs e,
            SizeF displayScaleFactor)
        {
            var listBox = (sender as ListBox);

            // Index is negative when there is no item to draw, for example in an empty list.
            if (e.Index < 0) return;

            var item = (listBox.Items[e.Index] as OfflineTemplateListItem);
            // Items of any other type get nothing drawn, not even a background.
            if (item != null)
            {
                IOfflineTemplateInfo template = item.OfflineTemplate;
                e.DrawBackground();
                Brush myBrush = new SolidBrush(Color.FromArgb(25, 74, 138));
                Brush subBrush = Brushes.DarkGray;

                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    myBrush = Brushes.White;
                    subBrush = Brushes.White;
                }

                // Determine the size of the who rectangle and call out the Graphics object
                // for better code readability.
                var rect = e.Bounds;
                Graphics g = e.Graphics;
                g.DrawImage(Resources.NewTemplate48,
                    new Rectangle(new Point(rect.Left + 15, rect.Top + 6), new Size(48, 48)));

                // Prepare Font and Brush.
                Font drawFont = new Font("Segoe UI", 12, FontStyle.Regular);
                Font subFont = new Font("Segoe UI", 10, FontStyle.Regular);

                // Draw the text.
                string s = template.Name;
                string ss = string.Format("Downloaded from {0} on {1}, {2}", template.Origin, template.OriginDate.ToLocalTime().ToShortDateString(),
                    template.OriginDate.ToLocalTime().ToShortTimeString());

                g.DrawString(s, drawFont, myBrush, rect.Left + 70, rect.Top + 10);
                // Only this line's vertical offset is scaled: at a height factor of 1.25 it starts
                // 37.5 pixels below the row top instead of 30.
                g.DrawString(ss, subFont, subBrush, rect.Left + 72, rect.Top + 30 * displayScaleFactor.Height);

                // The 75 covers the left offset; text widths of 200 and 240.4 give 75 + 240 = 315.
                int width = 75 + Convert.ToInt32(Math.Max(g.MeasureString(s, drawFont).Width, g.MeasureString(ss, subFont).Width));

                // The extent only grows, so the widest item drawn so far sets it.
                if (width > listBox.HorizontalExtent)
                {
                    listBox.HorizontalExtent = width;
                }

                e.DrawFocusRectangle();
            }
        }
    }
}
