namespace MapEditor2
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for LocsReplaceF.
	/// </summary>
	public partial class LocsReplaceF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bAccept;
		private System.Windows.Forms.Button bCancel;
		private SourceGrid2.Grid grid;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Choice lists offered in the replacement combo boxes, one per object kind.
		/// </summary>
		private string[] buildings;
		private string[] locs;
		private string[] units;
		private string[] birds;

		/// <summary>
		/// Texts for the two special choices that keep an entry as is or remove it.
		/// </summary>
		private string sNoChange;
		private string sRemove;

		/// <summary>
		/// Native collections of the entries that have no match; the form does not free them in
		/// Dispose.
		/// </summary>
		private unsafe std.UidVectorBase* wrongBs;
		private unsafe std.UidListBase* wrongLocs;
		private unsafe std.UidArrayBase* wrongGround;
		private unsafe std.UidArrayBase* wrongFly;

		public LocsReplaceF()
		{
			// Runs before InitializeComponent so the fields are set before any control exists.
			__LocsReplaceF();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Localization.EditorLocManager.Get.LocalizeForm( this, null );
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.bAccept = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.grid = new SourceGrid2.Grid();
			this.SuspendLayout();
			// 
			// bAccept
			// 
			this.bAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bAccept.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bAccept.Location = new System.Drawing.Point(495, 15);
			this.bAccept.Name = "bAccept";
			this.bAccept.TabIndex = 0;
			this.bAccept.Text = "#edOk";
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bCancel.Location = new System.Drawing.Point(495, 45);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 1;
			this.bCancel.Text = "#edCancel";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(5, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(485, 45);
			this.label1.TabIndex = 2;
			this.label1.Text = "#locsInfo";
			// 
			// grid
			// 
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grid.AutoSizeMinHeight = 10;
			this.grid.AutoSizeMinWidth = 10;
			this.grid.AutoStretchColumnsToFitWidth = true;
			this.grid.AutoStretchRowsToFitHeight = false;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.grid.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
			this.grid.CustomSort = false;
			this.grid.FocusStyle = SourceGrid2.FocusStyle.None;
			this.grid.GridToolTipActive = true;
			this.grid.Location = new System.Drawing.Point(5, 50);
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(485, 260);
			this.grid.SpecialKeys = ((SourceGrid2.GridSpecialKeys)((((((SourceGrid2.GridSpecialKeys.Tab | SourceGrid2.GridSpecialKeys.ShiftTab) 
				| SourceGrid2.GridSpecialKeys.Space) 
				| SourceGrid2.GridSpecialKeys.Escape) 
				| SourceGrid2.GridSpecialKeys.Arrows) 
				| SourceGrid2.GridSpecialKeys.PageDownUp)));
			this.grid.TabIndex = 3;
			// 
			// LocsReplaceF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(572, 318);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bAccept);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "LocsReplaceF";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "#locsCaption";
			this.Load += new System.EventHandler(this.__Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Load

		private void __Load(object sender, EventArgs e)
		{
			grid.Selection.EnableMultiSelection = false;
			grid.Selection.SelectionMode = SourceGrid2.GridSelectionMode.Row;
			// The first row holds the headers and stays fixed when scrolling.
			grid.FixedRows = 1;
			grid.Columns[0].AutoSizeMode = SourceGrid2.AutoSizeMode.None;
			// Column 0 keeps a fixed width; the other widths are starting values before
			// stretching.
			grid.Columns[0].Width = 40;

			grid.Columns[1].Width = 160;
			grid.Columns[2].Width = 100;
			grid.Columns[3].Width = 160;
		}

		#endregion

		#region Import/Export

		/// <summary>
		/// Shows the dialog modally and applies the replacements only when it closes with OK;
		/// returns false on cancel.
		/// </summary>
		unsafe static public bool
		ReplaceLocations( ReplaceInitData* data )
		{
				LocsReplaceF frame = new LocsReplaceF();
				frame.FillLocations( data );
				DialogResult rslt = frame.ShowDialog();
				if( rslt == DialogResult.OK )
				{
					frame.ReplaceNames();
					return true;
				}

			return false;
		}

		#endregion

	}
}
