/*
 * Shows a fixed dialog with two number fields and three check boxes. ShowSettings loads the
 * editor's current values into it, and only after OK does it write them back to MapEditor. It then
 * stores them in the user config under mruCount, undoCount, startupDialog and locText, and trims
 * the recent-map list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Edit > Options: how many recent maps the File menu keeps (and clearing that list), the undo
    // limit, the startup frame and the level text beside units; kept in the user config.
    public unsafe class SettingsF : Form
    {
        private NumericUpDown edMRUCount;
        private CheckBox cbClearMRU;
        private NumericUpDown edUndoCount;
        private CheckBox cbStartup;
        private CheckBox cbLocText;

        public SettingsF()
        {
            Label l = new Label();
            l.Location = new Point(10, 12);
            l.Size = new Size(200, 20);
            l.Text = "#setMRUCount";
            edMRUCount = new NumericUpDown();
            edMRUCount.Location = new Point(215, 10);
            edMRUCount.Size = new Size(60, 20);
            // The recent-map count is limited to 1..16. The undo count below is limited to 0..1000
            // (the NumericUpDown default minimum is 0).
            edMRUCount.Minimum = 1;
            edMRUCount.Maximum = 16;
            cbClearMRU = new CheckBox();
            cbClearMRU.Location = new Point(10, 40);
            cbClearMRU.Size = new Size(265, 20);
            cbClearMRU.Text = "#setClearMRU";
            Label lu = new Label();
            lu.Location = new Point(10, 68);
            lu.Size = new Size(200, 20);
            lu.Text = "#setUndoCount";
            edUndoCount = new NumericUpDown();
            edUndoCount.Location = new Point(215, 66);
            edUndoCount.Size = new Size(60, 20);
            edUndoCount.Maximum = 1000;
            cbStartup = new CheckBox();
            cbStartup.Location = new Point(10, 96);
            cbStartup.Size = new Size(265, 20);
            cbStartup.Text = "#setStartupDialog";
            cbLocText = new CheckBox();
            cbLocText.Location = new Point(10, 120);
            cbLocText.Size = new Size(265, 20);
            cbLocText.Text = "#setLocText";
            Button ok = new Button();
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(120, 150);
            ok.Text = "#edOk";
            Button cancel = new Button();
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(200, 150);
            cancel.Text = "#edCancel";
            Controls.AddRange(new Control[] { l, edMRUCount, cbClearMRU, lu, edUndoCount, cbStartup, cbLocText, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(285, 183);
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
            MapEditor e = MapEditor.Get;
            FormUtils.MRUList* mru = e.AppMRUList;
            using (SettingsF f = new SettingsF())
            {
                // Values are clamped before assignment because NumericUpDown.Value throws outside
                // Minimum..Maximum. A stored maxCount of 20 is shown as 16.
                f.edMRUCount.Value = Math.Max(1, Math.Min(16, mru->maxCount));
                f.edUndoCount.Value = Math.Max(0, Math.Min(1000, e.GetMaxUndoCount()));
                f.cbStartup.Checked = e.ShowStartupDialog;
                f.cbLocText.Checked = e.ShowLocText;
                // Returning here, before any write, means Cancel or closing the window changes
                // nothing, including the recent-map list.
                if (f.ShowDialog(e.GetMainF()) != DialogResult.OK)
                    return;
                mru->maxCount = (int)f.edMRUCount.Value;
                e.SetMaxUndoCount((int)f.edUndoCount.Value);
                e.ShowStartupDialog = f.cbStartup.Checked;
                e.ShowLocText = f.cbLocText.Checked;
                e.UserCfg.SetInt("mruCount", mru->maxCount);
                // Saves what GetMaxUndoCount reports after SetMaxUndoCount, not the raw field
                // value.
                e.UserCfg.SetInt("undoCount", e.GetMaxUndoCount());
                e.UserCfg.SetInt("startupDialog", e.ShowStartupDialog ? 1 : 0);
                e.UserCfg.SetInt("locText", e.ShowLocText ? 1 : 0);
                // keep is 0 when clearing is checked, which removes every entry. Otherwise the
                // list is cut to the new maximum, removing from the end: lowering the count from
                // 10 to 4 with 7 entries drops the last 3.
                int keep = f.cbClearMRU.Checked ? 0 : mru->maxCount;
                while (mru->Count > keep)
                    mru->RemoveAt(mru->Count - 1);
            }
        }
    }
}
