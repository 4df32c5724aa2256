/*
 * Builds a fixed-size modal box that shows "MapEditor2" with the running application's product
 * version, plus one OK button. The "#" form caption is set before LocalizeForm is called on the
 * finished form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Help > About: program name and version.
    public class MapEditAboutF : Form
    {
        public MapEditAboutF()
        {
            Label l = new Label();
            l.Location = new Point(10, 10);
            l.Size = new Size(280, 50);
            l.TextAlign = ContentAlignment.MiddleCenter;
            l.Text = String.Format("MapEditor2 {0}", Application.ProductVersion);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(113, 70);
            Controls.Add(l);
            Controls.Add(ok);
            // OK is both the accept and the cancel button, so Enter and Esc both close the box
            // with DialogResult.OK.
            AcceptButton = ok;
            CancelButton = ok;
            ClientSize = new Size(300, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainHelpAbout";
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }
    }
}
