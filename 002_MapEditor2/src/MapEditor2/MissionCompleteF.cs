/*
 * Edits a native mission-type record in a modal dialog: the mission type (attack, defence or
 * manual), whether the turn may end, when victory checking starts, three victory levels, and the
 * dialog, message and cut-scene actions for the two ending kinds. ShowSelectDialog copies the
 * caller's record into newly allocated native memory and Init binds the form to that copy. The
 * checkbox and "..." handlers write into the copy at once and then redraw from it through
 * UpdateVictoryParams or UpdateCompleteParams. OnOK stores the radio-button and task choices, and
 * only after OK does ShowSelectDialog copy the record back; the copy is destroyed and freed in
 * every case.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TriggerEditor;
using TriggerSystem;
using Localization;

namespace MapEditor2
{
    [DesignerCategory("Form")]
public partial class MissionCompleteF : Form
{

    public MissionCompleteF()
		{
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // Replaces the "#..." keys set by the designer with localized text. The mission-type radio
      // buttons keep their plain names until Init sets their text.
      EditorLocManager.Get.LocalizeForm(this, null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MissionCompleteF));
      this.btCancel = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.grpVictoryCheck = new System.Windows.Forms.GroupBox();
      this.cbCheckTask = new System.Windows.Forms.ComboBox();
      this.rbCheckTask = new System.Windows.Forms.RadioButton();
      this.rbCheckStart = new System.Windows.Forms.RadioButton();
      this.gbMissionType = new System.Windows.Forms.GroupBox();
      this.rbMissionManual = new System.Windows.Forms.RadioButton();
      this.rbMissionDefence = new System.Windows.Forms.RadioButton();
      this.rbMissionAttack = new System.Windows.Forms.RadioButton();
      this.gbMissionEnd = new System.Windows.Forms.GroupBox();
      this.rbDenyTurnEnd = new System.Windows.Forms.RadioButton();
      this.rbAllowTurnEnd = new System.Windows.Forms.RadioButton();
      this.btOK = new System.Windows.Forms.Button();
      this.grpMissionTypes = new System.Windows.Forms.GroupBox();
      this.gbVictoryActions = new System.Windows.Forms.GroupBox();
      this.btVictoryDialog = new System.Windows.Forms.Button();
      this.txtVictoryDialog = new System.Windows.Forms.TextBox();
      this.cbVictoryDialog = new System.Windows.Forms.CheckBox();
      this.btVictoryMessage = new System.Windows.Forms.Button();
      this.txtVictoryMessage = new System.Windows.Forms.TextBox();
      this.cbVictoryMessage = new System.Windows.Forms.CheckBox();
      this.gbEndMissionActions = new System.Windows.Forms.GroupBox();
      this.btCompleteDialog = new System.Windows.Forms.Button();
      this.txtCompleteDialog = new System.Windows.Forms.TextBox();
      this.cbCompleteDialog = new System.Windows.Forms.CheckBox();
      this.btCompleteCutScene = new System.Windows.Forms.Button();
      this.txtCompleteCutScene = new System.Windows.Forms.TextBox();
      this.cbCompleteCutScene = new System.Windows.Forms.CheckBox();
      this.btCompleteMessage = new System.Windows.Forms.Button();
      this.txtCompleteMessage = new System.Windows.Forms.TextBox();
      this.cbCompleteMessage = new System.Windows.Forms.CheckBox();
      this.grpVictoryTypes = new System.Windows.Forms.GroupBox();
      this.panel1.SuspendLayout();
      this.grpVictoryCheck.SuspendLayout();
      this.gbMissionType.SuspendLayout();
      this.gbMissionEnd.SuspendLayout();
      this.grpMissionTypes.SuspendLayout();
      this.gbVictoryActions.SuspendLayout();
      this.gbEndMissionActions.SuspendLayout();
      this.SuspendLayout();
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btCancel.Location = new System.Drawing.Point(800, 715);
      this.btCancel.Name = "btCancel";
      this.btCancel.TabIndex = 3;
      this.btCancel.Text = "#edCancel";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.grpVictoryCheck);
      this.panel1.Controls.Add(this.gbMissionType);
      this.panel1.Controls.Add(this.gbMissionEnd);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(882, 95);
      this.panel1.TabIndex = 11;
      // 
      // grpVictoryCheck
      // 
      this.grpVictoryCheck.Controls.Add(this.cbCheckTask);
      this.grpVictoryCheck.Controls.Add(this.rbCheckTask);
      this.grpVictoryCheck.Controls.Add(this.rbCheckStart);
      this.grpVictoryCheck.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grpVictoryCheck.Location = new System.Drawing.Point(285, 0);
      this.grpVictoryCheck.Name = "grpVictoryCheck";
      this.grpVictoryCheck.Size = new System.Drawing.Size(367, 95);
      this.grpVictoryCheck.TabIndex = 11;
      this.grpVictoryCheck.TabStop = false;
      this.grpVictoryCheck.Text = "#comActivating";
      // 
      // cbCheckTask
      // 
      this.cbCheckTask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cbCheckTask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbCheckTask.Location = new System.Drawing.Point(185, 45);
      this.cbCheckTask.Name = "cbCheckTask";
      this.cbCheckTask.Size = new System.Drawing.Size(170, 21);
      this.cbCheckTask.TabIndex = 2;
      // 
      // rbCheckTask
      // 
      this.rbCheckTask.Location = new System.Drawing.Point(10, 45);
      this.rbCheckTask.Name = "rbCheckTask";
      this.rbCheckTask.Size = new System.Drawing.Size(170, 24);
      this.rbCheckTask.TabIndex = 1;
      this.rbCheckTask.Text = "#comActAfter";
      // 
      // rbCheckStart
      // 
      this.rbCheckStart.Checked = true;
      this.rbCheckStart.Location = new System.Drawing.Point(10, 20);
      this.rbCheckStart.Name = "rbCheckStart";
      this.rbCheckStart.Size = new System.Drawing.Size(170, 24);
      this.rbCheckStart.TabIndex = 0;
      this.rbCheckStart.TabStop = true;
      this.rbCheckStart.Text = "#comActStart";
      // 
      // gbMissionType
      // 
      this.gbMissionType.Controls.Add(this.rbMissionManual);
      this.gbMissionType.Controls.Add(this.rbMissionDefence);
      this.gbMissionType.Controls.Add(this.rbMissionAttack);
      this.gbMissionType.Dock = System.Windows.Forms.DockStyle.Left;
      this.gbMissionType.Location = new System.Drawing.Point(0, 0);
      this.gbMissionType.Name = "gbMissionType";
      this.gbMissionType.Size = new System.Drawing.Size(285, 95);
      this.gbMissionType.TabIndex = 1;
      this.gbMissionType.TabStop = false;
      this.gbMissionType.Text = "#comMissionType";
      // 
      // rbMissionManual
      // 
      this.rbMissionManual.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.rbMissionManual.ForeColor = System.Drawing.Color.Blue;
      this.rbMissionManual.Location = new System.Drawing.Point(10, 65);
      this.rbMissionManual.Name = "rbMissionManual";
      this.rbMissionManual.Size = new System.Drawing.Size(270, 24);
      this.rbMissionManual.TabIndex = 2;
      this.rbMissionManual.Text = "rbMissionManual";
      // 
      // rbMissionDefence
      // 
      this.rbMissionDefence.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.rbMissionDefence.ForeColor = System.Drawing.Color.Blue;
      this.rbMissionDefence.Location = new System.Drawing.Point(10, 40);
      this.rbMissionDefence.Name = "rbMissionDefence";
      this.rbMissionDefence.Size = new System.Drawing.Size(270, 24);
      this.rbMissionDefence.TabIndex = 1;
      this.rbMissionDefence.Text = "rbMissionDefence";
      // 
      // rbMissionAttack
      // 
      this.rbMissionAttack.Checked = true;
      this.rbMissionAttack.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.rbMissionAttack.ForeColor = System.Drawing.Color.Blue;
      this.rbMissionAttack.Location = new System.Drawing.Point(10, 15);
      this.rbMissionAttack.Name = "rbMissionAttack";
      this.rbMissionAttack.Size = new System.Drawing.Size(270, 24);
      this.rbMissionAttack.TabIndex = 0;
      this.rbMissionAttack.TabStop = true;
      this.rbMissionAttack.Text = "rbMissionAttack";
      // 
      // gbMissionEnd
      // 
      this.gbMissionEnd.Controls.Add(this.rbDenyTurnEnd);
      this.gbMissionEnd.Controls.Add(this.rbAllowTurnEnd);
      this.gbMissionEnd.Dock = System.Windows.Forms.DockStyle.Right;
      this.gbMissionEnd.Location = new System.Drawing.Point(652, 0);
      this.gbMissionEnd.Name = "gbMissionEnd";
      this.gbMissionEnd.Size = new System.Drawing.Size(230, 95);
      this.gbMissionEnd.TabIndex = 12;
      this.gbMissionEnd.TabStop = false;
      this.gbMissionEnd.Text = "#comFinalize";
      // 
      // rbDenyTurnEnd
      // 
      this.rbDenyTurnEnd.Location = new System.Drawing.Point(10, 45);
      this.rbDenyTurnEnd.Name = "rbDenyTurnEnd";
      this.rbDenyTurnEnd.Size = new System.Drawing.Size(200, 24);
      this.rbDenyTurnEnd.TabIndex = 1;
      this.rbDenyTurnEnd.TabStop = true;
      this.rbDenyTurnEnd.Text = "#comFinalizeForceEnd";
      // 
      // rbAllowTurnEnd
      // 
      this.rbAllowTurnEnd.Checked = true;
      this.rbAllowTurnEnd.Location = new System.Drawing.Point(10, 20);
      this.rbAllowTurnEnd.Name = "rbAllowTurnEnd";
      this.rbAllowTurnEnd.Size = new System.Drawing.Size(200, 24);
      this.rbAllowTurnEnd.TabIndex = 0;
      this.rbAllowTurnEnd.TabStop = true;
      this.rbAllowTurnEnd.Text = "#comFinalizeEnableEnd";
      // 
      // btOK
      // 
      this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btOK.Location = new System.Drawing.Point(720, 715);
      this.btOK.Name = "btOK";
      this.btOK.TabIndex = 13;
      this.btOK.Text = "#edOk";
      // 
      // grpMissionTypes
      // 
      this.grpMissionTypes.Controls.Add(this.gbVictoryActions);
      this.grpMissionTypes.Controls.Add(this.gbEndMissionActions);
      this.grpMissionTypes.Dock = System.Windows.Forms.DockStyle.Top;
      this.grpMissionTypes.Location = new System.Drawing.Point(0, 520);
      this.grpMissionTypes.Name = "grpMissionTypes";
      this.grpMissionTypes.Size = new System.Drawing.Size(882, 190);
      this.grpMissionTypes.TabIndex = 14;
      this.grpMissionTypes.TabStop = false;
      this.grpMissionTypes.Text = "#comEndingMission";
      // 
      // gbVictoryActions
      // 
      this.gbVictoryActions.Controls.Add(this.btVictoryDialog);
      this.gbVictoryActions.Controls.Add(this.txtVictoryDialog);
      this.gbVictoryActions.Controls.Add(this.cbVictoryDialog);
      this.gbVictoryActions.Controls.Add(this.btVictoryMessage);
      this.gbVictoryActions.Controls.Add(this.txtVictoryMessage);
      this.gbVictoryActions.Controls.Add(this.cbVictoryMessage);
      this.gbVictoryActions.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gbVictoryActions.Location = new System.Drawing.Point(3, 16);
      this.gbVictoryActions.Name = "gbVictoryActions";
      this.gbVictoryActions.Size = new System.Drawing.Size(441, 171);
      this.gbVictoryActions.TabIndex = 0;
      this.gbVictoryActions.TabStop = false;
      this.gbVictoryActions.Text = "1) #comType1";
      // 
      // btVictoryDialog
      // 
      this.btVictoryDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btVictoryDialog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btVictoryDialog.Location = new System.Drawing.Point(399, 50);
      this.btVictoryDialog.Name = "btVictoryDialog";
      this.btVictoryDialog.Size = new System.Drawing.Size(30, 23);
      this.btVictoryDialog.TabIndex = 14;
      this.btVictoryDialog.Text = "...";
      this.btVictoryDialog.Click += new System.EventHandler(this.btVictoryDialog_Click);
      // 
      // txtVictoryDialog
      // 
      this.txtVictoryDialog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtVictoryDialog.Location = new System.Drawing.Point(30, 50);
      this.txtVictoryDialog.Name = "txtVictoryDialog";
      this.txtVictoryDialog.ReadOnly = true;
      this.txtVictoryDialog.Size = new System.Drawing.Size(369, 20);
      this.txtVictoryDialog.TabIndex = 13;
      this.txtVictoryDialog.Text = "";
      // 
      // cbVictoryDialog
      // 
      this.cbVictoryDialog.Location = new System.Drawing.Point(10, 25);
      this.cbVictoryDialog.Name = "cbVictoryDialog";
      this.cbVictoryDialog.Size = new System.Drawing.Size(195, 24);
      this.cbVictoryDialog.TabIndex = 12;
      this.cbVictoryDialog.Text = "#comDialog";
      this.cbVictoryDialog.CheckedChanged += new System.EventHandler(this.cbVictoryDialog_CheckedChanged);
      // 
      // btVictoryMessage
      // 
      this.btVictoryMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btVictoryMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btVictoryMessage.Location = new System.Drawing.Point(399, 95);
      this.btVictoryMessage.Name = "btVictoryMessage";
      this.btVictoryMessage.Size = new System.Drawing.Size(30, 23);
      this.btVictoryMessage.TabIndex = 2;
      this.btVictoryMessage.Text = "...";
      this.btVictoryMessage.Click += new System.EventHandler(this.btVictoryMessage_Click);
      // 
      // txtVictoryMessage
      // 
      this.txtVictoryMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtVictoryMessage.Location = new System.Drawing.Point(30, 95);
      this.txtVictoryMessage.Name = "txtVictoryMessage";
      this.txtVictoryMessage.ReadOnly = true;
      this.txtVictoryMessage.Size = new System.Drawing.Size(369, 20);
      this.txtVictoryMessage.TabIndex = 1;
      this.txtVictoryMessage.Text = "";
      // 
      // cbVictoryMessage
      // 
      this.cbVictoryMessage.Location = new System.Drawing.Point(10, 75);
      this.cbVictoryMessage.Name = "cbVictoryMessage";
      this.cbVictoryMessage.Size = new System.Drawing.Size(195, 24);
      this.cbVictoryMessage.TabIndex = 0;
      this.cbVictoryMessage.Text = "#comMessageBox";
      this.cbVictoryMessage.CheckedChanged += new System.EventHandler(this.cbVictoryMessage_CheckedChanged);
      // 
      // gbEndMissionActions
      // 
      this.gbEndMissionActions.Controls.Add(this.btCompleteDialog);
      this.gbEndMissionActions.Controls.Add(this.txtCompleteDialog);
      this.gbEndMissionActions.Controls.Add(this.cbCompleteDialog);
      this.gbEndMissionActions.Controls.Add(this.btCompleteCutScene);
      this.gbEndMissionActions.Controls.Add(this.txtCompleteCutScene);
      this.gbEndMissionActions.Controls.Add(this.cbCompleteCutScene);
      this.gbEndMissionActions.Controls.Add(this.btCompleteMessage);
      this.gbEndMissionActions.Controls.Add(this.txtCompleteMessage);
      this.gbEndMissionActions.Controls.Add(this.cbCompleteMessage);
      this.gbEndMissionActions.Dock = System.Windows.Forms.DockStyle.Right;
      this.gbEndMissionActions.Location = new System.Drawing.Point(444, 16);
      this.gbEndMissionActions.Name = "gbEndMissionActions";
      this.gbEndMissionActions.Size = new System.Drawing.Size(435, 171);
      this.gbEndMissionActions.TabIndex = 1;
      this.gbEndMissionActions.TabStop = false;
      this.gbEndMissionActions.Text = "2) #comType2";
      // 
      // btCompleteDialog
      // 
      this.btCompleteDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btCompleteDialog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btCompleteDialog.Location = new System.Drawing.Point(394, 50);
      this.btCompleteDialog.Name = "btCompleteDialog";
      this.btCompleteDialog.Size = new System.Drawing.Size(30, 23);
      this.btCompleteDialog.TabIndex = 11;
      this.btCompleteDialog.Text = "...";
      this.btCompleteDialog.Click += new System.EventHandler(this.btCompleteDialog_Click);
      // 
      // txtCompleteDialog
      // 
      this.txtCompleteDialog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtCompleteDialog.Location = new System.Drawing.Point(30, 50);
      this.txtCompleteDialog.Name = "txtCompleteDialog";
      this.txtCompleteDialog.ReadOnly = true;
      this.txtCompleteDialog.Size = new System.Drawing.Size(364, 20);
      this.txtCompleteDialog.TabIndex = 10;
      this.txtCompleteDialog.Text = "";
      // 
      // cbCompleteDialog
      // 
      this.cbCompleteDialog.Location = new System.Drawing.Point(10, 25);
      this.cbCompleteDialog.Name = "cbCompleteDialog";
      this.cbCompleteDialog.Size = new System.Drawing.Size(195, 24);
      this.cbCompleteDialog.TabIndex = 9;
      this.cbCompleteDialog.Text = "#comDialog";
      this.cbCompleteDialog.CheckedChanged += new System.EventHandler(this.cbCompleteDialog_CheckedChanged);
      // 
      // btCompleteCutScene
      // 
      this.btCompleteCutScene.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btCompleteCutScene.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btCompleteCutScene.Location = new System.Drawing.Point(394, 145);
      this.btCompleteCutScene.Name = "btCompleteCutScene";
      this.btCompleteCutScene.Size = new System.Drawing.Size(30, 23);
      this.btCompleteCutScene.TabIndex = 8;
      this.btCompleteCutScene.Text = "...";
      this.btCompleteCutScene.Click += new System.EventHandler(this.btCompleteCutScene_Click);
      // 
      // txtCompleteCutScene
      // 
      this.txtCompleteCutScene.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtCompleteCutScene.Location = new System.Drawing.Point(30, 145);
      this.txtCompleteCutScene.Name = "txtCompleteCutScene";
      this.txtCompleteCutScene.ReadOnly = true;
      this.txtCompleteCutScene.Size = new System.Drawing.Size(364, 20);
      this.txtCompleteCutScene.TabIndex = 7;
      this.txtCompleteCutScene.Text = "";
      // 
      // cbCompleteCutScene
      // 
      this.cbCompleteCutScene.Location = new System.Drawing.Point(10, 125);
      this.cbCompleteCutScene.Name = "cbCompleteCutScene";
      this.cbCompleteCutScene.Size = new System.Drawing.Size(195, 24);
      this.cbCompleteCutScene.TabIndex = 6;
      this.cbCompleteCutScene.Text = "#comCutScene";
      this.cbCompleteCutScene.CheckedChanged += new System.EventHandler(this.cbCompleteCutScene_CheckedChanged);
      // 
      // btCompleteMessage
      // 
      this.btCompleteMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btCompleteMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btCompleteMessage.Location = new System.Drawing.Point(394, 100);
      this.btCompleteMessage.Name = "btCompleteMessage";
      this.btCompleteMessage.Size = new System.Drawing.Size(30, 23);
      this.btCompleteMessage.TabIndex = 5;
      this.btCompleteMessage.Text = "...";
      this.btCompleteMessage.Click += new System.EventHandler(this.btCompleteMessage_Click);
      // 
      // txtCompleteMessage
      // 
      this.txtCompleteMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtCompleteMessage.Location = new System.Drawing.Point(30, 100);
      this.txtCompleteMessage.Name = "txtCompleteMessage";
      this.txtCompleteMessage.ReadOnly = true;
      this.txtCompleteMessage.Size = new System.Drawing.Size(364, 20);
      this.txtCompleteMessage.TabIndex = 4;
      this.txtCompleteMessage.Text = "";
      // 
      // cbCompleteMessage
      // 
      this.cbCompleteMessage.Location = new System.Drawing.Point(10, 75);
      this.cbCompleteMessage.Name = "cbCompleteMessage";
      this.cbCompleteMessage.Size = new System.Drawing.Size(195, 24);
      this.cbCompleteMessage.TabIndex = 3;
      this.cbCompleteMessage.Text = "#comMessageBox";
      this.cbCompleteMessage.CheckedChanged += new System.EventHandler(this.cbCompleteMessage_CheckedChanged);
      // 
      // grpVictoryTypes
      // 
      this.grpVictoryTypes.Dock = System.Windows.Forms.DockStyle.Top;
      this.grpVictoryTypes.Location = new System.Drawing.Point(0, 95);
      this.grpVictoryTypes.Name = "grpVictoryTypes";
      this.grpVictoryTypes.Size = new System.Drawing.Size(882, 425);
      this.grpVictoryTypes.TabIndex = 15;
      this.grpVictoryTypes.TabStop = false;
      this.grpVictoryTypes.Text = "#comVictoryParams";
      // 
      // MissionCompleteF
      // 
      this.AcceptButton = this.btOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(882, 743);
      this.Controls.Add(this.grpMissionTypes);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.grpVictoryTypes);
      this.Controls.Add(this.panel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(1600, 770);
      this.MinimumSize = new System.Drawing.Size(890, 770);
      this.Name = "MissionCompleteF";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "#comCaption";
      this.panel1.ResumeLayout(false);
      this.grpVictoryCheck.ResumeLayout(false);
      this.gbMissionType.ResumeLayout(false);
      this.gbMissionEnd.ResumeLayout(false);
      this.grpMissionTypes.ResumeLayout(false);
      this.gbVictoryActions.ResumeLayout(false);
      this.gbEndMissionActions.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion

    /// <summary>
    /// Designer controls. The three text boxes in each action group are read-only and change only
    /// through their "..." buttons.
    /// </summary>
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Button btOK;
    private System.Windows.Forms.RadioButton rbMissionDefence;
    private System.Windows.Forms.RadioButton rbMissionAttack;
    private System.Windows.Forms.GroupBox grpVictoryCheck;
    private System.Windows.Forms.RadioButton rbCheckTask;
    private System.Windows.Forms.RadioButton rbCheckStart;
    private System.Windows.Forms.ComboBox cbCheckTask;
    private System.Windows.Forms.RadioButton rbMissionManual;
    private System.Windows.Forms.GroupBox grpVictoryTypes;
    private System.Windows.Forms.GroupBox grpMissionTypes;
    private System.Windows.Forms.CheckBox cbCompleteCutScene;
    private System.Windows.Forms.Button btCompleteCutScene;
    private System.Windows.Forms.TextBox txtCompleteCutScene;
    private System.Windows.Forms.Button btCompleteMessage;
    private System.Windows.Forms.TextBox txtCompleteMessage;
    private System.Windows.Forms.CheckBox cbCompleteMessage;
    private System.Windows.Forms.Button btCompleteDialog;
    private System.Windows.Forms.TextBox txtCompleteDialog;
    private System.Windows.Forms.CheckBox cbCompleteDialog;
    private System.Windows.Forms.Button btVictoryMessage;
    private System.Windows.Forms.TextBox txtVictoryMessage;
    private System.Windows.Forms.CheckBox cbVictoryMessage;
    private System.Windows.Forms.Button btVictoryDialog;
    private System.Windows.Forms.TextBox txtVictoryDialog;
    private System.Windows.Forms.CheckBox cbVictoryDialog;
    private System.Windows.Forms.RadioButton rbAllowTurnEnd;
    private System.Windows.Forms.RadioButton rbDenyTurnEnd;

    /// <summary>
    /// The three victory-level editors are built and placed in Init, not in InitializeComponent.
    /// </summary>
    private VictoryTypeControl goldVictory;
    private VictoryTypeControl silverVictory;
    private VictoryTypeControl bronzeVictory;
    private System.Windows.Forms.GroupBox gbMissionType;
    private System.Windows.Forms.GroupBox gbMissionEnd;
    private System.Windows.Forms.GroupBox gbEndMissionActions;
    private System.Windows.Forms.GroupBox gbVictoryActions;
    /// <summary>
    /// Points at the working copy allocated in ShowSelectDialog, which also destroys and frees it.
    /// Every handler dereferences it, so Init must set it before the form is shown.
    /// </summary>
    private unsafe TriggerSystem.MissionType* missionType;
    private unsafe TriggerSystem.EditorTriggerSystem* triggerSystem;
    private System.ComponentModel.Container components = null;


    /// <summary>
    /// Reflects startTask into the controls: an empty name selects "at start" and disables the task
    /// combo. A name that is in the combo's item list is selected; a name that is missing leaves
    /// the selection unchanged.
    /// </summary>
    private unsafe void OnStartingTaskChanged()
    {
      rbCheckStart.Checked = missionType->startTask.empty;
      rbCheckTask.Checked = !missionType->startTask.empty;
      cbCheckTask.Enabled = rbCheckTask.Checked;

      string currentTaskName = new string(missionType->startTask.c_str());
      int index = cbCheckTask.Items.IndexOf(currentTaskName);
      if (index >= 0 && index != cbCheckTask.SelectedIndex)
        cbCheckTask.SelectedIndex = index;
    }

    /// <summary>
    /// Sets each checkbox, text and "..." button from the record. Setting Checked to the value it
    /// already has raises no CheckedChanged, so the handlers that call this method do not loop.
    /// </summary>
    private unsafe void UpdateVictoryParams()
    {
      MissionCompleteDialog* l_VictoryDialog = &missionType->victoryDialog;
      cbVictoryDialog.Checked = l_VictoryDialog->enabled;
      txtVictoryDialog.Text = new string(l_VictoryDialog->englishDialog.dialog);
      btVictoryDialog.Enabled = l_VictoryDialog->enabled;

      MissionCompleteMessage* l_VictoryMessage = &missionType->victoryMessage;
      cbVictoryMessage.Checked = l_VictoryMessage->enabled;
      txtVictoryMessage.Text = new string(l_VictoryMessage->englishMessage.message);
      btVictoryMessage.Enabled = l_VictoryMessage->enabled;

    }

    private unsafe void UpdateCompleteParams()
    {
      MissionCompleteDialog* l_CompleteDialog = &missionType->completeDialog;
      cbCompleteDialog.Checked = l_CompleteDialog->enabled;
      txtCompleteDialog.Text = new string(l_CompleteDialog->englishDialog.dialog);
      btCompleteDialog.Enabled = l_CompleteDialog->enabled;

      MissionCompleteMessage* l_CompleteMessage = &missionType->completeMessage;
      cbCompleteMessage.Checked = l_CompleteMessage->enabled;
      txtCompleteMessage.Text = new string(l_CompleteMessage->englishMessage.message);
      btCompleteMessage.Enabled = l_CompleteMessage->enabled;

      MissionCompleteCutScene* l_CompleteCutScene = &missionType->completeCutScene;
      cbCompleteCutScene.Checked = l_CompleteCutScene->enabled;
      btCompleteCutScene.Enabled = l_CompleteCutScene->enabled;

      // Text is shown only when the cut scene is enabled and has a name. A disabled cut scene
      // keeps its stored name and town, but the box is blank.
      if ((l_CompleteCutScene->enabled) && (!(l_CompleteCutScene->cutSceneName.empty)))
      {
        std.NativeString* l_CutSceneName = &l_CompleteCutScene->cutSceneName;

        String cutSceneName = new string(l_CutSceneName->c_str());
        String townName = TriggerTownF.GetUIValue(&l_CompleteCutScene->issueTown);


        // Example: cut scene "intro" in town "Riga" shows as "intro" and "Riga", each in quotes,
        // joined by the fixed word in the literal.
        txtCompleteCutScene.Text = String.Format("\"{0}\", в \"{1}\"", cutSceneName, townName);
      }
      else
      {
        txtCompleteCutScene.Text = "";
      }    
    }
    
    /// <summary>
    /// Returns true only when the user closed the dialog with OK, and only in that case is
    /// mission_type overwritten. Cancel leaves the caller's record untouched.
    /// </summary>
    public unsafe static bool ShowSelectDialog(TriggerSystem.MissionType * mission_type, TriggerSystem.EditorTriggerSystem* triggerSystem)
    {
      MissionCompleteF l_Form = new MissionCompleteF();
      bool ok = false;

      // The copy lives in its own native allocation, so edits made before a cancel never reach the
      // caller's record.
      TriggerSystem.MissionType* l_Memory = (TriggerSystem.MissionType*)Module1.@new((uint)sizeof(TriggerSystem.MissionType));
      TriggerSystem.MissionType* l_NewType;
      // ok is set only after the copy-construct returns. If that call throws, the finally block
      // frees the raw memory, which never held a constructed object.
      try {
        if (l_Memory == null)
        {
          l_NewType = null;
          ok = true;
        } 
        else
        {
          l_NewType = Module1.CopyConstructMissionType(l_Memory, mission_type);
          ok = true;
        }
      }
      finally
      {
        if (!ok)
        {
          Module1.delete((void*)l_Memory);
        }
      }

      l_Form.Init(l_NewType, triggerSystem);

      // btOK carries DialogResult.OK, so its Click handler OnOK has already stored the remaining
      // values into the copy by the time this returns.
      bool retVal = l_Form.ShowDialog() == DialogResult.OK;
      if (retVal)
        Module1.CopyMissionType(mission_type, l_Form.missionType);

      // The copy is released on both OK and Cancel: its destructor runs first, then its memory is
      // freed.
      TriggerSystem.MissionType* type = l_Form.missionType;
      if (type != null)
      {
        TriggerSystem.MissionType.destr(type);
        Module1.delete((void*)type);
      }

      l_Form.Dispose();
      return retVal;
    }
  }


  // The other half of MissionCompleteF: filling the controls and the action handlers.
  public partial class MissionCompleteF
  {
    /// <summary>
    /// The order matches the type values 0, 1, 2, the radio-button array in Init and the mapping in
    /// OnOK.
    /// </summary>
    private static readonly string[] missionTypeKeys = { "#comMissionAttack", "#comMissionDefence", "#comMissionManual" };

    // Text of a mission (quest) type: 0 attack, 1 defence, 2 manual.
    public static string MissionTypeToStr(int type)
    {
      // An out-of-range type falls back to its number as text; for example, 5 gives "5".
      return type >= 0 && type < missionTypeKeys.Length ? missionTypeKeys[type] : type.ToString();
    }

    public static unsafe string MissionTypeToStr(StdLib.QuestTypeData* type)
    {
      return EditorLocManager.Get.LocalizeEditorUI(MissionTypeToStr(type->type));
    }

    private unsafe void Init(TriggerSystem.MissionType* mission_type, TriggerSystem.EditorTriggerSystem* ts)
    {
      // A null record leaves all controls in their designer state and skips wiring the OK handler.
      missionType = mission_type;
      triggerSystem = ts;
      if (missionType == null)
        return;

      RadioButton[] types = { rbMissionAttack, rbMissionDefence, rbMissionManual };
      for (int i = 0; i < types.Length; i++)
      {
        types[i].Text = EditorLocManager.Get.LocalizeEditorUI(MissionTypeToStr(i));
        // Exactly one button is checked for types 0 to 2. For any other value none of the three is
        // checked, and OnOK would store 0.
        types[i].Checked = missionType->type == i;
      }
      // Bit 0 of flags selects "force end"; the other bits are not shown here.
      rbDenyTurnEnd.Checked = (missionType->flags & 1) != 0;
      rbAllowTurnEnd.Checked = !rbDenyTurnEnd.Checked;

      string[] tasks = ParamEditorInfo.TaskNames(ts);
      cbCheckTask.Items.Clear();
      cbCheckTask.Items.AddRange(tasks);
      // The handler is attached after the items are loaded and before OnStartingTaskChanged. It
      // keeps the combo enabled only while "after task" is chosen.
      rbCheckTask.CheckedChanged += new EventHandler(OnCheckTaskChanged);
      OnStartingTaskChanged();

      goldVictory = new VictoryTypeControl();
      silverVictory = new VictoryTypeControl();
      bronzeVictory = new VictoryTypeControl();
      VictoryTypeControl[] victories = { goldVictory, silverVictory, bronzeVictory };
      for (int i = 0; i < victories.Length; i++)
      {
        // The controls sit 292 pixels apart, at x = 5, 297 and 589. Each height is capped at the
        // group's height minus 20, which is 405 for the designer's 425.
        victories[i].Location = new Point(5 + i * 292, 16);
        victories[i].Height = Math.Min(victories[i].Height, grpVictoryTypes.Height - 20);
        grpVictoryTypes.Controls.Add(victories[i]);
      }
      goldVictory.Init(&missionType->gold, tasks, EditorLocManager.Get.LocalizeEditorUI("#trETimerGoldVictory"));
      silverVictory.Init(&missionType->silver, tasks, EditorLocManager.Get.LocalizeEditorUI("#trETimerSilverVictory"));
      bronzeVictory.Init(&missionType->bronze, tasks, EditorLocManager.Get.LocalizeEditorUI("#trETimerBronzeVictory"));
      // Runs again now that the three victory controls have been added to the form.
      EditorLocManager.Get.LocalizeForm(this, null);

      // Filling the action controls can raise CheckedChanged. Those handlers write back the same
      // enabled value that was just read.
      UpdateVictoryParams();
      UpdateCompleteParams();
      btOK.Click += new EventHandler(OnOK);
    }

    private void OnCheckTaskChanged(object sender, EventArgs e)
    {
      cbCheckTask.Enabled = rbCheckTask.Checked;
    }

    // Stores what has no handler of its own before the dialog closes with OK.
    private unsafe void OnOK(object sender, EventArgs e)
    {
      // Neither defence nor manual checked gives 0, attack.
      missionType->type = rbMissionDefence.Checked ? 1 : rbMissionManual.Checked ? 2 : 0;
      // Sets or clears only bit 0. For example, flags 6 with "force end" becomes 7, and 7 with
      // "allow end" becomes 6.
      missionType->flags = rbDenyTurnEnd.Checked ? missionType->flags | 1 : missionType->flags & ~1;
      // Stores an empty name when "at start" is chosen or no task is selected.
      // OnStartingTaskChanged reads an empty name as "at start".
      string startTask = rbCheckTask.Checked && cbCheckTask.SelectedIndex >= 0 ? (string)cbCheckTask.SelectedItem : "";
      Module1.AssignString(&missionType->startTask, startTask);
      // Each victory control writes its edits into the gold, silver or bronze part of the record
      // it was given in Init.
      goldVictory.Store();
      silverVictory.Store();
      bronzeVictory.Store();
    }

    // Picks a game dialog name for an action.
    private unsafe void SelectDialog(TriggerSystem.MissionCompleteDialog* dialog)
    {
      using (TriggerDialogNameSelectF f = new TriggerDialogNameSelectF())
      {
        // Offers the game's dialog names with the current one preselected. The name is read
        // through englishDialog.dialog and written through englishDialog.str.
        f.SetItems(ParamEditorInfo.GameDialogNames(), new string(dialog->englishDialog.dialog));
        // Cancel leaves the stored name unchanged.
        if (f.ShowDialog(this) == DialogResult.OK)
          Module1.AssignString(&dialog->englishDialog.str, f.Value);
      }
    }

    // Edits the text of a message box action.
    private unsafe void EditMessage(TriggerSystem.MissionCompleteMessage* message, string title)
    {
      // The message checkbox's own text serves as both the window title and the caption.
      NameEditData data = new NameEditData();
      data.title = title;
      data.caption = title;
      data.value = new string(message->englishMessage.message);
      // The text is stored only when NameEditF.Show returns true.
      if (NameEditF.Show(this, data))
        Module1.AssignString(&message->englishMessage.str, data.value);
    }

    private unsafe void cbVictoryDialog_CheckedChanged(object sender, EventArgs e)
    {
      // Only the enabled flag changes. The chosen dialog name is kept, so turning the action back
      // on restores it.
      missionType->victoryDialog.enabled = cbVictoryDialog.Checked;
      UpdateVictoryParams();
    }

    private unsafe void btVictoryDialog_Click(object sender, EventArgs e)
    {
      // The refresh runs even after a cancel, which simply redraws the unchanged values.
      SelectDialog(&missionType->victoryDialog);
      UpdateVictoryParams();
    }

    private unsafe void cbVictoryMessage_CheckedChanged(object sender, EventArgs e)
    {
      missionType->victoryMessage.enabled = cbVictoryMessage.Checked;
      UpdateVictoryParams();
    }

    private unsafe void btVictoryMessage_Click(object sender, EventArgs e)
    {
      EditMessage(&missionType->victoryMessage, cbVictoryMessage.Text);
      UpdateVictoryParams();
    }

    private unsafe void cbCompleteDialog_CheckedChanged(object sender, EventArgs e)
    {
      missionType->completeDialog.enabled = cbCompleteDialog.Checked;
      UpdateCompleteParams();
    }

    private unsafe void btCompleteDialog_Click(object sender, EventArgs e)
    {
      SelectDialog(&missionType->completeDialog);
      UpdateCompleteParams();
    }

    private unsafe void cbCompleteMessage_CheckedChanged(object sender, EventArgs e)
    {
      missionType->completeMessage.enabled = cbCompleteMessage.Checked;
      UpdateCompleteParams();
    }

    private unsafe void btCompleteMessage_Click(object sender, EventArgs e)
    {
      EditMessage(&missionType->completeMessage, cbCompleteMessage.Text);
      UpdateCompleteParams();
    }

    private unsafe void cbCompleteCutScene_CheckedChanged(object sender, EventArgs e)
    {
      // Enabling or disabling refreshes the cut-scene text, which is blank while the action is
      // disabled.
      missionType->completeCutScene.enabled = cbCompleteCutScene.Checked;
      UpdateCompleteParams();
    }

    // The cut scene: a video, then the town where it plays.
    private unsafe void btCompleteCutScene_Click(object sender, EventArgs e)
    {
      TriggerSystem.MissionCompleteCutScene* cutScene = &missionType->completeCutScene;
      using (TriggerVideoF f = new TriggerVideoF())
      {
        f.SetItems(ParamEditorInfo.VideoNames(), new string(cutScene->cutSceneName.c_str()));
        // Cancelling the video choice ends here, so neither the town picker nor the refresh runs.
        if (f.ShowDialog(this) != DialogResult.OK)
          return;
        Module1.AssignString(&cutScene->cutSceneName, f.Value);
      }
      // The new video name is already stored before the town picker opens, and the refresh then
      // shows both values.
      TriggerTownF.Select(this, &cutScene->issueTown);
      UpdateCompleteParams();
    }
  }
}
