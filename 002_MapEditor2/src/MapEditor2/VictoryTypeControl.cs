/*
 * Edits one victory level through a group box of controls. Init binds a native VictoryType pointer
 * and copies its fields into the controls, and Store writes the controls back through that same
 * pointer. Init must run first; until then the pointer is null and Store does nothing. The enabled
 * checkbox enables or disables every other editor, and the artefact and unit lists are edited as
 * comma-separated text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Editor of one victory level (gold, silver, bronze) of a mission type: whether it is used,
    // its time limit in turns, the tasks to complete and the reward (gold, artefacts, units).
    public unsafe class VictoryTypeControl : UserControl
    {
        private GroupBox gb;
        private CheckBox cbEnabled;
        private NumericUpDown edTime;
        private CheckedListBox lbTasks;
        private NumericUpDown edGold;
        private TextBox tbArtefacts;
        private TextBox tbUnits;
        /// <summary>
        /// Record bound by Init; Store writes through it, and it stays null until Init runs.
        /// </summary>
        private TriggerSystem.VictoryType* victory;

        public VictoryTypeControl()
        {
            gb = new GroupBox();
            gb.Dock = DockStyle.Fill;
            cbEnabled = new CheckBox();
            cbEnabled.Location = new Point(8, 16);
            cbEnabled.Size = new Size(260, 20);
            cbEnabled.Text = "#comVictoryEnabled";
            cbEnabled.CheckedChanged += new EventHandler(OnEnabledChanged);
            edTime = new NumericUpDown();
            edTime.Maximum = 1000;
            lbTasks = new CheckedListBox();
            lbTasks.CheckOnClick = true;
            edGold = new NumericUpDown();
            edGold.Maximum = 1000000;
            tbArtefacts = new TextBox();
            tbUnits = new TextBox();
            gb.Controls.Add(cbEnabled);
            // Rows start below the checkbox, which is 20 high at top 16; each AddRow moves y past
            // its row.
            int y = 40;
            AddRow("#comVictoryTurns", edTime, ref y, 20);
            AddRow("#comVictoryTasks", lbTasks, ref y, 150);
            AddRow("#comRewardGold", edGold, ref y, 20);
            AddRow("#comRewardArtefacts", tbArtefacts, ref y, 20);
            AddRow("#comRewardUnits", tbUnits, ref y, 20);
            Controls.Add(gb);
            // The height fits the rows plus an 8-pixel margin: y goes 40, 84, 258, 302, 346, 390,
            // so the height is 398.
            Size = new Size(288, y + 8);
        }

        private void AddRow(string caption, Control edit, ref int y, int height)
        {
            Label l = new Label();
            l.Location = new Point(8, y);
            l.Size = new Size(270, 16);
            l.Text = caption;
            edit.Location = new Point(8, y + 18);
            edit.Size = new Size(270, height);
            edit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gb.Controls.Add(l);
            gb.Controls.Add(edit);
            // The 24 extra pixels cover the 16-pixel label, its 2-pixel gap and a 6-pixel space
            // before the next row.
            y += height + 24;
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            edTime.Enabled = lbTasks.Enabled = edGold.Enabled = tbArtefacts.Enabled = tbUnits.Enabled = cbEnabled.Checked;
        }

        private static string Join(StringVector* v)
        {
            string[] names = new string[v->size()];
            for (uint i = 0; i < v->size(); i++)
                names[i] = new string(Module1.GetCString(v->_First + i));
            // An empty vector gives "".
            return String.Join(", ", names);
        }

        private static void Split(StringVector* v, string text)
        {
            Module1.FreeEntries28(v);
            // Parts are trimmed and blank ones dropped, so " a, ,b " stores "a" and "b" in that
            // order.
            foreach (string part in text.Split(','))
                if (part.Trim().Length != 0)
                    Module1.StringVector_push_back(v, part.Trim());
        }

        // Shows the victory level vt (title: #key); taskNames are the tasks of the triggers.
        public void Init(TriggerSystem.VictoryType* vt, string[] taskNames, string title)
        {
            victory = vt;
            gb.Text = title;
            cbEnabled.Checked = vt->type != 0;
            // Values outside 0..1000 are clamped, because setting NumericUpDown.Value out of range
            // throws; a time of 5000 shows 1000.
            edTime.Value = Math.Max(edTime.Minimum, Math.Min(edTime.Maximum, vt->time));
            lbTasks.Items.Clear();
            foreach (string task in taskNames)
                lbTasks.Items.Add(task);
            for (uint i = 0; i < vt->tasks.size(); i++)
            {
                string task = new string(Module1.GetCString(vt->tasks._First + i));
                // A stored task missing from taskNames is appended, so it still shows as checked
                // and Store keeps it.
                int index = lbTasks.Items.IndexOf(task);
                if (index < 0)
                    index = lbTasks.Items.Add(task);
                lbTasks.SetItemChecked(index, true);
            }
            edGold.Value = Math.Max(edGold.Minimum, Math.Min(edGold.Maximum, vt->reward.gold));
            tbArtefacts.Text = Join(&vt->reward.artefacts);
            tbUnits.Text = Join(&vt->reward.units);
            // Called directly because CheckedChanged does not fire when Checked keeps its old
            // value.
            OnEnabledChanged(null, null);
        }

        // Writes the controls back into the victory level.
        public void Store()
        {
            if (victory == null)
                return;
            // Any nonzero type read by Init is written back as 1.
            victory->type = cbEnabled.Checked ? 1 : 0;
            victory->time = (int)edTime.Value;
            Module1.FreeEntries28(&victory->tasks);
            // Only the checked tasks are stored, in list order.
            foreach (object task in lbTasks.CheckedItems)
                Module1.StringVector_push_back(&victory->tasks, (string)task);
            victory->reward.gold = (int)edGold.Value;
            Split(&victory->reward.artefacts, tbArtefacts.Text);
            Split(&victory->reward.units, tbUnits.Text);
        }
    }
}
