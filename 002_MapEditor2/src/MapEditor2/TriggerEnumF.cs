/*
 * Modal dialog that offers a list of #key texts as radio buttons and returns the index of the
 * checked one. SetItems builds the buttons and makes the form taller to fit them. OK and Cancel
 * are anchored to the bottom, so they move down below the new buttons. Before SetItems, items is
 * empty and Value is -1.
 */
namespace MapEditor2
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class TriggerEnumF : Form
    {
        private Button btCancel;
        private Button btOK;
        private Container components;

        public TriggerEnumF()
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
            ResourceManager manager = new ResourceManager(typeof(TriggerEnumF));
            this.btCancel = new Button();
            this.btOK = new Button();
            base.SuspendLayout();
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.FlatStyle = FlatStyle.Flat;
            this.btCancel.Location = new Point(0x124, 0x12);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "#edCancel";
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.FlatStyle = FlatStyle.Flat;
            this.btOK.Location = new Point(0xcf, 0x12);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 5;
            this.btOK.Text = "#edOk";
            base.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new Size(5, 13);
            base.CancelButton = this.btCancel;
            this.ClientSize = new Size(0x176, 0x32);
            base.Controls.Add(this.btCancel);
            base.Controls.Add(this.btOK);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "TriggerEnumF";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TriggerEnumF";
            base.ResumeLayout(false);
        }

        private RadioButton[] items = new RadioButton[0];

        // One radio button per value (texts are #keys), above the buttons.
        public void SetItems(string[] texts, int selected)
        {
            // Each call adds a fresh set of radio buttons. They share the form as their container,
            // so checking one unchecks the others.
            items = new RadioButton[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                items[i] = new RadioButton();
                items[i].Location = new Point(10, 8 + 24 * i);
                items[i].Size = new Size(this.ClientSize.Width - 20, 24);
                items[i].Text = Localization.EditorLocManager.Get.LocalizeEditorUI(texts[i]);
                // A negative selected value checks the first item. A selected value past the end
                // checks nothing, and Value then returns -1.
                items[i].Checked = i == selected || (selected < 0 && i == 0);
                base.Controls.Add(items[i]);
            }
            // For example, three texts make the client area 72 pixels taller, which pushes the
            // bottom-anchored buttons down by the same amount.
            int shift = 24 * texts.Length;
            this.ClientSize = new Size(this.ClientSize.Width, this.ClientSize.Height + shift);
        }

        // Index of the chosen value (-1: none).
        public int Value
        {
            get
            {
                for (int i = 0; i < items.Length; i++)
                    if (items[i].Checked)
                        return i;
                return -1;
            }
        }
    }
}
