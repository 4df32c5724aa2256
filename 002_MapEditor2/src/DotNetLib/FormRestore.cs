using System;
using System.Windows.Forms;

namespace DotNetLib
{
    // Keeps a form's position, size and state between runs: restored from the user config when
    // the form loads, stored back when it closes (AppConfig.LoadForm / SaveForm do the work).
    public class FormRestore
    {
        private Form form;

        public FormRestore(Form form)
        {
            this.form = form;
            form.Load += new EventHandler(OnLoad);
            form.FormClosing += new FormClosingEventHandler(OnClosing);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            MapEditor2.MapEditor.Get.UserCfg.LoadForm(form);
        }

        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            if (!e.Cancel)
                MapEditor2.MapEditor.Get.UserCfg.SaveForm(form);
        }
    }
}
