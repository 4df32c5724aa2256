/*
 * A two-list picker: entries added to a reserve list can be moved into a selected list and back.
 * The selection is kept as natively allocated records that point back into the reserve by index.
 * Layout options are read only while the controls are built, and InitComponents runs on the first
 * SetImages or AddToSelection call, so the option setters must come first. Each change to the
 * selection rebuilds the reserve view, and row i of lvSelected mirrors selected[i]. TakeSnapshot
 * and Rollback save and restore the selection by reserve index.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


using Ini;
using Models;



namespace MapEditor2
{
	/// <summary>
	/// Summary description for MultiSelectBox.
	/// </summary>
	internal partial class MultiSelectBox2 : System.Windows.Forms.Panel
	{
		private System.Windows.Forms.Label lReserve;
		private System.Windows.Forms.ListView lvReserve;

		private System.Windows.Forms.Label lSelected;
		private System.Windows.Forms.ListView lvSelected;

		private System.Windows.Forms.Button bAdd;
		private System.Windows.Forms.Button bRemove;

		private System.Windows.Forms.GroupBox gbInfo;
		private System.Windows.Forms.TextBox tbSimpleInfo;

		private Control			cCustom;

		/// <summary>
		/// removeFromReserve and enableDuplicates steer RefreshReserveView and OnAdd, and
		/// leftResizeFixed steers InitComponents; their setters ignore calls once initialized is
		/// true.
		/// </summary>
		private bool			removeFromReserve;
		private bool			enableDuplicates;
		private bool			leftResizeFixed;
		private bool			initialized;

		private bool			infoVisible;

		private int				selectedInitWidth;
		private int				infoHeight;

		/// <summary>
		/// Native record pointers are stored as ints: reserve holds MultiSelectReserveItem*, and
		/// selected and snapshot hold MultiSelectSelectedItem*. Selected and snapshot records are
		/// freed through Module1.delete in RemoveFromSelection and TakeSnapshot.
		/// </summary>
		private std.ItemList										reserve;
		private std.SelectedItemBuffer								selected;

		// SnapShot
		private std.SelectedItemBuffer								snapshot;
		private bool										orderChange;

		private System.Windows.Forms.Panel pSelect;
	
		/// <summary>
		/// The constructor sets this to -1, which OnAdd treats as no limit; a non-negative value
		/// stops OnAdd once the selection reaches it.
		/// </summary>
		private int maxSelectCount;



		public MultiSelectBox2()
		{
			selectedInitWidth=220;

			removeFromReserve=true;
			enableDuplicates=false;
			leftResizeFixed=true;

			initialized=false;
			infoVisible=false;

			infoHeight=60;
			cCustom=null;

			reserve = new std.ItemList();
			selected = new std.SelectedItemBuffer();
			snapshot = new std.SelectedItemBuffer();

			orderChange=false;

			maxSelectCount=-1;
		}


		/// <summary>
		/// Drops the list references only. DeselectAll checks selected for null, so it does nothing
		/// after this.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				reserve = null;
				snapshot = null;
				selected = null;
			}

			base.Dispose( disposing );
		}


		public unsafe void SetSelectedViewTitle(std.NativeString* title)
		{
			lSelected.Text = new string(title->c_str());
		}

		public unsafe void SetReserveViewTitle(std.NativeString* title)
		{
			lReserve.Text = new string(title->c_str());
		}

		public void SetRemoveFromReserve(bool enabled)
		{
			if(!initialized)
				removeFromReserve=enabled;
		}

		public void SetDuplicatesEnabled(bool enabled)
		{
			if(!initialized)
				enableDuplicates=enabled;
		}

		/// <summary>
		/// The stored flag is the inverse of leftResize. True lets the selected list stretch while
		/// the reserve list keeps its width pinned to the right.
		/// </summary>
		public void SetResizeMode(bool leftResize)
		{
			if(!initialized)
				leftResizeFixed=!leftResize;
		}

		/// <summary>
		/// Stores the value for InitComponents and, once the controls exist, applies it at once;
		/// SetInfoHeight works the same way.
		/// </summary>
		public void SetInfoVisible(bool visible)
		{
			infoVisible=visible;
			if(initialized)
				gbInfo.Visible=visible;
		}


		/// <summary>
		/// Builds the controls on the first call, so the option setters guarded by initialized must
		/// be called before this.
		/// </summary>
		public void SetImages(System.Windows.Forms.ImageList images)
		{
			if(!initialized)
				InitComponents();

			lvReserve.LargeImageList = images;
			lvReserve.SmallImageList = images;
			lvSelected.LargeImageList = images;
			lvSelected.SmallImageList = images;
		}





		public bool IsRemoveFromReserve()
		{
			return removeFromReserve;
		}

		public bool IsEnableDuplicates()
		{
			return enableDuplicates;
		}

		public int GetSelectedItemsCount()
		{
			return selected.size();
		}

		public void SetSelectedViewWidth(int width)
		{
			if(!initialized)
				selectedInitWidth=width;
		}

		/// <summary>
		/// Removes from the front until the selection is empty. Each call frees one record and,
		/// once the view is built, drops row 0 and rebuilds the reserve view.
		/// </summary>
		public void DeselectAll()
		{
			while(!(selected==null || selected.size()==0))
				RemoveFromSelection(0);
		}


		public void SetInfoHeight(int height)
		{
			infoHeight = height;
			if(initialized)
				gbInfo.Height = height;
		}


		/// <summary>
		/// Restores the selection saved by the last TakeSnapshot. If no snapshot was taken, the
		/// buffer is empty and the selection is simply cleared.
		/// </summary>
		public void Rollback()
		{
			SetSelectedItems(snapshot);
		}

		public void SetOrderChange(bool enable)
		{
			orderChange=enable;
		}

		public void SetMaxSelectCount(int count)
		{
			maxSelectCount = count;
		}

		public int GetMaxSelectCount()
		{
			return maxSelectCount;
		}

		private void InitComponents()
		{
			this.Controls.Clear();

			this.Dock = DockStyle.Fill;
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "pSelect";
			this.Size = new System.Drawing.Size(542, 300);
			this.TabIndex = 3;


			// For Label Anchor
			int resizeAnchor;
			// With leftResizeFixed, the buttons and the reserve label stay anchored left;
			// otherwise they follow the right edge.
			if(leftResizeFixed)
				resizeAnchor=(int)(AnchorStyles.Left);
			else
				resizeAnchor=(int)(AnchorStyles.Right);


			this.lSelected = new System.Windows.Forms.Label();
			this.lSelected.AutoSize = true;
			this.lSelected.Location = new System.Drawing.Point(5, 5);
			this.lSelected.Name = "lSelected";
			this.lSelected.Size = new System.Drawing.Size(171, 16);
			this.lSelected.TabIndex = 4;
			this.lSelected.Text = "#boxSelected";

			this.lReserve = new System.Windows.Forms.Label();
			this.lReserve.Anchor = ((AnchorStyles)resizeAnchor) | 
				(AnchorStyles.Top | AnchorStyles.Bottom);
			this.lReserve.AutoSize = true;
			this.lReserve.Location = new System.Drawing.Point(selectedInitWidth+90, 5);
			this.lReserve.Name = "lReserve";
			this.lReserve.Size = new System.Drawing.Size(142, 16);
			this.lReserve.TabIndex = 5;
			this.lReserve.Text = "#boxReserve";
			



			// For ListView Anchor
			int LV_RZ_Anchor;
			// In left-fixed mode the selected list keeps its width (Left) and the reserve list
			// stretches (Left|Right). Right mode swaps this: the selected list stretches and the
			// reserve list is pinned to the right.
			if(leftResizeFixed)
				LV_RZ_Anchor=(int)(AnchorStyles.Left);
			else
				LV_RZ_Anchor=(int)(AnchorStyles.Left | AnchorStyles.Right);
			AnchorStyles lvsAnchor;
			lvsAnchor = (AnchorStyles.Top | AnchorStyles.Bottom)|(AnchorStyles)LV_RZ_Anchor;

			int LV_RZ_Anchor2;
			if(leftResizeFixed)
				LV_RZ_Anchor2=(int)(AnchorStyles.Left | AnchorStyles.Right);
			else
				LV_RZ_Anchor2=(int)(AnchorStyles.Right);
			AnchorStyles lvrAnchr;
			lvrAnchr = (AnchorStyles.Top | AnchorStyles.Bottom)|(AnchorStyles)LV_RZ_Anchor2;


			this.lvSelected = new System.Windows.Forms.ListView();
			this.lvSelected.Anchor = lvsAnchor;
			this.lvSelected.FullRowSelect = true;
			this.lvSelected.GridLines = true;
			this.lvSelected.HideSelection = false;
			this.lvSelected.Location = new System.Drawing.Point(5, 25);
			this.lvSelected.Name = "lvSelected";
			this.lvSelected.Size = new System.Drawing.Size(selectedInitWidth,225);
			this.lvSelected.TabIndex = 0;
			this.lvSelected.View = System.Windows.Forms.View.List;
			this.lvSelected.DoubleClick += new System.EventHandler(this.OnProps);
			this.lvSelected.Leave += new System.EventHandler(this.lvSelected_Leave);
			this.lvSelected.Enter += new System.EventHandler(this.lvSelected_Enter);
			this.lvSelected.SelectedIndexChanged += new System.EventHandler(this.lvSelected_SelectedIndexChanged);

			
			this.lvReserve = new System.Windows.Forms.ListView();
			this.lvReserve.Anchor = lvrAnchr;
			this.lvReserve.FullRowSelect = true;
			this.lvReserve.GridLines = true;
			this.lvReserve.HideSelection = false;
			this.lvReserve.Location = new System.Drawing.Point(selectedInitWidth+90, 25);
			this.lvReserve.Name = "lvReserve";
			// Sized from the 542-pixel width set above. With the default selectedInitWidth of 220
			// it is 542-95-220 = 227 wide, starting at x = 310, after the 90-pixel gap that holds
			// the buttons.
			this.lvReserve.Size = new System.Drawing.Size(this.Width-95-selectedInitWidth,225);
			this.lvReserve.TabIndex = 3;
			this.lvReserve.View = System.Windows.Forms.View.List;
			lvReserve.DoubleClick += new System.EventHandler(this.OnAdd);
			this.lvReserve.Leave += new System.EventHandler(this.lvReserve_Leave);
			this.lvReserve.Enter += new System.EventHandler(this.lvReserve_Enter);
			this.lvReserve.SelectedIndexChanged += new System.EventHandler(this.lvReserve_SelectedIndexChanged);


			this.bRemove = new System.Windows.Forms.Button();
			this.bRemove.Anchor = (AnchorStyles)resizeAnchor;
			this.bRemove.Location = new System.Drawing.Point(selectedInitWidth+10, 140);
			this.bRemove.Name = "bRemove";
			this.bRemove.TabIndex = 2;
			this.bRemove.Text = "#edDelete >";
			this.bRemove.Click += new System.EventHandler(this.OnRemove);

			this.bAdd = new System.Windows.Forms.Button();
			this.bAdd.Anchor = (AnchorStyles)resizeAnchor;
			this.bAdd.Location = new System.Drawing.Point(selectedInitWidth+10, 110);
			this.bAdd.Name = "bAdd";
			this.bAdd.TabIndex = 1;
			this.bAdd.Text = " < #edAdd";
			this.bAdd.Click += new System.EventHandler(this.OnAdd);

			// #### [GroupBox for Simple & Custom] ####

			this.tbSimpleInfo = new System.Windows.Forms.TextBox();
			this.tbSimpleInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbSimpleInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbSimpleInfo.Location = new System.Drawing.Point(3, 16);
			this.tbSimpleInfo.Multiline = true;
			this.tbSimpleInfo.Name = "tbSimpleInfo";
			this.tbSimpleInfo.ReadOnly = true;
			this.tbSimpleInfo.Size = new System.Drawing.Size(536, 36);
			this.tbSimpleInfo.TabIndex = 0;
			this.tbSimpleInfo.Text = "";

			

			this.gbInfo = new System.Windows.Forms.GroupBox();
			// When cCustom is not null, it takes the place of the read-only text box that the
			// SelectedIndexChanged handlers write to.
			if(cCustom!=null)
				gbInfo.Controls.Add(cCustom);
			else
				gbInfo.Controls.Add(tbSimpleInfo);

			this.gbInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbInfo.Location = new System.Drawing.Point(0, 278);
			this.gbInfo.Name = "gbComment";
			this.gbInfo.Size = new System.Drawing.Size(542, infoHeight);
			this.gbInfo.TabIndex = 2;
			this.gbInfo.TabStop = false;
			this.gbInfo.Text = "#boxDesc";
			this.gbInfo.Visible = infoVisible;

			this.pSelect = new System.Windows.Forms.Panel();
			this.pSelect.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pSelect.Location = new System.Drawing.Point(0, 0);
			this.pSelect.Name = "pSelect";
			this.pSelect.Size = new System.Drawing.Size(542, 256);
			this.pSelect.TabIndex = 3;



			this.pSelect.Controls.Add(this.lReserve);
			this.pSelect.Controls.Add(this.lSelected);
			this.pSelect.Controls.Add(this.lvReserve);
			this.pSelect.Controls.Add(this.bRemove);
			this.pSelect.Controls.Add(this.bAdd);
			this.pSelect.Controls.Add(this.lvSelected);


			// The fill panel is added before the bottom-docked info box, so the box claims its
			// strip first and the panel takes the remaining space.
			this.Controls.Add(this.pSelect);
			this.Controls.Add(this.gbInfo);

			initialized=true;
		}

		private void OnRemove(object sender, System.EventArgs e)
		{
			int count = lvSelected.SelectedIndices.Count;

			if(count!=0)
			{
				// This is the row to select after removal: the first row after the last removed
				// one. For rows 2,3,4 it is 4+1-3 = 2, and for rows 1 and 5 it is 5+1-2 = 4, the
				// row that was at 6.
				int startIdx = lvSelected.SelectedIndices[count-1] + (1 - count);
				if(startIdx < 0)
					startIdx=0;


				// Removes from the highest index down, so the lower selected indices, read live
				// from the view, still point at the same rows.
				for(int i=count-1; i>=0; i--)
					RemoveFromSelection(lvSelected.SelectedIndices[i]);

				// If startIdx lies past the end, the last remaining row is chosen; an empty list
				// leaves startIdx at -1, and nothing is selected.
				if(lvSelected.Items.Count <= startIdx)
					do
					{
						startIdx--;
					}
					while (lvSelected.Items.Count <= startIdx);

				if(startIdx >= 0)
					lvSelected.Items[startIdx].Selected=true;
			}
		}

		/// <summary>
		/// Entering a list refreshes the info text from that list's current selection.
		/// </summary>
		private void lvReserve_Enter(object sender, System.EventArgs e)
		{
			lvReserve_SelectedIndexChanged(sender, e);
		}

		private void lvReserve_Leave(object sender, System.EventArgs e)
		{
		}

		private void lvSelected_Enter(object sender, System.EventArgs e)
		{
			lvSelected_SelectedIndexChanged(sender, e);
		}

		private void lvSelected_Leave(object sender, System.EventArgs e)
		{
		}

	}

	// The other half of MultiSelectBox2: the reserve (MultiSelectReserveItem*) and selected
	// (MultiSelectSelectedItem*, reserveIndex = position in the reserve) lists.
	internal unsafe partial class MultiSelectBox2
	{
		private static string ItemName(MultiSelectReserveItem* item)
		{
			return new string(Module1.GetCString(&item->name));
		}

		// Adds an entry to the reserve list; returns its index.
		public int AddReserveItem(string name, int image, int tag)
		{
			// The memory comes raw from Module1.@new, so the name string must be constructed in
			// place before it is assigned.
			MultiSelectReserveItem* item = (MultiSelectReserveItem*)Module1.@new((uint)sizeof(MultiSelectReserveItem));
			Module1.ConstructString(&item->name);
			Module1.AssignString(&item->name, name);
			item->image = image;
			item->tag = tag;
			reserve.push_back((int)item);
			if (initialized)
				RefreshReserveView();
			// The returned index, size-1, is the value selected records later carry as
			// reserveIndex.
			return reserve.size() - 1;
		}

		private MultiSelectReserveItem* Reserve(int i)
		{
			return (MultiSelectReserveItem*)reserve[i];
		}

		private MultiSelectSelectedItem* Selected(int i)
		{
			return (MultiSelectSelectedItem*)selected[i];
		}

		// Tag of the reserve entry behind the i-th selected entry.
		public int GetSelectedTag(int i)
		{
			// Follows the selected record's reserveIndex back to its reserve record, so this
			// returns the tag that was given to AddReserveItem.
			return Reserve(Selected(i)->reserveIndex)->tag;
		}

		private bool IsSelected(int reserveIndex)
		{
			// Linear scan of the selection; RefreshReserveView calls it once for each reserve
			// entry.
			for (int i = 0; i < selected.size(); i++)
				if (Selected(i)->reserveIndex == reserveIndex)
					return true;
			return false;
		}

		private void RefreshReserveView()
		{
			lvReserve.BeginUpdate();
			lvReserve.Items.Clear();
			for (int i = 0; i < reserve.size(); i++)
			{
				// Picked entries are hidden only when removeFromReserve is on and duplicates are
				// off; with duplicates allowed, every entry stays pickable.
				if (removeFromReserve && !enableDuplicates && IsSelected(i))
					continue;
				ListViewItem lvi = new ListViewItem(ItemName(Reserve(i)), Reserve(i)->image);
				// Tag keeps the reserve index because hidden entries shift the row numbers. With
				// entry 1 picked out of 0,1,2, the rows are 0 and 2, and row 1 carries Tag 2.
				lvi.Tag = i;
				lvReserve.Items.Add(lvi);
			}
			lvReserve.EndUpdate();
		}

		public void AddToSelection(int reserveIndex)
		{
			// Builds the controls if needed, since a row is added to lvSelected below.
			if (!initialized)
				InitComponents();
			// No duplicate or limit check happens here; OnAdd applies those before calling.
			MultiSelectSelectedItem* item = (MultiSelectSelectedItem*)Module1.@new((uint)sizeof(MultiSelectSelectedItem));
			// Kind 0 marks a plain entry; owner and image are copied from the reserve record.
			item->kind = 0;
			item->reserveIndex = reserveIndex;
			item->owner = Reserve(reserveIndex)->tag;
			item->image = Reserve(reserveIndex)->image;
			selected.push_back((int)item);
			lvSelected.Items.Add(new ListViewItem(ItemName(Reserve(reserveIndex)), item->image));
			// Rebuilding the reserve view hides the entry just picked when removeFromReserve
			// applies.
			RefreshReserveView();
		}

		public void RemoveFromSelection(int pos)
		{
			// Frees the native record before erasing its slot. pos indexes both selected and
			// lvSelected, since rows are appended and removed in step.
			Module1.delete(Selected(pos));
			selected.erase(pos);
			if (initialized)
			{
				lvSelected.Items.RemoveAt(pos);
				RefreshReserveView();
			}
		}

		// Replaces the selection by copies of the entries of items.
		public void SetSelectedItems(std.SelectedItemBuffer items)
		{
			// Reserve indices are copied out first, so the input survives DeselectAll even when it
			// is the selected buffer itself, whose records DeselectAll frees.
			int[] indices = new int[items.size()];
			for (int i = 0; i < indices.Length; i++)
				indices[i] = ((MultiSelectSelectedItem*)items[i])->reserveIndex;
			DeselectAll();
			// Indices outside the current reserve are dropped, while duplicates and maxSelectCount
			// are not checked.
			foreach (int index in indices)
				if (index >= 0 && index < reserve.size())
					AddToSelection(index);
		}

		// Stores the current selection for Rollback.
		public void TakeSnapshot()
		{
			// Frees the records of the previous snapshot first. Each new entry is a by-value copy
			// owned by snapshot, so later removals from the selection do not touch it.
			for (int i = 0; i < snapshot.size(); i++)
				Module1.delete((void*)snapshot[i]);
			snapshot.clear();
			for (int i = 0; i < selected.size(); i++)
			{
				MultiSelectSelectedItem* copy = (MultiSelectSelectedItem*)Module1.@new((uint)sizeof(MultiSelectSelectedItem));
				*copy = *Selected(i);
				snapshot.push_back((int)copy);
			}
		}

		private void OnAdd(object sender, System.EventArgs e)
		{
			// Reserve indices are read from the row tags before any add, because each
			// AddToSelection clears and refills lvReserve along with its selection.
			int[] rows = new int[lvReserve.SelectedIndices.Count];
			for (int i = 0; i < rows.Length; i++)
				rows[i] = (int)lvReserve.Items[lvReserve.SelectedIndices[i]].Tag;
			foreach (int index in rows)
			{
				// With a limit of 3 and 2 entries already picked, only the first of several chosen
				// rows is added.
				if (maxSelectCount >= 0 && selected.size() >= maxSelectCount)
					break;
				if (enableDuplicates || !IsSelected(index))
					AddToSelection(index);
			}
		}

		// A unit entry (kind 1, UnitSelectSelectedItem) opens its deployment properties.
		private void OnProps(object sender, System.EventArgs e)
		{
			// Acts only when exactly one row is selected.
			if (lvSelected.SelectedIndices.Count != 1)
				return;
			int pos = lvSelected.SelectedIndices[0];
			// Only kind 1 records are edited; when the edit returns true, the info text is
			// refreshed.
			if (Selected(pos)->kind == 1 && Module1.EditUnitDeployment((UnitSelectSelectedItem*)Selected(pos)))
				lvSelected_SelectedIndexChanged(sender, e);
		}

		private void lvReserve_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Shows the name of the single selected row; with none or several selected, the text
			// is cleared.
			tbSimpleInfo.Text = lvReserve.SelectedIndices.Count == 1 ? lvReserve.SelectedItems[0].Text : "";
		}

		private void lvSelected_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			tbSimpleInfo.Text = lvSelected.SelectedIndices.Count == 1 ? lvSelected.SelectedItems[0].Text : "";
		}
	}
}
