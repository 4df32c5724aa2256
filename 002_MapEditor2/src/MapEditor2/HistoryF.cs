/*
 * Shows the editor's change-history text file in a read-only, unwrapped, scrollable text box
 * filling a modal window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MapEditor2
{
    // Help > What's new: shows the change history text shipped with the editor.
    public class HistoryF : Form
    {
        /// <summary>
        /// A relative path, so it is resolved against the process's current directory, not the
        /// executable's folder.
        /// </summary>
        public const string HistoryFile = "DataTools/MapEditor2/History.txt";

        public HistoryF()
        {
            TextBox tb = new TextBox();
            tb.Multiline = true;
            tb.ReadOnly = true;
            tb.ScrollBars = ScrollBars.Both;
            tb.WordWrap = false;
            tb.Dock = DockStyle.Fill;
            // A missing file gives an empty box rather than an error.
            tb.Text = File.Exists(HistoryFile) ? File.ReadAllText(HistoryFile) : "";
            Controls.Add(tb);
            ClientSize = new Size(520, 400);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainHelpNew";
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        public static void ShowHistory()
        {
            // Shown modally with no owner window.
            using (HistoryF f = new HistoryF())
                f.ShowDialog();
        }
    }
}
