/*
 * Nine toggle buttons in a 3x3 grid act like a radio group: a click checks one button, clears the
 * rest and raises OnAnchorChanged with its index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // 3x3 grid of buttons choosing the corner/edge/centre the map keeps when resized:
    // anchor = row * 3 + column (0 = top-left, 4 = centre, 8 = bottom-right).
    public class AnchorBox : UserControl
    {
        public delegate void AnchorChangeEvent(int anchor);
        public event AnchorChangeEvent OnAnchorChanged;

        private CheckBox[] buttons = new CheckBox[9];

        public AnchorBox()
        {
            Size = new Size(72, 72);
            for (int i = 0; i < 9; i++)
            {
                CheckBox b = new CheckBox();
                b.Appearance = Appearance.Button;
                b.Size = new Size(22, 22);
                // Buttons sit on a 24-pixel pitch: i = 5 is column 2, row 1, at (49, 25).
                b.Location = new Point(1 + (i % 3) * 24, 1 + (i / 3) * 24);
                b.Tag = i;
                b.Click += new EventHandler(OnButtonClick);
                buttons[i] = b;
                Controls.Add(b);
            }
            PushAnchor(0);
        }

        public void PushAnchor(int anchor)
        {
            // Sets the checks only and raises no event, so callers can sync the box without
            // feedback.
            for (int i = 0; i < 9; i++)
                buttons[i].Checked = i == anchor;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            int anchor = (int)((Control)sender).Tag;
            // Re-checking keeps the clicked button on even though the click itself toggled it off.
            PushAnchor(anchor);
            if (OnAnchorChanged != null)
                OnAnchorChanged(anchor);
        }
    }
}
