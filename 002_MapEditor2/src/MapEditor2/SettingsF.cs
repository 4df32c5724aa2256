using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Edit > Options: how many recent maps the File menu keeps, and clearing that list.
    public unsafe class SettingsF : Form
    {
        private NumericUpDown edMRUCount;
        private CheckBox cbClearMRU;

        public SettingsF()
        {
            Label l = new Label();
            l.Location = new Point(10, 12);
            l.Size = new Size(200, 20);
            l.Text = "#setMRUCount";
            edMRUCount = new NumericUpDown();
            edMRUCount.Location = new Point(215, 10);
            edMRUCount.Size = new Size(60, 20);
            edMRUCount.Minimum = 0;
            edMRUCount.Maximum = 16;
            cbClearMRU = new CheckBox();
            cbClearMRU.Location = new Point(10, 40);
            cbClearMRU.Size = new Size(265, 20);
            cbClearMRU.Text = "#setClearMRU";
            Button ok = new Button();
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(120, 72);
            ok.Text = "#edOk";
            Button cancel = new Button();
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(200, 72);
            cancel.Text = "#edCancel";
            Controls.AddRange(new Control[] { l, edMRUCount, cbClearMRU, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(285, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainOptions";
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        public static void ShowSettings()
        {
            FormUtils.MRUList* mru = MapEditor.Get.AppMRUList;
            using (SettingsF f = new SettingsF())
            {
                f.edMRUCount.Value = Math.Max(0, Math.Min(16, mru->maxCount));
                if (f.ShowDialog(MapEditor.Get.GetMainF()) != DialogResult.OK)
                    return;
                mru->maxCount = (int)f.edMRUCount.Value;
                int keep = f.cbClearMRU.Checked ? 0 : mru->maxCount;
                while (mru->Count > keep)
                    mru->RemoveAt(mru->Count - 1);
            }
        }
    }
}
