/*
 * Modal dialog that picks a trigger unit: one of five generic kinds, or a specific unit chosen by
 * name. The radio-button order in SetValue and Kind matches the kind constants, so a kind number
 * is the button's array index. EditParameter stores Kind in intValue and UnitName in strValue.
 */
namespace MapEditor2
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class TriggerUnitF : Form
    {
        private Button btCancel;
        private Button btOK;
        private Button btSelectUnit;
        private ComboBox cbEnum;
        private Container components;
        private RadioButton rbAir;
        private RadioButton rbAny;
        private RadioButton rbCurrent;
        private RadioButton rbLand;
        private RadioButton rbLastCreated;
        private RadioButton rbSpecified;

        public TriggerUnitF()
        {
            this.InitializeComponent();
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(TriggerUnitF));
            this.cbEnum = new ComboBox();
            this.rbSpecified = new RadioButton();
            this.rbCurrent = new RadioButton();
            this.rbAny = new RadioButton();
            this.btCancel = new Button();
            this.btOK = new Button();
            this.rbAir = new RadioButton();
            this.btSelectUnit = new Button();
            this.rbLand = new RadioButton();
            this.rbLastCreated = new RadioButton();
            base.SuspendLayout();
            this.cbEnum.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbEnum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbEnum.Location = new Point(0x7d, 0x7d);
            this.cbEnum.Name = "cbEnum";
            this.cbEnum.Size = new Size(0xb9, 0x15);
            this.cbEnum.TabIndex = 9;
            this.rbSpecified.Location = new Point(10, 0x7d);
            this.rbSpecified.Name = "rbSpecified";
            this.rbSpecified.Size = new Size(120, 0x18);
            this.rbSpecified.TabIndex = 8;
            this.rbSpecified.Text = "#trUConcreteUnit";
            this.rbSpecified.CheckedChanged += new EventHandler(this.rbSpecified_CheckedChanged);
            this.rbCurrent.Location = new Point(10, 0x4d);
            this.rbCurrent.Name = "rbCurrent";
            this.rbCurrent.Size = new Size(0x145, 0x18);
            this.rbCurrent.TabIndex = 7;
            this.rbCurrent.Text = "#trUActiveUnit";
            this.rbAny.Location = new Point(10, 5);
            this.rbAny.Name = "rbAny";
            this.rbAny.Size = new Size(0x145, 0x18);
            this.rbAny.TabIndex = 6;
            this.rbAny.Text = "#trUAnyUnit";
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.FlatStyle = FlatStyle.Flat;
            this.btCancel.Location = new Point(260, 0x9e);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 11;
            this.btCancel.Text = "#edCancel";
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.FlatStyle = FlatStyle.Flat;
            this.btOK.Location = new Point(0xaf, 160);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 10;
            this.btOK.Text = "#edOk";
            this.rbAir.Location = new Point(10, 0x35);
            this.rbAir.Name = "rbAir";
            this.rbAir.Size = new Size(0x145, 0x18);
            this.rbAir.TabIndex = 12;
            this.rbAir.Text = "#trUAnyAirUnit";
            this.btSelectUnit.Enabled = false;
            this.btSelectUnit.FlatStyle = FlatStyle.Flat;
            this.btSelectUnit.Image = (Image) manager.GetObject("btSelectUnit.Image");
            this.btSelectUnit.Location = new Point(310, 0x7d);
            this.btSelectUnit.Name = "btSelectUnit";
            this.btSelectUnit.Size = new Size(0x19, 0x17);
            this.btSelectUnit.TabIndex = 13;
            this.rbLand.Location = new Point(10, 0x1d);
            this.rbLand.Name = "rbLand";
            this.rbLand.Size = new Size(0x145, 0x18);
            this.rbLand.TabIndex = 14;
            this.rbLand.Text = "#trUAnyLandUnit";
            this.rbLastCreated.Location = new Point(10, 0x65);
            this.rbLastCreated.Name = "rbLastCreated";
            this.rbLastCreated.Size = new Size(0x145, 0x18);
            this.rbLastCreated.TabIndex = 15;
            this.rbLastCreated.Text = "#trULastCreateUnit";
            base.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new Size(5, 13);
            base.CancelButton = this.btCancel;
            this.ClientSize = new Size(0x15d, 190);
            base.Controls.Add(this.rbLastCreated);
            base.Controls.Add(this.rbLand);
            base.Controls.Add(this.btSelectUnit);
            base.Controls.Add(this.rbAir);
            base.Controls.Add(this.cbEnum);
            base.Controls.Add(this.rbSpecified);
            base.Controls.Add(this.rbCurrent);
            base.Controls.Add(this.rbAny);
            base.Controls.Add(this.btCancel);
            base.Controls.Add(this.btOK);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "TriggerUnitF";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TriggerUnitF";
            base.ResumeLayout(false);
        }

        private void rbSpecified_CheckedChanged(object sender, EventArgs e)
        {
            this.cbEnum.Enabled = this.rbSpecified.Checked;
        }

        // Unit value kinds (intValue); a specified unit also has its name (strValue).
        public const int Specified = 0, Active = 1, Any = 2, AnyAir = 3, AnyLand = 4, LastCreated = 5;

        public void SetValue(string[] unitNames, int kind, string name)
        {
            this.cbEnum.Items.Clear();
            // The stored name stays selectable even if no unit on the map has it now, because
            // AddItems appends a missing name.
            TriggerDialogNameSelectF.AddItems(this.cbEnum, unitNames, name);
            RadioButton[] kinds = { this.rbSpecified, this.rbCurrent, this.rbAny, this.rbAir, this.rbLand, this.rbLastCreated };
            // A kind outside 0 to 5 checks the Any button. For example, kind 4 checks rbLand.
            kinds[kind >= 0 && kind < kinds.Length ? kind : Any].Checked = true;
            this.cbEnum.Enabled = this.rbSpecified.Checked;
        }

        public int Kind
        {
            get
            {
                RadioButton[] kinds = { this.rbSpecified, this.rbCurrent, this.rbAny, this.rbAir, this.rbLand, this.rbLastCreated };
                for (int i = 0; i < kinds.Length; i++)
                    if (kinds[i].Checked)
                        return i;
                // With no button checked, Kind falls back to Any.
                return Any;
            }
        }

        public string UnitName
        {
            // The name is "" unless a specific unit is chosen and a list entry is selected.
            get { return this.rbSpecified.Checked && this.cbEnum.SelectedIndex >= 0 ? (string)this.cbEnum.SelectedItem : ""; }
        }
    }
}
