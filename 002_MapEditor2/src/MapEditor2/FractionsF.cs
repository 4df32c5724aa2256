using System;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Map > Fractions: the factions of the scenario. Add one from a faction template, remove one,
    // change its colour; the changes go to the scenario at once (the map is marked changed).
    internal unsafe class FractionsF : Form
    {
        private ListView lv;
        private ComboBox cbTemplate;
        private Button bAdd, bRemove, bColor;
        private bool changed;

        public FractionsF()
        {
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
            lv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cbTemplate = new ComboBox();
            cbTemplate.DropDownStyle = ComboBoxStyle.DropDownList;
            cbTemplate.Location = new Point(5, 232);
            cbTemplate.Size = new Size(190, 21);
            cbTemplate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            bAdd = NewButton("#edAdd", 200, new EventHandler(OnAdd));
            bRemove = NewButton("#edDelete", 280, new EventHandler(OnRemove));
            bColor = NewButton("#fracColor", 5, new EventHandler(OnColor));
            bColor.Top = 260;
            Button close = NewButton("#edClose", 290, null);
            close.Top = 260;
            close.DialogResult = DialogResult.OK;
            close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.AddRange(new Control[] { lv, cbTemplate });
            CancelButton = close;
            ClientSize = new Size(370, 290);
            MinimumSize = new Size(300, 250);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainFractions";

            Logic.FractionTemplateList* templates = FractionTemplatesContainer.Get.GetFractionTemplateList();
            for (int i = 0; i < templates->Count; i++)
                cbTemplate.Items.Add(TemplateName(templates->At(i)));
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
            b.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            if (click != null)
                b.Click += click;
            Controls.Add(b);
            return b;
        }

        private static string TemplateName(Logic.FractionTemplateID* id)
        {
            string name = Localization.EditorLocManager.Get.GetLocalized(&id->locName, false, true);
            return name.Length != 0 ? name : new string(Module1.fhl(&id->name));
        }

        private static Logic.Scenario* Scenario
        {
            get { return Module1.GetDocumentScenario(Module1.GameDocData()); }
        }

        private void Fill()
        {
            Logic.Scenario* s = Scenario;
            lv.Items.Clear();
            for (int i = 0; i < s->fractions.Count; i++)
            {
                Logic.Fraction* f = s->fractions.At(i);
                ListViewItem item = new ListViewItem(Module1.GetFractionName(Module1.GameDocData(), f->id));
                item.SubItems.Add(new string(Module1.fhl(&f->templateId.side)));
                item.SubItems.Add("");
                item.UseItemStyleForSubItems = false;
                item.SubItems[2].BackColor = Color.FromArgb(unchecked(f->color | (int)0xFF000000));
                lv.Items.Add(item);
            }
        }

        private void Changed()
        {
            changed = true;
            Module1.SetModified(Module1.GameDocData(), true);
            Fill();
        }

        private void OnAdd(object sender, EventArgs e)
        {
            if (cbTemplate.SelectedIndex < 0)
                return;
            Logic.FractionTemplateID* id = FractionTemplatesContainer.Get.GetFractionTemplateList()->At(cbTemplate.SelectedIndex);
            Module1.AddFraction(Scenario, id, ((FractionTemplateProxy*)id)->first);
            Changed();
            lv.Items[lv.Items.Count - 1].Selected = true;
        }

        private void OnRemove(object sender, EventArgs e)
        {
            if (lv.SelectedIndices.Count == 0)
                return;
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
                dlg.Color = Color.FromArgb(unchecked(f->color | (int)0xFF000000));
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                f->color = dlg.Color.ToArgb();
            }
            Changed();
            lv.Items[index].Selected = true;
        }

        // True when the factions were changed.
        public static bool ChangeFractions(MainF owner)
        {
            using (FractionsF f = new FractionsF())
            {
                f.ShowDialog(owner);
                return f.changed;
            }
        }
    }
}
