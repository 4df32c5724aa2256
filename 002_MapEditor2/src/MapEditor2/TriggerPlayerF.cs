/*
 * Modal dialog that picks a trigger player: any player, the active player, or one faction from a
 * list. SetValue fills the faction names with a parallel array of ids and checks the radio button
 * that matches the stored value. Value turns the choice back into the int that ValueText and
 * EditParameter use.
 */
namespace MapEditor2
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class TriggerPlayerF : Form
    {
        private Button btCancel;
        private Button btOK;
        private ComboBox cbEnum;
        private Container components;
        private RadioButton rbAny;
        private RadioButton rbCurrent;
        private RadioButton rbSpecified;

        public TriggerPlayerF()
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
            ResourceManager manager = new ResourceManager(typeof(TriggerPlayerF));
            this.cbEnum = new ComboBox();
            this.btCancel = new Button();
            this.btOK = new Button();
            this.rbAny = new RadioButton();
            this.rbSpecified = new RadioButton();
            this.rbCurrent = new RadioButton();
            base.SuspendLayout();
            this.cbEnum.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbEnum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbEnum.Location = new Point(0x87, 70);
            this.cbEnum.Name = "cbEnum";
            this.cbEnum.Size = new Size(230, 0x15);
            this.cbEnum.TabIndex = 3;
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.FlatStyle = FlatStyle.Flat;
            this.btCancel.Location = new Point(0x128, 0x68);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "#edCancel";
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.FlatStyle = FlatStyle.Flat;
            this.btOK.Location = new Point(0xd3, 0x68);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 4;
            this.btOK.Text = "#edOk";
            this.rbAny.Location = new Point(10, 10);
            this.rbAny.Name = "rbAny";
            this.rbAny.TabIndex = 0;
            this.rbAny.Text = "#trPAnyPlayer";
            this.rbSpecified.Location = new Point(10, 70);
            this.rbSpecified.Name = "rbSpecified";
            this.rbSpecified.Size = new Size(120, 0x18);
            this.rbSpecified.TabIndex = 2;
            this.rbSpecified.Text = "#trPCurrPlayer";
            this.rbSpecified.CheckedChanged += new EventHandler(this.rbSpecified_CheckedChanged);
            this.rbCurrent.Location = new Point(10, 40);
            this.rbCurrent.Name = "rbCurrent";
            this.rbCurrent.Size = new Size(0x163, 0x18);
            this.rbCurrent.TabIndex = 8;
            this.rbCurrent.Text = "#trPActivPlayer";
            base.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new Size(5, 13);
            base.CancelButton = this.btCancel;
            this.ClientSize = new Size(0x17b, 0x87);
            base.Controls.Add(this.rbCurrent);
            base.Controls.Add(this.cbEnum);
            base.Controls.Add(this.rbSpecified);
            base.Controls.Add(this.rbAny);
            base.Controls.Add(this.btCancel);
            base.Controls.Add(this.btOK);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "TriggerPlayerF";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TriggerPlayerF";
            base.ResumeLayout(false);
        }

        private void rbSpecified_CheckedChanged(object sender, EventArgs e)
        {
            // The faction list can only be used while the specific-faction button is checked.
            this.cbEnum.Enabled = this.rbSpecified.Checked;
        }

        // Any player, the active (current) player, or a faction by id.
        public const int AnyPlayer = -1;
        public const int ActivePlayer = -2;

        private int[] ids = new int[0];

        // Fills the faction list (names and ids) and shows the value.
        public void SetValue(string[] names, int[] fractionIds, int value)
        {
            ids = fractionIds;
            this.cbEnum.Items.Clear();
            this.cbEnum.Items.AddRange(names);
            // For example, ids {3,7} with value 7 check the specific-faction button and select
            // index 1. A value of 0 or more that is not in ids still checks that button, but
            // selects the first faction.
            int index = Array.IndexOf(ids, value);
            // A negative value other than -1 or -2 leaves all three buttons unchecked.
            this.rbAny.Checked = value == AnyPlayer;
            this.rbCurrent.Checked = value == ActivePlayer;
            this.rbSpecified.Checked = value >= 0;
            this.cbEnum.SelectedIndex = index >= 0 ? index : (ids.Length > 0 ? 0 : -1);
            this.cbEnum.Enabled = this.rbSpecified.Checked;
        }

        public int Value
        {
            get
            {
                // With no faction selected, or no button checked, the result falls back to
                // AnyPlayer.
                if (this.rbSpecified.Checked && this.cbEnum.SelectedIndex >= 0)
                    return ids[this.cbEnum.SelectedIndex];
                return this.rbCurrent.Checked ? ActivePlayer : AnyPlayer;
            }
        }
    }
}
