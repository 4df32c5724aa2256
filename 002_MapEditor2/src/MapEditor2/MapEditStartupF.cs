using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Splash window shown while the editor starts; MapEditor hides it once the main form is up.
    public class MapEditStartupF : Form
    {
        private Label lTitle;

        public MapEditStartupF()
        {
            lTitle = new Label();
            lTitle.Dock = DockStyle.Fill;
            lTitle.TextAlign = ContentAlignment.MiddleCenter;
            lTitle.Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
            lTitle.Text = "MapEditor2";
            Controls.Add(lTitle);
            ClientSize = new Size(360, 120);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Text = "MapEditor2";
        }
    }
}
