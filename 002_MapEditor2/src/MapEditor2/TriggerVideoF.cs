/*
 * Modal dialog that picks a video name for a trigger from a drop-down list. Filling and reading
 * the list are delegated to TriggerDialogNameSelectF's shared helpers, so it behaves exactly like
 * the dialog-name picker.
 */
namespace MapEditor2
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class TriggerVideoF : Form
    {
        private Button btCancel;
        private Button btOK;
        private ComboBox cbEnum;
        private Container components;

        public TriggerVideoF()
        {
            this.InitializeComponent();
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(TriggerVideoF));
            this.btCancel = new Button();
            this.btOK = new Button();
            this.cbEnum = new ComboBox();
            base.SuspendLayout();
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.FlatStyle = FlatStyle.Flat;
            this.btCancel.Location = new Point(0xff, 60);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(0x49, 0x17);
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "#edCancel";
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.FlatStyle = FlatStyle.Flat;
            this.btOK.Location = new Point(170, 60);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 5;
            this.btOK.Text = "#edOk";
            this.cbEnum.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cbEnum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbEnum.Location = new Point(10, 5);
            this.cbEnum.Name = "cbEnum";
            this.cbEnum.Size = new Size(320, 0x15);
            this.cbEnum.TabIndex = 0;
            base.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new Size(5, 13);
            base.CancelButton = this.btCancel;
            this.ClientSize = new Size(0x153, 0x5c);
            base.Controls.Add(this.cbEnum);
            base.Controls.Add(this.btCancel);
            base.Controls.Add(this.btOK);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "TriggerVideoF";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TriggerVideoF";
            base.ResumeLayout(false);
        }

        // The names offered; the current one is selected (added when missing).
        public void SetItems(string[] names, string current)
        {
            // Clearing first means a repeated call does not keep names from the previous call.
            this.cbEnum.Items.Clear();
            TriggerDialogNameSelectF.AddItems(this.cbEnum, names, current);
        }

        // The chosen name ("" when the list is empty).
        public string Value
        {
            get { return TriggerDialogNameSelectF.SelectedName(this.cbEnum); }
        }
    }
}
