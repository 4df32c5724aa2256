/*
 * Shows a docked, headerless, single-column list with a bar of five image buttons (add, edit,
 * remove, up, down) along its bottom edge. Button clicks, and double-clicks on the list, are
 * turned into ListViewControlEvent events that carry the selected ListViewItem, or null for add.
 * The control never changes the list itself: handlers must do that, and the Items setter replaces
 * the whole list. UpdateButtons recomputes which buttons are enabled after each reload, selection
 * change or EnableUpDown change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace DotNetLib
{
	public class ListViewControl : System.Windows.Forms.Panel
	{
		#region Variables
		// Delegates
		public event ListViewControlEvent OnItemUp;
		public event ListViewControlEvent OnItemDown;
		public event ListViewControlEvent OnItemAdd;
		public event ListViewControlEvent OnItemEdit;
		public event ListViewControlEvent OnItemRemove;

        private System.Windows.Forms.Button btItemDown;
        private System.Windows.Forms.Button btItemUp;
        private System.Windows.Forms.Button btPropEdit;
        private System.Windows.Forms.Button btPropRemove;
        private System.Windows.Forms.Button btPropAdd;
        private System.Windows.Forms.ListView lstItems;
        private System.Windows.Forms.Panel pParamControls;

		/// <summary>
		/// Caps both how many items Items loads and whether Add is enabled; a negative value means
		/// no limit, and the single-argument constructor uses -1.
		/// </summary>
		private int maxItems;
		private bool enableUpDown;
		#endregion

		#region Accessors
		public System.Windows.Forms.ImageList Images
		{
			set
			{
				lstItems.SmallImageList = value;
			}
		}

		/// <summary>
		/// Every element must be a ListViewItem because of the cast. For example, with maxItems 3
		/// and five elements, only the first three are shown and Add becomes disabled. With
		/// maxItems 0, nothing is shown.
		/// </summary>
		public System.Collections.ArrayList Items
		{
			set
			{
				// BeginUpdate and EndUpdate stop the list from redrawing on each cleared or added
				// row.
				lstItems.BeginUpdate();
				lstItems.Items.Clear();

				if(value != null && value.Count > 0)
				{
					// add the items
					int imports;
					if (maxItems >= 0)
						imports = Math.Min(maxItems, value.Count);
					else // unlimited
						imports = value.Count;
					for (int i = 0; i < imports; i++)
						lstItems.Items.Add((ListViewItem)value[i]);
				}

				lstItems.EndUpdate();
				UpdateButtons();
			}
		}

		public bool EnableUpDown { get { return enableUpDown; } set { enableUpDown = value; UpdateButtons(); } }
		#endregion

		#region Public Methods
		public int GetSelectedIndex()
		{
			// MultiSelect is off, so the first selected index is the only one; the method returns
			// -1 when nothing is selected.
			int index = (lstItems.SelectedIndices.Count > 0)?(lstItems.SelectedIndices[0]):(-1);
			return index;
		}

		#endregion

		public ListViewControl(ToolTip tool_tip, int max_items) : base()
		{
			// Parameters
			maxItems = max_items;
			enableUpDown = true;
			InitializeComponent(tool_tip);
			// Runs after InitializeComponent, so the buttons and their tool tips already exist
			// when the control is localized.
			Localization.EditorLocManager.Get.LocalizeControl(this, tool_tip);
		}

		public ListViewControl(ToolTip tool_tip) : base()
		{
			// Parameters
			maxItems = -1;
			enableUpDown = true;
			InitializeComponent(tool_tip);
			Localization.EditorLocManager.Get.LocalizeControl(this, tool_tip);
		}

		#region Control Generated Code
		private void InitializeComponent(ToolTip tool_tip)
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ListViewControl));
            this.btItemDown = new System.Windows.Forms.Button();
            this.btItemUp = new System.Windows.Forms.Button();
            this.btPropEdit = new System.Windows.Forms.Button();
            this.btPropRemove = new System.Windows.Forms.Button();
            this.btPropAdd = new System.Windows.Forms.Button();
            this.lstItems = new System.Windows.Forms.ListView();
            this.pParamControls = new System.Windows.Forms.Panel();
            pParamControls.SuspendLayout();
            this.SuspendLayout();
            System.Windows.Forms.ColumnHeader[] columnHeaders1 = new ColumnHeader[1];
            columnHeaders1[0] = new ColumnHeader();
            columnHeaders1[0].Width = 400;

            this.lstItems.Columns.AddRange(columnHeaders1);
            this.Controls.Add(this.lstItems);
            this.Controls.Add(pParamControls);
            
            // 
            // grpListControl
            // 
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "grpListControl";
            this.TabStop = false;
            // 
            // pParamControls
            // 
            pParamControls.Controls.Add(this.btItemDown);
            pParamControls.Controls.Add(this.btItemUp);
            pParamControls.Controls.Add(this.btPropEdit);
            pParamControls.Controls.Add(this.btPropRemove);
            pParamControls.Controls.Add(this.btPropAdd);
            pParamControls.Size = new System.Drawing.Size(528, 40);
            pParamControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            pParamControls.Name = "pParamControls";
            // 
            // btItemDown
            // 
            this.btItemDown.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btItemDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btItemDown.Image = ((System.Drawing.Image)(resources.GetObject("btItemDown.Image")));
            this.btItemDown.Location = new System.Drawing.Point(455, 5);
            this.btItemDown.Name = "btItemDown";
            this.btItemDown.Size = new System.Drawing.Size(32, 32);
            this.btItemDown.TabIndex = 10;
            if ( tool_tip != null ) tool_tip.SetToolTip( this.btItemDown, "#edDown" );
            // 
            // btItemUp
            // 
            this.btItemUp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btItemUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btItemUp.Image = ((System.Drawing.Image)(resources.GetObject("btItemUp.Image")));
            this.btItemUp.Location = new System.Drawing.Point(420, 5);
            this.btItemUp.Name = "btItemUp";
            this.btItemUp.Size = new System.Drawing.Size(32, 32);
            this.btItemUp.TabIndex = 9;
            if ( tool_tip != null ) tool_tip.SetToolTip( this.btItemUp, "#edUp" );
            // 
            // btPropEdit
            // 
            this.btPropEdit.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btPropEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPropEdit.Image = ((System.Drawing.Image)(resources.GetObject("btPropEdit.Image")));
            this.btPropEdit.Location = new System.Drawing.Point(385, 5);
            this.btPropEdit.Name = "btPropEdit";
            this.btPropEdit.Size = new System.Drawing.Size(32, 32);
            this.btPropEdit.TabIndex = 8;
            if ( tool_tip != null ) tool_tip.SetToolTip( this.btPropEdit, "#edEdit" );
            // 
            // btPropRemove
            // 
            this.btPropRemove.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btPropRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPropRemove.Image = ((System.Drawing.Image)(resources.GetObject("btPropRemove.Image")));
            this.btPropRemove.Location = new System.Drawing.Point(490, 5);
            this.btPropRemove.Name = "btPropRemove";
            this.btPropRemove.Size = new System.Drawing.Size(32, 32);
            this.btPropRemove.TabIndex = 7;
            if ( tool_tip != null ) tool_tip.SetToolTip( this.btPropRemove, "#edDelete" );
            // 
            // btPropAdd
            // 
            this.btPropAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btPropAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPropAdd.Image = ((System.Drawing.Image)(resources.GetObject("btPropAdd.Image")));
            this.btPropAdd.Location = new System.Drawing.Point(350, 5);
            this.btPropAdd.Name = "btPropAdd";
            this.btPropAdd.Size = new System.Drawing.Size(32, 32);
            this.btPropAdd.TabIndex = 6;
            if ( tool_tip != null ) tool_tip.SetToolTip( this.btPropAdd, "#edAdd" );
            // 
            // lstItems
            // 
            this.lstItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstItems.HideSelection = false;
            this.lstItems.MultiSelect = false;
            this.lstItems.Location = new System.Drawing.Point(3, 16);
            this.lstItems.Name = "lstItems";
            this.lstItems.Size = new System.Drawing.Size(492, 231);
            this.lstItems.TabIndex = 10;
            this.lstItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstItems.View = System.Windows.Forms.View.Details;
            this.ResumeLayout();
            pParamControls.ResumeLayout();
            
            this.btItemDown.Click += new EventHandler(this.ItemDownClick);
            this.btItemUp.Click += new EventHandler(this.ItemUpClick);
            this.btPropEdit.Click += new EventHandler(this.ItemEditClick);
            this.btPropRemove.Click += new EventHandler(this.ItemRemoveClick);
            this.btPropAdd.Click += new EventHandler(this.ItemAddClick);
            this.lstItems.SelectedIndexChanged += new EventHandler(this.OnSelectionChanged);
            this.lstItems.DoubleClick += new EventHandler(this.ItemEditClick);
			UpdateButtons();
		}
		#endregion

		#region Private Methods

		#region Event Handlers
		void OnSelectionChanged(object obj, System.EventArgs e)
		{
			UpdateButtons();
		}

		void ItemDownClick(object obj, EventArgs e)
		{
			// Clicks with no selection are ignored, and the event is raised only if someone has
			// subscribed.
			if(lstItems.SelectedItems.Count > 0)
			{
				ListViewItemEventArgs ee = new ListViewItemEventArgs();
				ee.item = lstItems.SelectedItems[0];
				if(OnItemDown != null)
					OnItemDown(this, ee);
			}
		}

		void ItemUpClick(object obj, EventArgs e)
		{
			if(lstItems.SelectedItems.Count > 0)
			{
				ListViewItemEventArgs ee = new ListViewItemEventArgs();
				ee.item = lstItems.SelectedItems[0];
				if(OnItemUp != null)
					OnItemUp(this, ee);
			}
		}

		void ItemEditClick(object obj, EventArgs e)
		{
			if(lstItems.SelectedItems.Count > 0)
			{
				ListViewItemEventArgs ee = new ListViewItemEventArgs();
				ee.item = lstItems.SelectedItems[0];
				if(OnItemEdit != null)
					OnItemEdit(this, ee);
			}
		}

		void ItemRemoveClick(object obj, EventArgs e)
		{
			if(lstItems.SelectedItems.Count > 0)
			{
				ListViewItemEventArgs ee = new ListViewItemEventArgs();
				ee.item = lstItems.SelectedItems[0];
				if(OnItemRemove != null)
					OnItemRemove(this, ee);
			}
		}

		void ItemAddClick(object obj, EventArgs e)
		{
			ListViewItemEventArgs ee = new ListViewItemEventArgs();
			// Add does not depend on the selection, so no item is passed.
			ee.item = null;
			if (OnItemAdd != null)
				OnItemAdd(this, ee);
		}
		#endregion
		public void UpdateButtons()
		{
			bool some_selection = lstItems.SelectedIndices.Count > 0;
			// Up is disabled on the first row and Down on the last. For example, with three items
			// and index 2 selected, Up is enabled and Down is disabled.
			btItemUp.Enabled = enableUpDown && (some_selection && lstItems.SelectedIndices[0] > 0);
			btItemDown.Enabled = enableUpDown && (some_selection && lstItems.SelectedIndices[0] < (lstItems.Items.Count - 1));
			btPropEdit.Enabled = some_selection;
			// Add is re-enabled once the count drops below the cap.
			btPropAdd.Enabled = maxItems < 0 || lstItems.Items.Count < maxItems;
			btPropRemove.Enabled = some_selection;
		}

		#endregion
	}

	public delegate void ListViewControlEvent(ListViewControl sender, ListViewItemEventArgs e);

	public class ListViewItemEventArgs : EventArgs
	{
		public ListViewItem item;
	}
}
