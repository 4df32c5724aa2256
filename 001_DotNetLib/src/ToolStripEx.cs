/*
 * Tool strip whose WndProc, while ClickThrough is on, rewrites the result of one message after
 * normal processing.
 */
namespace DotNetLib
{
    using System;
    using System.Windows.Forms;

    public class ToolStripEx : ToolStrip
    {
        public ToolStripEx()
        {
            try
            {
                this.ClickThrough = true;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        public bool ClickThrough
        {
            get
            {
                return this.clickThrough;
            }
            set
            {
                this.clickThrough = value;
            }
        }

        /// <summary>
        /// Base processing runs first so the check sees its result; only message 33 answered with 2
        /// is changed to 1, and every other message passes untouched.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (this.ClickThrough && m.Msg == 33 && m.Result == (IntPtr)2)
            {
                m.Result = (IntPtr)1;
            }
        }

        private bool clickThrough;
    }
}
