/*
 * Modal dialog that picks one name from a drop-down list; EditParameter uses it for the DialogName
 * parameter type. Callers fill it with SetItems before ShowDialog and read Value afterwards. The
 * static helpers AddItems and SelectedName are shared with TriggerVideoF and TriggerUnitF, so any
 * change to them affects all three dialogs.
 */
namespace MapEditor2
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class TriggerDialogNameSelectF : Form
    {
        private Button btCancel;
        private Button btOK;
        private ComboBox cbEnum;
        private Container components;

        public TriggerDialogNameSelectF()
        {
            this.InitializeComponent();
            // LocalizeForm runs after InitializeComponent, so it replaces the #key texts the
            // controls were just given.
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
            ResourceManager manager = new ResourceManager(typeof(TriggerDialogNameSelectF));
            this.btCancel = new Button();
            this.btOK = new Button();
            this.cbEnum = new ComboBox();
            base.SuspendLayout();
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.FlatStyle = FlatStyle.Flat;
            this.btCancel.Location = new Point(0x101, 60);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "#edCancel";
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.FlatStyle = FlatStyle.Flat;
            this.btOK.Location = new Point(0xac, 60);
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
            base.Name = "TriggerDialogNameSelectF";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TriggerDialogNameSelectF";
            base.ResumeLayout(false);
        }

        // The names offered; the current one is selected (added when missing).
        public void SetItems(string[] names, string current)
        {
            // Clearing first means calling SetItems again replaces the list rather than adding to
            // it.
            this.cbEnum.Items.Clear();
            AddItems(this.cbEnum, names, current);
        }

        // Adds the names to the list and selects current (added when missing), else the first.
        internal static void AddItems(ComboBox list, string[] names, string current)
        {
            list.Items.AddRange(names);
            int index = list.Items.IndexOf(current);
            // For example, names {"A","B"} with current "C" give the items A, B, C and select
            // index 2. With current "", index 0 is selected, or -1 if the list is empty.
            if (index < 0 && !string.IsNullOrEmpty(current))
                index = list.Items.Add(current);
            list.SelectedIndex = index >= 0 ? index : (list.Items.Count > 0 ? 0 : -1);
        }

        // The chosen name ("" when the list is empty).
        public string Value
        {
            get { return SelectedName(this.cbEnum); }
        }

        // The selected name of the list ("" when none).
        internal static string SelectedName(ComboBox list)
        {
            // Returns "" rather than null when nothing is selected.
            return list.SelectedIndex >= 0 ? (string)list.SelectedItem : "";
        }
    }
}
