/*
 * Dialog that shows the scenario's factions as a square grid of relations and writes the edited
 * relations back into the native scenario on OK. The constructor builds the grid from the current
 * map document. The first row and column hold faction names, and each off-diagonal cell is a combo
 * box of the localized policy names. StorePolicies turns each cell's text back into its index in
 * policyNames, so that array must stay as BuildPolicyMatrix left it. ShowPolicies runs the dialog
 * modally and then saves its layout through the user config, pairing with the LoadForm call made
 * while building.
 */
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
            BuildPolicyMatrix();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ttMain = new System.Windows.Forms.ToolTip(this.components);
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.pPolicies = new System.Windows.Forms.Panel();
            this.gPolicyMatrix = new SourceGrid2.Grid();
            this.lDesc = new System.Windows.Forms.Label();
            this.pPolicies.SuspendLayout();
            this.SuspendLayout();
            //
            // lDesc
            //
            this.lDesc.Dock = System.Windows.Forms.DockStyle.Top;
            this.lDesc.Name = "lDesc";
            this.lDesc.Size = new System.Drawing.Size(492, 32);
            this.lDesc.Text = "#polDesc";
            //
            // gPolicyMatrix
            //
            this.gPolicyMatrix.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gPolicyMatrix.Name = "gPolicyMatrix";
            this.gPolicyMatrix.TabIndex = 0;
            //
            // pPolicies
            //
            this.pPolicies.Controls.Add(this.gPolicyMatrix);
            this.pPolicies.Controls.Add(this.lDesc);
            this.pPolicies.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pPolicies.Name = "pPolicies";
            this.pPolicies.Size = new System.Drawing.Size(492, 300);
            //
            // bOk
            //
            this.bOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.bOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOk.Location = new System.Drawing.Point(330, 310);
            this.bOk.Name = "bOk";
            this.bOk.TabIndex = 1;
            this.bOk.Text = "#edOk";
            this.bOk.Click += new System.EventHandler(this.OnAccept);
            //
            // bCancel
            //
            this.bCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCancel.Location = new System.Drawing.Point(410, 310);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "#edCancel";
            //
            // PoliciesF
            //
            this.AcceptButton = this.bOk;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(492, 340);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.pPolicies);
            this.pPolicies.Dock = System.Windows.Forms.DockStyle.None;
            this.pPolicies.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pPolicies.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 250);
            this.Name = "PoliciesF";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "#mainPolicies";
            this.pPolicies.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The policy matrix of the scenario's factions: row faction towards column faction, one
        /// of policyNames (relation 0..2 of the engine).
        /// </summary>
        private void BuildPolicyMatrix()
        {
            // The keys are localized in place, so the array holds display text. Position 0, 1 or 2
            // is also the policy value kept in the scenario, and StorePolicies relies on this
            // order.
            policyNames = new string[] { "#polWar", "#polNeutral", "#polAlliance" };
            for (int i = 0; i < policyNames.Length; i++)
                policyNames[i] = Localization.EditorLocManager.Get.LocalizeEditorUI(policyNames[i]);
            Localization.EditorLocManager.Get.LocalizeForm(this, ttMain);

            MapDocument* doc = Module1.GetMapDocument();
            Logic.Scenario* scenario = Module1.GetDocumentScenario(doc);
            int count = scenario->fractions.Count;
            DotNetLib.GridBuilder gb = new DotNetLib.GridBuilder();
            // One extra row and column hold the headers, so 3 factions give a 4 by 4 grid. The
            // first header is the blank corner cell.
            gb.BeginBuild(gPolicyMatrix, count + 1, count + 1);
            gb.AddHeader(" ");
            for (int j = 0; j < count; j++)
                gb.AddHeader(Module1.GetFractionName(doc, scenario->fractions.At(j)->id));
            for (int i = 0; i < count; i++)
            {
                gb.NewRow();
                gb.AddFixedCell(Module1.GetFractionName(doc, scenario->fractions.At(i)->id));
                for (int j = 0; j < count; j++)
                {
                    // A stored value outside the range of policyNames is shown as index 1, the
                    // middle entry. For example, -1 shows policyNames[1].
                    int policy = Module1.GetPolicy(scenario, i, j);
                    // A faction's relation to itself is not editable, and StorePolicies never
                    // writes it back.
                    if (i == j)
                        gb.AddFixedCell("-");
                    else
                        gb.AddComboBox(policy >= 0 && policy < policyNames.Length ? policy : 1, policyNames);
                }
            }
            gb.EndBuild();
            // Keeps the header row fixed.
            gPolicyMatrix.FixedRows = 1;
            // Restores the saved size and position once the grid exists.
            MapEditor.Get.UserCfg.LoadForm(this);
        }

        /// <summary>
        /// Shows the policies of the map's factions; OK stores the changes in the scenario.
        /// </summary>
        public static void ShowPolicies(Form parent)
        {
            using (PoliciesF f = new PoliciesF())
            {
                if (parent != null)
                    f.Owner = parent;
                f.ShowDialog(parent);
                // This runs whichever button closed the dialog, so the layout is also kept after
                // Cancel.
                MapEditor.Get.UserCfg.SaveForm(f);
            }
        }

        // Writes the matrix back (diagonal excluded) and marks the map changed when it differs.
        private void StorePolicies()
        {
            MapDocument* doc = Module1.GetMapDocument();
            Logic.Scenario* scenario = Module1.GetDocumentScenario(doc);
            int count = scenario->fractions.Count;
            bool changed = false;
            for (int i = 0; i < count; i++)
                for (int j = 0; j < count; j++)
                {
                    if (i == j)
                        continue;
                    // Grid cells are offset by one for the header row and column. IndexOf turns
                    // the shown text back into the policy value and gives -1 for any text not in
                    // policyNames, which is then skipped.
                    int policy = Array.IndexOf(policyNames, Module1.GetCellText(gPolicyMatrix, i + 1, j + 1));
                    // Only differing values are written, so an unchanged matrix leaves the
                    // document unmodified.
                    if (policy >= 0 && policy != Module1.GetPolicy(scenario, i, j))
                    {
                        Module1.SetPolicy(scenario, i, j, policy);
                        changed = true;
                    }
                }
            if (changed)
                Module1.SetModified(doc, true);
        }

        private void OnAccept(Object sender, System.EventArgs e)
        {
            // Policies are stored before DialogResult is set, because setting it ends the modal
            // dialog.
            StorePolicies();
            this.DialogResult = DialogResult.OK;
        }
    }
}
