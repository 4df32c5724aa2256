using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using SourceGrid2;
using SourceLibrary;
using DataSection;

namespace MapEditor2
{
    /// <summary>
    /// Здесь мы редактируем различные политики
    /// </summary>
    unsafe public partial class PoliciesF : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ToolTip ttMain;
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Panel pPolicies;

        private SourceGrid2.Grid gPolicyMatrix;
        private System.Windows.Forms.Label lDesc;

        //Names of player's intercativity policies
        private string[] policyNames;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        //Constructor
        public PoliciesF()
        {
            InitializeComponent();
            __Init();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on explicit disposal, never from the finalizer.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Setting DialogResult closes a modal form and returns OK to the caller.
        /// </summary>
        private void OnAccept(Object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }
    }
}
