/*
 * Edits the scenario's factions on a private native copy and writes that copy back into the map
 * document only when the user confirms. The constructor copies the document's scenario into `work`
 * and fills the template combo. It then fills the list from `work`. The add, remove and colour
 * handlers change `work`, and each edit goes through `Changed`, which sets the `changed` flag and
 * rebuilds the list. `ChangeFractions` shows the dialog modally. After OK with at least one edit,
 * it clears the document's scenario, copies `work` into it and marks the document modified. On
 * every exit it frees `work`.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Map > Fractions: the factions of the scenario. Add one from a faction template, remove one,
    // change its colour, on a copy of the scenario; OK puts the copy into the map, Cancel drops it.
    internal unsafe class FractionsF : Form
    {
        private ListView lv;
        private ComboBox cbTemplate;
        private Button bAdd, bRemove, bColor;
        /// <summary>
        /// Set by every edit through Changed; ChangeFractions writes the copy back only when this
        /// is true, so OK without any edit leaves the map's scenario and its modified flag alone.
        /// </summary>
        private bool changed;
        private Logic.Scenario* work;   // the copy being edited

        public FractionsF()
        {
            ClientSize = new Size(370, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // The working copy lives in native memory from Module1.@new; it is cleared and freed
            // only in the finally block of ChangeFractions, after the dialog has closed.
            work = (Logic.Scenario*)Module1.@new((uint)sizeof(Logic.Scenario));
            Module1.CopyScenario(work, Module1.GetDocumentScenario(Module1.GetMapDocument()));
            lv = new ListView();
            lv.View = View.Details;
            lv.FullRowSelect = true;
            lv.HideSelection = false;
            lv.MultiSelect = false;
            lv.Columns.Add("#fracName", 170);
            lv.Columns.Add("#fracSide", 100);
            lv.Columns.Add("#fracColor", 80);
            lv.Location = new Point(5, 5);
            lv.Size = new Size(360, 220);
            cbTemplate = new ComboBox();
            cbTemplate.DropDownStyle = ComboBoxStyle.DropDownList;
            cbTemplate.Location = new Point(5, 232);
            cbTemplate.Size = new Size(190, 21);
            bAdd = NewButton("#edAdd", 200, new EventHandler(OnAdd));
            bRemove = NewButton("#edDelete", 280, new EventHandler(OnRemove));
            bColor = NewButton("#fracColor", 5, new EventHandler(OnColor));
            bColor.Top = 260;
            // OK and Cancel get no click handler: their DialogResult ends the modal dialog.
            // NewButton places every button on row 231, so these two and the colour button are
            // moved down to row 260.
            Button ok = NewButton("#edOk", 210, null), cancel = NewButton("#edCancel", 290, null);
            ok.Top = cancel.Top = 260;
            ok.DialogResult = DialogResult.OK;
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lv, cbTemplate });
            AcceptButton = ok;
            CancelButton = cancel;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainFractions";

            Logic.FractionTemplateList* templates = FractionTemplatesContainer.Get.GetFractionTemplateList();
            // Items are added in template-list order, so a combo index is also a template-list
            // index; OnAdd fetches the template by that same index.
            for (int i = 0; i < templates->Count; i++)
                cbTemplate.Items.Add(TemplateName(templates->At(i)));
            // With no templates nothing is selected (-1), and OnAdd then returns without adding.
            cbTemplate.SelectedIndex = cbTemplate.Items.Count > 0 ? 0 : -1;
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
            Fill();
        }

        private Button NewButton(string text, int x, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.Location = new Point(x, 231);
            b.Size = new Size(75, 23);
            if (click != null)
                b.Click += click;
            Controls.Add(b);
            return b;
        }

        private static string TemplateName(Logic.FractionTemplateID* id)
        {
            return ShownName(&id->name, &id->locName);
        }

        /// <summary>
        /// The localized name wins; only when GetLocalized returns an empty string is the raw
        /// native name shown instead.
        /// </summary>
        private static string ShownName(NativeString* name, NativeString* locName)
        {
            string shown = Localization.EditorLocManager.Get.GetLocalized(locName, false, true);
            return shown.Length != 0 ? shown : new string(Module1.GetCString(name));
        }

        private Logic.Scenario* Scenario
        {
            get { return work; }
        }

        /// <summary>
        /// Rebuilds every row from the working copy, so row i always shows fractions.At(i);
        /// OnRemove and OnColor use a selected row index directly as a faction index.
        /// </summary>
        private void Fill()
        {
            Logic.Scenario* s = Scenario;
            lv.Items.Clear();
            for (int i = 0; i < s->fractions.Count; i++)
            {
                Logic.Fraction* f = s->fractions.At(i);
                ListViewItem item = new ListViewItem(ShownName(&f->name, &f->locName));
                item.SubItems.Add(new string(Module1.GetCString(&f->templateId.side)));
                item.SubItems.Add("");
                // Without this the row's style is used for every sub-item, and the BackColor set
                // on the colour cell below would not be drawn.
                item.UseItemStyleForSubItems = false;
                // ORing with 0xFF000000 forces full alpha whatever the stored top byte is, e.g. a
                // stored 0x0000FF00 is shown as opaque 0xFF00FF00.
                item.SubItems[2].BackColor = Color.FromArgb(unchecked(f->color | (int)0xFF000000));
                lv.Items.Add(item);
            }
        }

        /// <summary>
        /// Clearing and refilling the list drops the selection, so callers that want a row selected
        /// afterwards reselect it by index.
        /// </summary>
        private void Changed()
        {
            changed = true;
            Fill();
        }

        private void OnAdd(object sender, EventArgs e)
        {
            if (cbTemplate.SelectedIndex < 0)
                return;
            Logic.FractionTemplateID* id = FractionTemplatesContainer.Get.GetFractionTemplateList()->At(cbTemplate.SelectedIndex);
            // Only the working copy changes here; the map document is untouched until OK.
            Module1.AddFraction(Scenario, id, ((FractionTemplateProxy*)id)->first);
            Changed();
            // Selects the last row of the refilled list.
            lv.Items[lv.Items.Count - 1].Selected = true;
        }

        private void OnRemove(object sender, EventArgs e)
        {
            if (lv.SelectedIndices.Count == 0)
                return;
            // MultiSelect is off, so at most one index is selected and the first one is the
            // faction removed.
            Module1.RemoveFraction(Scenario, lv.SelectedIndices[0]);
            Changed();
        }

        private void OnColor(object sender, EventArgs e)
        {
            if (lv.SelectedIndices.Count == 0)
                return;
            int index = lv.SelectedIndices[0];
            Logic.Fraction* f = Scenario->fractions.At(index);
            using (ColorDialog dlg = new ColorDialog())
            {
                // The colour dialog opens on the current colour with full alpha, as the list shows
                // it.
                dlg.Color = Color.FromArgb(unchecked(f->color | (int)0xFF000000));
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // ToArgb stores the full 32-bit value, alpha byte included.
                f->color = dlg.Color.ToArgb();
            }
            Changed();
            // The refill in Changed cleared the selection; the edited row keeps its index, so it
            // is selected again.
            lv.Items[index].Selected = true;
        }

        // True when the factions were changed and accepted (they are then in the map's scenario).
        public static bool ChangeFractions(MainF owner)
        {
            using (FractionsF f = new FractionsF())
            {
                try
                {
                    // Cancel, or OK with no edit, returns false; the map's scenario and modified
                    // flag stay as they were.
                    if (f.ShowDialog(owner) != DialogResult.OK || !f.changed)
                        return false;
                    // The document's scenario is cleared and then filled from the working copy,
                    // and the document is marked modified.
                    Logic.Scenario* s = Module1.GetDocumentScenario(Module1.GetMapDocument());
                    Module1.ClearScenario(s);
                    Module1.CopyScenario(s, f.work);
                    Module1.SetModified(Module1.GetMapDocument(), true);
                    return true;
                }
                finally
                {
                    // Runs on every exit path, including a cancelled dialog and exceptions, so the
                    // working copy made in the constructor is released exactly once.
                    Module1.ClearScenario(f.work);
                    Module1.delete(f.work);
                }
            }
        }
    }
}
