/*
 * Modal dialog for an integer parameter, with a track bar and a numeric box that stay in sync.
 * Each ValueChanged handler compares the two controls before copying, so an update does not bounce
 * back and forth. Callers set Value before ShowDialog; the setter sizes both ranges around the
 * value and then shows it. Value is read back from the numeric box after OK.
 */
namespace MapEditor2
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;

    public class TriggerIntF : Form
    {
        private Button btCancel;
        private Button btOK;
        private Container components;
        private NumericUpDown edNum;
        private TrackBar tbNum;

        public TriggerIntF()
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

        private void edNum_ValueChanged(object sender, EventArgs e)
        {
            if (this.edNum.Value != this.tbNum.Value)
            {
                // The numeric box holds a decimal, so it is cast to the track bar's int.
                this.tbNum.Value = (int)this.edNum.Value;
            }
        }

        private void InitializeComponent()
        {
            ResourceManager manager = new ResourceManager(typeof(TriggerIntF));
            this.btCancel = new Button();
            this.btOK = new Button();
            this.edNum = new NumericUpDown();
            this.tbNum = new TrackBar();
            this.edNum.BeginInit();
            this.tbNum.BeginInit();
            base.SuspendLayout();
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.FlatStyle = FlatStyle.Flat;
            this.btCancel.Location = new Point(0xff, 60);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 9;
            this.btCancel.Text = "#edCancel";
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.FlatStyle = FlatStyle.Flat;
            this.btOK.Location = new Point(170, 60);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 8;
            this.btOK.Text = "#edOk";
            this.edNum.Location = new Point(210, 10);
            this.edNum.Name = "edNum";
            this.edNum.TabIndex = 0;
            this.edNum.ValueChanged += new EventHandler(this.edNum_ValueChanged);
            this.tbNum.LargeChange = 20;
            this.tbNum.Location = new Point(10, 10);
            this.tbNum.Maximum = 100;
            this.tbNum.Name = "tbNum";
            this.tbNum.Size = new Size(0xc3, 0x2d);
            this.tbNum.TabIndex = 10;
            this.tbNum.TickFrequency = 10;
            this.tbNum.ValueChanged += new EventHandler(this.tbNum_ValueChanged);
            base.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new Size(5, 13);
            base.CancelButton = this.btCancel;
            this.ClientSize = new Size(0x153, 0x5c);
            base.Controls.Add(this.tbNum);
            base.Controls.Add(this.edNum);
            base.Controls.Add(this.btCancel);
            base.Controls.Add(this.btOK);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.KeyPreview = true;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "TriggerIntF";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TriggerIntF";
            this.edNum.EndInit();
            this.tbNum.EndInit();
            base.ResumeLayout(false);
        }

        private void tbNum_ValueChanged(object sender, EventArgs e)
        {
            if (this.edNum.Value != this.tbNum.Value)
            {
                this.edNum.Value = this.tbNum.Value;
            }
        }

        // The number edited (the range grows to hold the value given).
        public int Value
        {
            get { return (int)this.edNum.Value; }
            set
            {
                // The range is at least 0..100 and grows to twice the value's size. For example,
                // 70 gives 0..140, and -30 gives -100..100 because the negative range is
                // symmetric.
                int max = Math.Max(100, Math.Abs(value) * 2);
                this.tbNum.Minimum = value < 0 ? -max : 0;
                this.edNum.Minimum = this.tbNum.Minimum;
                this.tbNum.Maximum = max;
                this.edNum.Maximum = max;
                this.tbNum.LargeChange = Math.Max(1, max / 5);
                this.tbNum.TickFrequency = Math.Max(1, max / 10);
                // The value is assigned last, after the range already covers it; NumericUpDown
                // rejects values outside Minimum..Maximum. Its ValueChanged then moves the track
                // bar to match.
                this.edNum.Value = value;
            }
        }
    }
}
