/*
 * Dialog that lists every unit placed on the open map and edits them through editor actions. The
 * list is built from the native unit array in array order, so the edit and remove handlers use a
 * list index directly as an index into that array. Removals go through erase actions and naming
 * goes through property changes on copies, both handed to the editor. After each change the list
 * is updated or rebuilt to match the array. The form's layout is restored when the list is set up
 * and saved when the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Logic.Extention;
using Native;

namespace MapEditor2
{
	/// <summary>
	/// Здесь мы редактируем список юнитов на карте.
	/// </summary>
	unsafe public partial class UnitsF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pButtons;
		private System.Windows.Forms.Button bClose;
		/// <summary>
		/// One item per unit, in the order of the native unit array.
		/// </summary>
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.Button bOpen;
		private System.Windows.Forms.Button bRemove;
		private System.Windows.Forms.Button bRemoveAll;
		private System.Windows.Forms.Button bAutoNames;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UnitsF()
		{
			InitializeComponent();
			SetUpUnitList();
			Localization.EditorLocManager.Get.LocalizeForm(this, null);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UnitsF));
			this.pButtons = new System.Windows.Forms.Panel();
			this.bAutoNames = new System.Windows.Forms.Button();
			this.bRemoveAll = new System.Windows.Forms.Button();
			this.bRemove = new System.Windows.Forms.Button();
			this.bOpen = new System.Windows.Forms.Button();
			this.bClose = new System.Windows.Forms.Button();
			this.lv = new System.Windows.Forms.ListView();
			this.pButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pButtons
			// 
			this.pButtons.Controls.Add(this.bAutoNames);
			this.pButtons.Controls.Add(this.bRemoveAll);
			this.pButtons.Controls.Add(this.bRemove);
			this.pButtons.Controls.Add(this.bOpen);
			this.pButtons.Controls.Add(this.bClose);
			this.pButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pButtons.Location = new System.Drawing.Point(0, 328);
			this.pButtons.Name = "pButtons";
			this.pButtons.Size = new System.Drawing.Size(442, 40);
			this.pButtons.TabIndex = 0;
			// 
			// bAutoNames
			// 
			this.bAutoNames.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bAutoNames.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bAutoNames.Location = new System.Drawing.Point(190, 10);
			this.bAutoNames.Name = "bAutoNames";
			this.bAutoNames.TabIndex = 4;
			this.bAutoNames.Text = "#unitAuthoName";
			this.bAutoNames.Click += new System.EventHandler(this.OnAutoNames);
			// 
			// bRemoveAll
			// 
			this.bRemoveAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bRemoveAll.Location = new System.Drawing.Point(10, 10);
			this.bRemoveAll.Name = "bRemoveAll";
			this.bRemoveAll.Size = new System.Drawing.Size(85, 23);
			this.bRemoveAll.TabIndex = 3;
			this.bRemoveAll.Text = "#unitDeleteAll";
			this.bRemoveAll.Click += new System.EventHandler(this.OnRemoveAll);
			// 
			// bRemove
			// 
			this.bRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bRemove.Location = new System.Drawing.Point(105, 10);
			this.bRemove.Name = "bRemove";
			this.bRemove.TabIndex = 2;
			this.bRemove.Text = "#edDelete";
			this.bRemove.Click += new System.EventHandler(this.OnRemove);
			// 
			// bOpen
			// 
			this.bOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bOpen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bOpen.Location = new System.Drawing.Point(275, 10);
			this.bOpen.Name = "bOpen";
			this.bOpen.TabIndex = 1;
			this.bOpen.Text = "#edProperties";
			this.bOpen.Click += new System.EventHandler(this.OnEdit);
			// 
			// bClose
			// 
			this.bClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bClose.Location = new System.Drawing.Point(360, 10);
			this.bClose.Name = "bClose";
			this.bClose.TabIndex = 0;
			this.bClose.Text = "#edClose";
			// 
			// lv
			// 
			this.lv.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lv.GridLines = true;
			this.lv.HideSelection = false;
			this.lv.HoverSelection = true;
			this.lv.Location = new System.Drawing.Point(0, 0);
			this.lv.MultiSelect = false;
			this.lv.Name = "lv";
			this.lv.Size = new System.Drawing.Size(442, 328);
			this.lv.TabIndex = 1;
			this.lv.View = System.Windows.Forms.View.List;
			this.lv.DoubleClick += new System.EventHandler(this.OnEdit);
			// 
			// UnitsF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bClose;
			this.ClientSize = new System.Drawing.Size(442, 368);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.pButtons);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(450, 395);
			this.Name = "UnitsF";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "#unitCaption";
			this.Closed += new System.EventHandler(this.OnClosed);
			this.pButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Показать диалог и заполнить список
		/// </summary>
		public static void ShowUnits(Form parent)
		{
			// The dialog is owned by the parent and disposed explicitly once the modal dialog
			// returns.
			UnitsF t = new UnitsF();
			t.Owner = parent;
			if (parent!=null)
				parent.AddOwnedForm(t);
			t.ShowDialog();
			t.Dispose();
		}

		#region Init and events
		private void SetUpUnitList()
		{
			// The image lists are set before the list is built, because items refer to images by
			// index.
			lv.SmallImageList = DocResourceRepository.Get.GetSmallImages();
			lv.LargeImageList = DocResourceRepository.Get.GetBigImages();

			BuildUnitList();
			MapEditor.Get.UserCfg.LoadForm(this);
		}

		private void OnEdit(object sender, System.EventArgs e)
		{
			if (lv.SelectedIndices.Count!=0)
			{
				// MultiSelect is off, so the first selected index is the only one, and it equals
				// the unit's position in the array.
				int index = lv.SelectedIndices[0];
				UnitList* units = NativeModule.GetPlayerState(NativeModule.GetMapDocument());
				GameUnitInfo* info = units->First + index;

				// When the properties dialog returns true, the item text is refreshed using the
				// remote name if it is set and the local name otherwise.
				if (PropertiesF.ShowUnitProperties(NativeModule.GetUnitData(info), 245))
				{
					string name;
					NativeString* shownName;

					if (NativeModule.IsEmpty(&info->unitData.commonData.dataName.remote))
						shownName = &info->unitData.commonData.dataName.local;
					else
						shownName = &info->unitData.commonData.dataName.remote;

					name = new string (NativeModule.CStr(shownName));
					lv.Items[index].Text = name;
				};
			}
		}

		private void OnRemove(object sender, System.EventArgs e)
		{
			if (lv.SelectedIndices.Count != 0)
			{
				int index = lv.SelectedIndices[0];
				UnitList* units = NativeModule.GetPlayerState(NativeModule.GetMapDocument());
				// The action is built in native memory. If its constructor throws, the finally
				// block frees that memory.
				ActionEraseUnit *memory = (ActionEraseUnit*)NativeModule.Allocate((uint)sizeof(ActionEraseUnit));
				ActionEraseUnit *action = null;
				bool constructed = false;
				try
				{
					if (memory != null)
					{
						GameUnitInfo *info = units->First + index;
						action = NativeModule.ConstructActionEraseUnit(memory, NativeModule.GetUnitData(info));
					}
					constructed = true;
				}
				finally
				{
					if (!constructed)
						NativeModule.Free(memory);
				}
				MapEditor.Get.AddAndExecuteAction((EditorAction*)action);

				// The list item is removed directly to mirror the erased unit, without rebuilding
				// the list.
				lv.Items.RemoveAt(index);

				// Selection moves to the item that took the removed one's place, or to the new
				// last item. Removing index 2 of 3 items selects index 1; removing the only item
				// leaves -1 and selects nothing.
				if (index >= lv.Items.Count)
					index = lv.Items.Count-1;

				if (index>=0)
				{
					lv.Items[index].Selected = true;
					lv.Refresh();
				};
			}
		}

		// Number of units in the map's unit list.
		private static int UnitCount(UnitList* units)
		{
			// The distance from _Myfirst to _Mylast divided by sizeof(GameUnitInfo). A zero
			// _Myfirst counts as no units.
			return units->_Myfirst == 0 ? 0 : (units->_Mylast - units->_Myfirst) / sizeof(GameUnitInfo);
		}

		// Shown name of a unit: the remote (localized) name when set, else the local one.
		private static string UnitName(GameUnitInfo* info)
		{
			NativeString* shownName = &info->unitData.commonData.dataName.remote;
			if (NativeModule.IsEmpty(shownName))
				shownName = &info->unitData.commonData.dataName.local;
			return new string(NativeModule.CStr(shownName));
		}

		/// <summary>
		/// One row per unit of the map, in the order of the native unit array.
		/// </summary>
		private void BuildUnitList()
		{
			UnitList* units = NativeModule.GetPlayerState(NativeModule.GetMapDocument());
			int count = UnitCount(units);
			lv.BeginUpdate();
			lv.Items.Clear();
			for (int i = 0; i < count; i++)
			{
				GameUnitInfo* info = units->First + i;
				// Units whose type has no resource get image index -1, so no icon is shown.
				DocResource_Unit* res = MapEditor.Get.GetUnitsResources()->findResource(&info->common.type);
				lv.Items.Add(new ListViewItem(UnitName(info), res != null ? res->ImageIndex : -1));
			}
			lv.EndUpdate();
		}

		/// <summary>
		/// Gives every unit without a name one made of its type and a number not used yet
		/// (type_1, type_2 ...); each change is an undoable property change.
		/// </summary>
		private void OnAutoNames(object sender, System.EventArgs e)
		{
			UnitList* units = NativeModule.GetPlayerState(NativeModule.GetMapDocument());
			// Collects every current local name, empty ones included, so generated names never
			// repeat an existing one.
			System.Collections.Generic.HashSet<string> used = new System.Collections.Generic.HashSet<string>();
			for (int i = 0; i < UnitCount(units); i++)
				used.Add(new string(NativeModule.CStr(&(units->First + i)->unitData.commonData.dataName.local)));
			for (int i = 0; i < UnitCount(units); i++)
			{
				// The list is re-read on each pass, so the pointer reflects the list after the
				// previous ChangeProperties. The loop bound is also re-evaluated on each pass.
				units = NativeModule.GetPlayerState(NativeModule.GetMapDocument());
				GameUnitInfo* info = units->First + i;
				if (!NativeModule.IsEmpty(&info->unitData.commonData.dataName.local))
					continue;
				string type = new string(NativeModule.CStr(&info->common.type));
				int n = 1;
				// Finds the smallest free number for each type. With tank_1 taken and two unnamed
				// tanks, they become tank_2 and tank_3, because each new name joins used at once.
				while (used.Contains(type + "_" + n))
					n++;
				used.Add(type + "_" + n);
				// A copy of the unit is allocated, copy-constructed, renamed and passed to
				// ChangeProperties, then destroyed and freed here.
				EditorUnitInfo* copy = (EditorUnitInfo*)Module1.CopyConstructUnit((CommonUnitInfo*)NativeModule.Allocate((uint)sizeof(EditorUnitInfo)), &info->common);
				Module1.AssignString(&copy->commonData.dataName.local, type + "_" + n);
				MapEditor.Get.ChangeProperties(copy);
				Module1.DestroyUnit(&copy->common);
				NativeModule.Free(copy);
			}
			// The list is rebuilt to show the new names.
			BuildUnitList();
		}

		/// <summary>
		/// Removes every unit of the map (after a confirmation), each as an undoable action.
		/// </summary>
		private void OnRemoveAll(object sender, System.EventArgs e)
		{
			// An empty list returns at once without asking.
			if (lv.Items.Count == 0 || MessageBox.Show(this, Localization.EditorLocManager.Get.LocalizeEditorUI("#unitDeleteAllConfirm"),
				Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			UnitList* units = NativeModule.GetPlayerState(NativeModule.GetMapDocument());
			// Each pass erases the last unit and recounts. last starts at count + 1 so the first
			// pass always runs. The loop ends at zero, or when an erase does not shrink the list.
			// With 3 units it erases indices 2, 1 and 0.
			for (int count = UnitCount(units), last = count + 1; count > 0 && count < last; last = count, count = UnitCount(units))
			{
				ActionEraseUnit* action = (ActionEraseUnit*)NativeModule.Allocate((uint)sizeof(ActionEraseUnit));
				action = NativeModule.ConstructActionEraseUnit(action, NativeModule.GetUnitData(units->First + (count - 1)));
				MapEditor.Get.AddAndExecuteAction((EditorAction*)action);
				// The list is fetched again after each action, before the next count.
				units = NativeModule.GetPlayerState(NativeModule.GetMapDocument());
			}
			BuildUnitList();
		}

		private void OnClosed(object sender, System.EventArgs e)
		{
			// Pairs with LoadForm in SetUpUnitList so the layout persists between openings.
			MapEditor.Get.UserCfg.SaveForm(this);
		}
		#endregion
	}
}
