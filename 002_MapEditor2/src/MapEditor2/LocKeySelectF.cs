/*
 * Dialog for choosing a localization key. SelectKey builds the form, FillKeys loads every key into
 * the list box and into a native string vector in the same order, the current key is preselected,
 * and the dialog runs modally. Selecting an entry looks up its localized text through the native
 * copy at the same index and shows it read-only. Accepting without a selection keeps the dialog
 * open with an error message. Dispose frees the native vector.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MapEditor2
{
	/// <summary>
	/// Summary description for LocKeySelectF.
	/// </summary>
	public class LocKeySelectF : System.Windows.Forms.Form
	{
		#region VCBridge

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The native vector is freed outside the disposing check, so it is released on both the
		/// Dispose and the finalizer path; keyList is null if FillKeys never ran.
		/// </summary>
		protected unsafe override void Dispose( bool disposing )
		{
            if( keyList != null )
            {
                Module1.FreeEntries28( keyList );
                Module1.delete( keyList );
            }
            keyList = null;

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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LocKeySelectF));
            this.pButtons = new System.Windows.Forms.Panel();
            this.lError = new System.Windows.Forms.Label();
            this.bAccept = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.gbList = new System.Windows.Forms.GroupBox();
            this.lbKeys = new System.Windows.Forms.ListBox();
            this.tbFilters = new System.Windows.Forms.ToolBar();
            this.gbLoc = new System.Windows.Forms.GroupBox();
            this.tbLoc = new System.Windows.Forms.TextBox();
            this.pButtons.SuspendLayout();
            this.gbList.SuspendLayout();
            this.gbLoc.SuspendLayout();
            this.SuspendLayout();
            // 
            // pButtons
            // 
            this.pButtons.Controls.Add(this.lError);
            this.pButtons.Controls.Add(this.bAccept);
            this.pButtons.Controls.Add(this.bCancel);
            this.pButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pButtons.Location = new System.Drawing.Point(0, 518);
            this.pButtons.Name = "pButtons";
            this.pButtons.Size = new System.Drawing.Size(762, 40);
            this.pButtons.TabIndex = 0;
            // 
            // lError
            // 
            this.lError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lError.Location = new System.Drawing.Point(5, 5);
            this.lError.Name = "lError";
            this.lError.Size = new System.Drawing.Size(590, 30);
            this.lError.TabIndex = 2;
            this.lError.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bAccept
            // 
            this.bAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bAccept.DialogResult = System.Windows.Forms.DialogResult.None;    // OnAccept sets it: on Mono a button's OK closes even when reset
            this.bAccept.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bAccept.Location = new System.Drawing.Point(600, 10);
            this.bAccept.Name = "bAccept";
            this.bAccept.TabIndex = 1;
            this.bAccept.Text = "#edOk";
            this.bAccept.Click += new System.EventHandler(this.OnAccept);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCancel.Location = new System.Drawing.Point(680, 10);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 0;
            this.bCancel.Text = "#edCancel";
            // 
            // gbList
            // 
            this.gbList.Controls.Add(this.lbKeys);
            this.gbList.Controls.Add(this.tbFilters);
            this.gbList.Dock = System.Windows.Forms.DockStyle.Left;
            this.gbList.Location = new System.Drawing.Point(0, 0);
            this.gbList.Name = "gbList";
            this.gbList.Size = new System.Drawing.Size(325, 518);
            this.gbList.TabIndex = 1;
            this.gbList.TabStop = false;
            this.gbList.Text = "#locKeys";
            // 
            // lbKeys
            // 
            this.lbKeys.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbKeys.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbKeys.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.lbKeys.ItemHeight = 16;
            this.lbKeys.Location = new System.Drawing.Point(3, 40);
            this.lbKeys.Name = "lbKeys";
            this.lbKeys.Size = new System.Drawing.Size(319, 466);
            this.lbKeys.TabIndex = 1;
            this.lbKeys.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            this.lbKeys.DoubleClick += new System.EventHandler(this.OnAccept);
            // 
            // tbFilters
            // 
            this.tbFilters.ButtonSize = new System.Drawing.Size(18, 18);
            this.tbFilters.DropDownArrows = true;
            this.tbFilters.Location = new System.Drawing.Point(3, 16);
            this.tbFilters.Name = "tbFilters";
            this.tbFilters.ShowToolTips = true;
            this.tbFilters.Size = new System.Drawing.Size(319, 24);
            this.tbFilters.TabIndex = 0;
            this.tbFilters.Visible = false;
            // 
            // gbLoc
            // 
            this.gbLoc.Controls.Add(this.tbLoc);
            this.gbLoc.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbLoc.Location = new System.Drawing.Point(325, 0);
            this.gbLoc.Name = "gbLoc";
            this.gbLoc.Size = new System.Drawing.Size(437, 395);
            this.gbLoc.TabIndex = 2;
            this.gbLoc.TabStop = false;
            this.gbLoc.Text = "#locKey";
            // 
            // tbLoc
            // 
            this.tbLoc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbLoc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbLoc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.tbLoc.Location = new System.Drawing.Point(3, 16);
            this.tbLoc.Multiline = true;
            this.tbLoc.Name = "tbLoc";
            this.tbLoc.ReadOnly = true;
            this.tbLoc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLoc.Size = new System.Drawing.Size(431, 376);
            this.tbLoc.TabIndex = 0;
            this.tbLoc.Text = "";
            // 
            // LocKeySelectF
            // 
            this.AcceptButton = this.bAccept;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(762, 558);
            this.Controls.Add(this.gbLoc);
            this.Controls.Add(this.gbList);
            this.Controls.Add(this.pButtons);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 220);
            this.Name = "LocKeySelectF";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "#locCaption";
            this.pButtons.ResumeLayout(false);
            this.gbList.ResumeLayout(false);
            this.gbLoc.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Panel pButtons;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bAccept;

        /// <summary>
        /// Native copy of the keys, kept parallel to lbKeys.Items: entry i holds the same key as
        /// list item i.
        /// </summary>
        private unsafe std.StringVector* keyList;

		private System.Windows.Forms.GroupBox gbList;
		private System.Windows.Forms.GroupBox gbLoc;
		private System.Windows.Forms.TextBox tbLoc;
		private System.Windows.Forms.ToolBar tbFilters;
		private System.Windows.Forms.ListBox lbKeys;
		private System.Windows.Forms.Label lError;

		public unsafe LocKeySelectF()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			Localization.EditorLocManager.Get.LocalizeForm( this, null );
        }

        #endregion // VCBridge

        // Fills the list with every key of the localization table (kept in keyList too).
        private unsafe void FillKeys()
        {
            // The three pointer words at offsets 4, 8 and 12 are zeroed so that push_back starts
            // from an empty vector.
            keyList = (std.StringVector*)Module1.@new( (uint)sizeof(std.StringVector) );
            *(int*)((byte*)keyList + 4) = *(int*)((byte*)keyList + 8) = *(int*)((byte*)keyList + 12) = 0;
            string[] keys = Localization.EditorLocManager.Get.GetKeys();
            // One scratch native string is reused for every key and destroyed after the loop.
            std.NativeString* s = (std.NativeString*)Module1.@new( (uint)sizeof(std.NativeString) );
            Module1.ConstructString( s );
            foreach( string key in keys )
            {
                Module1.AssignString( s, key );
                Module1.StringVector_push_back( keyList, s );
            }
            Module1.DestroyString( s );
            Module1.delete( s );
            // The same array goes into the list box in the same order, which keeps list indices
            // aligned with keyList.
            lbKeys.Items.AddRange( keys );
        }

        /// <summary>
        /// Lets the user pick a localization key; returns it, or null when cancelled.
        /// </summary>
        public static string SelectKey( IWin32Window owner, string current )
        {
            using( LocKeySelectF f = new LocKeySelectF() )
            {
                f.FillKeys();
                // Leading '#' characters are stripped before lookup, e.g. "#edOk" is searched as
                // "edOk"; null is searched as an empty string, and a key not found gives index -1,
                // so nothing is selected.
                f.lbKeys.SelectedIndex = f.lbKeys.Items.IndexOf( current == null ? "" : current.TrimStart( '#' ) );
                if( f.ShowDialog( owner ) != DialogResult.OK )
                    return null;
                // The key comes back without the '#' prefix that a caller may have passed in.
                return (string)f.lbKeys.SelectedItem;
            }
        }

        private void OnSelectedIndexChanged(object sender, System.EventArgs e)
		{
            unsafe
            {
                int index = lbKeys.SelectedIndex;
                // Guards the -1 index seen when the selection is cleared.
                if( index >= 0 && index < lbKeys.Items.Count )
                {
                    // key entries are 28 bytes apart, the array start is held at offset 4
                    byte* entries = (byte*)*(int*)((byte*)keyList + 4);
                    std.NativeString* k = (std.NativeString*)(entries + index * sizeof(std.NativeString));
                    tbLoc.Text = Localization.EditorLocManager.Get.GetLocalized(k, false, true);
                }
                else
                {
                    tbLoc.Text = "";
                }
            }
		}

		/// <summary>
		/// Runs for both the accept button and a double-click on the list; only setting
		/// DialogResult to OK closes the modal dialog.
		/// </summary>
		private void OnAccept(object sender, System.EventArgs e)
		{
			int index = lbKeys.SelectedIndex;
			if( index < 0 || index >= lbKeys.Items.Count || lbKeys.SelectedItem == null )
			{
                    lError.Text = "#errMustSelectKey".Translate();
				DialogResult = DialogResult.None;
			}
			else
			{
				DialogResult = DialogResult.OK;
		}
	}
}
}
