/*
 * Lays out six push-style check boxes on a 108-pixel square, one for each hex direction. A click
 * first marks the clicked button as the only pushed one, then passes its direction, read from the
 * button's Tag, to the OnOrientChanged subscribers. The image for each button is looked up by its
 * index.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MapEditor2
{
    // Six direction buttons (hex orientations 0..5). A click raises OnOrientChanged;
    // PushOrientButton only shows the given direction as pushed.
    public class OrientBox : UserControl
    {
        public delegate void OrientChangeEvent(int orient);
        public event OrientChangeEvent OnOrientChanged;

        private CheckBox[] buttons = new CheckBox[6];
        // Button cells around the centre of a hex, clockwise from the top-right.
        private static readonly Point[] cells = { new Point(2, 0), new Point(2, 1), new Point(1, 1), new Point(0, 1), new Point(0, 0), new Point(1, -1) };

        public OrientBox()
        {
            Size = new Size(108, 108);
            for (int i = 0; i < 6; i++)
            {
                CheckBox b = new CheckBox();
                b.Appearance = Appearance.Button;
                b.Size = new Size(34, 34);
                // The middle column (X == 1) keeps whole rows, and the two side columns are raised
                // by 17 px to stagger them like a hex. For example, i = 0 at (2,0) gives x = 72, y
                // = 20, and i = 2 at (1,1) gives x = 37, y = 72.
                b.Location = new Point(2 + cells[i].X * 35, 37 + cells[i].Y * 35 - (cells[i].X == 1 ? 0 : 17));
                b.Tag = i;
                // The path is relative, so the images are found only from the working directory.
                // If a file is missing, the button shows its index as text instead.
                string file = String.Format("DataTools/MapEditor2/ToolButtons/Orient_{0}.png", i);
                if (File.Exists(file))
                    b.Image = Image.FromFile(file);
                else
                    b.Text = i.ToString();
                b.Click += new EventHandler(OnButtonClick);
                buttons[i] = b;
                Controls.Add(b);
            }
        }

        public void PushOrientButton(int orient)
        {
            // An orient outside 0..5 leaves all six buttons unpushed.
            for (int i = 0; i < 6; i++)
                buttons[i].Checked = i == orient;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            int orient = (int)((Control)sender).Tag;
            // The check box toggles itself before Click fires, so this call re-pushes an already
            // pushed button instead of leaving it released.
            PushOrientButton(orient);
            if (OnOrientChanged != null)
                OnOrientChanged(orient);
        }
    }
}
