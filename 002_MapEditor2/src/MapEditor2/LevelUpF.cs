/*
 * Runs a modal level-up walk for one unit. ShowLevelUp hands in a native level table and the
 * unit's starting perks, and GoToLevel then rebuilds the screen for curLevel. The screen shows the
 * owned list (starting perks plus addedPerks) and the offers that UpgradeInfo.PerkRequest returns
 * for the next level, on up to three buttons. OnNext appends the selected offer to addedPerks and
 * OnPrev removes the last one, each followed by GoToLevel. Perks and spells share one ImageList,
 * with perk images first and spell images shifted by perksCount.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Native;

namespace MapEditor2
{
	public unsafe partial class LevelUpF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pButtons;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox gbSelect;
		private System.Windows.Forms.Panel pLevel;
		private System.Windows.Forms.Button bClose;
		private System.Windows.Forms.Button bBack;
		private System.Windows.Forms.Button bSel1;
		private System.Windows.Forms.Label lLevel;
		private System.Windows.Forms.TextBox tbLevel;
		private System.Windows.Forms.GroupBox gbPerks;
		private System.Windows.Forms.ListView lvUnitPerks;
		private System.Windows.Forms.Button bNext;
		/// <summary>
		/// Level table of the unit, set by ShowLevelUp before GoToLevel runs; its size is the last
		/// level that can be reached.
		/// </summary>
		private unsafe std.LevelList* m;
		/// <summary>
		/// Native lists allocated in CreatePerkListsAndImages; selPerks is freed and replaced on every level change.
		/// </summary>
		private unsafe StringVector* havePerks;
		/// <summary>
		/// Offers picked so far, one per level passed: OnNext appends and OnPrev erases the last,
		/// so its size equals curLevel.
		/// </summary>
		private unsafe StringVector* addedPerks;
		/// <summary>
		/// Number of levels already taken; the offers on screen are for level curLevel+1.
		/// </summary>
		private Int32 curLevel;
		private System.Windows.Forms.ImageList allImgs;
		/// <summary>
		/// Count of perk images at the front of allImgs; spell image numbers are shifted by this
		/// amount.
		/// </summary>
		private int perksCount;
		private System.Windows.Forms.GroupBox gbDesc;
		private System.Windows.Forms.TextBox tbDesc;
		private unsafe StringVector* selPerks;
		private System.Windows.Forms.Button bSel2;
		private System.Windows.Forms.Button bSel3;
		private System.Windows.Forms.Label lSel1;
		private System.Windows.Forms.Label lSel3;
		private System.Windows.Forms.Label lSel2;
		/// <summary>
		/// Index into selPerks of the highlighted offer, or -1 when none is chosen; OnNext does
		/// nothing without a valid index.
		/// </summary>
		private int selIdx;

		public LevelUpF ()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			// Must follow InitializeComponent because it fills allImgs and sets bNext.
			this.CreatePerkListsAndImages();

			Localization.EditorLocManager.Get.LocalizeForm(this, null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LevelUpF));
			this.pButtons = new System.Windows.Forms.Panel();
			this.bNext = new System.Windows.Forms.Button();
			this.bBack = new System.Windows.Forms.Button();
			this.bClose = new System.Windows.Forms.Button();
			this.gbSelect = new System.Windows.Forms.GroupBox();
			this.lSel3 = new System.Windows.Forms.Label();
			this.lSel2 = new System.Windows.Forms.Label();
			this.lSel1 = new System.Windows.Forms.Label();
			this.bSel3 = new System.Windows.Forms.Button();
			this.allImgs = new System.Windows.Forms.ImageList(this.components);
			this.bSel2 = new System.Windows.Forms.Button();
			this.bSel1 = new System.Windows.Forms.Button();
			this.pLevel = new System.Windows.Forms.Panel();
			this.tbLevel = new System.Windows.Forms.TextBox();
			this.lLevel = new System.Windows.Forms.Label();
			this.gbPerks = new System.Windows.Forms.GroupBox();
			this.lvUnitPerks = new System.Windows.Forms.ListView();
			this.gbDesc = new System.Windows.Forms.GroupBox();
			this.tbDesc = new System.Windows.Forms.TextBox();
			this.pButtons.SuspendLayout();
			this.gbSelect.SuspendLayout();
			this.pLevel.SuspendLayout();
			this.gbPerks.SuspendLayout();
			this.gbDesc.SuspendLayout();
			this.SuspendLayout();
			// 
			// pButtons
			// 
			this.pButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.bNext,
																				   this.bBack,
																				   this.bClose});
			this.pButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pButtons.Location = new System.Drawing.Point(0, 363);
			this.pButtons.Name = "pButtons";
			this.pButtons.Size = new System.Drawing.Size(477, 45);
			this.pButtons.TabIndex = 0;
			// 
			// bNext
			// 
			this.bNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bNext.Location = new System.Drawing.Point(305, 10);
			this.bNext.Name = "bNext";
			this.bNext.TabIndex = 2;
			this.bNext.Text = "#edNext >>";
			this.bNext.Click += new System.EventHandler(this.OnNext);
			// 
			// bBack
			// 
			this.bBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bBack.Location = new System.Drawing.Point(10, 10);
			this.bBack.Name = "bBack";
			this.bBack.TabIndex = 1;
			this.bBack.Text = " << #edBack";
			this.bBack.Click += new System.EventHandler(this.OnPrev);
			// 
			// bClose
			// 
			this.bClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bClose.Location = new System.Drawing.Point(395, 10);
			this.bClose.Name = "bClose";
			this.bClose.TabIndex = 0;
			this.bClose.Text = "#edOk";
			// 
			// gbSelect
			// 
			this.gbSelect.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.lSel3,
																				   this.lSel2,
																				   this.lSel1,
																				   this.bSel3,
																				   this.bSel2,
																				   this.bSel1});
			this.gbSelect.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbSelect.Location = new System.Drawing.Point(0, 163);
			this.gbSelect.Name = "gbSelect";
			this.gbSelect.Size = new System.Drawing.Size(477, 100);
			this.gbSelect.TabIndex = 1;
			this.gbSelect.TabStop = false;
			this.gbSelect.Text = "#lvlLelveUpInfo";
			// 
			// lSel3
			// 
			this.lSel3.Location = new System.Drawing.Point(345, 80);
			this.lSel3.Name = "lSel3";
			this.lSel3.Size = new System.Drawing.Size(125, 15);
			this.lSel3.TabIndex = 5;
			this.lSel3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lSel2
			// 
			this.lSel2.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lSel2.Location = new System.Drawing.Point(176, 80);
			this.lSel2.Name = "lSel2";
			this.lSel2.Size = new System.Drawing.Size(125, 15);
			this.lSel2.TabIndex = 4;
			this.lSel2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lSel1
			// 
			this.lSel1.Location = new System.Drawing.Point(5, 80);
			this.lSel1.Name = "lSel1";
			this.lSel1.Size = new System.Drawing.Size(125, 15);
			this.lSel1.TabIndex = 3;
			this.lSel1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// bSel3
			// 
			this.bSel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bSel3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.bSel3.ImageList = this.allImgs;
			this.bSel3.Location = new System.Drawing.Point(380, 25);
			this.bSel3.Name = "bSel3";
			this.bSel3.Size = new System.Drawing.Size(52, 52);
			this.bSel3.TabIndex = 2;
			this.bSel3.Click += new System.EventHandler(this.OnSel3);
			// 
			// allImgs
			// 
			this.allImgs.ImageSize = new System.Drawing.Size(48, 48);
			this.allImgs.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// bSel2
			// 
			this.bSel2.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.bSel2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.bSel2.ImageList = this.allImgs;
			this.bSel2.Location = new System.Drawing.Point(210, 25);
			this.bSel2.Name = "bSel2";
			this.bSel2.Size = new System.Drawing.Size(52, 52);
			this.bSel2.TabIndex = 1;
			this.bSel2.Click += new System.EventHandler(this.OnSel2);
			// 
			// bSel1
			// 
			this.bSel1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.bSel1.ImageList = this.allImgs;
			this.bSel1.Location = new System.Drawing.Point(35, 25);
			this.bSel1.Name = "bSel1";
			this.bSel1.Size = new System.Drawing.Size(52, 52);
			this.bSel1.TabIndex = 0;
			this.bSel1.Click += new System.EventHandler(this.OnSel1);
			// 
			// pLevel
			// 
			this.pLevel.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tbLevel,
																				 this.lLevel});
			this.pLevel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pLevel.Location = new System.Drawing.Point(0, 118);
			this.pLevel.Name = "pLevel";
			this.pLevel.Size = new System.Drawing.Size(477, 45);
			this.pLevel.TabIndex = 2;
			// 
			// tbLevel
			// 
			this.tbLevel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbLevel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbLevel.Location = new System.Drawing.Point(160, 10);
			this.tbLevel.Name = "tbLevel";
			this.tbLevel.ReadOnly = true;
			this.tbLevel.Size = new System.Drawing.Size(305, 20);
			this.tbLevel.TabIndex = 1;
			this.tbLevel.Text = "0";
			// 
			// lLevel
			// 
			this.lLevel.AutoSize = true;
			this.lLevel.Location = new System.Drawing.Point(15, 13);
			this.lLevel.Name = "lLevel";
			this.lLevel.Size = new System.Drawing.Size(96, 16);
			this.lLevel.TabIndex = 0;
			this.lLevel.Text = "#lvlCurrent";
			// 
			// gbPerks
			// 
			this.gbPerks.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.lvUnitPerks});
			this.gbPerks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbPerks.Location = new System.Drawing.Point(0, 0);
			this.gbPerks.Name = "gbPerks";
			this.gbPerks.Size = new System.Drawing.Size(477, 118);
			this.gbPerks.TabIndex = 3;
			this.gbPerks.TabStop = false;
			this.gbPerks.Text = "#lvlUnitInfo";
			// 
			// lvUnitPerks
			// 
			this.lvUnitPerks.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvUnitPerks.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvUnitPerks.LargeImageList = this.allImgs;
			this.lvUnitPerks.Location = new System.Drawing.Point(3, 16);
			this.lvUnitPerks.Name = "lvUnitPerks";
			this.lvUnitPerks.Size = new System.Drawing.Size(471, 99);
			this.lvUnitPerks.SmallImageList = this.allImgs;
			this.lvUnitPerks.StateImageList = this.allImgs;
			this.lvUnitPerks.TabIndex = 0;
			this.lvUnitPerks.DoubleClick += new System.EventHandler(this.OnPerkDesc);
			// 
			// gbDesc
			// 
			this.gbDesc.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tbDesc});
			this.gbDesc.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbDesc.Location = new System.Drawing.Point(0, 263);
			this.gbDesc.Name = "gbDesc";
			this.gbDesc.Size = new System.Drawing.Size(477, 100);
			this.gbDesc.TabIndex = 4;
			this.gbDesc.TabStop = false;
			this.gbDesc.Text = "#lvlPerkInfo";
			// 
			// tbDesc
			// 
			this.tbDesc.BackColor = System.Drawing.SystemColors.Window;
			this.tbDesc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbDesc.Location = new System.Drawing.Point(3, 16);
			this.tbDesc.Multiline = true;
			this.tbDesc.Name = "tbDesc";
			this.tbDesc.ReadOnly = true;
			this.tbDesc.Size = new System.Drawing.Size(471, 81);
			this.tbDesc.TabIndex = 0;
			this.tbDesc.Text = "";
			// 
			// LevelUpF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bClose;
			this.ClientSize = new System.Drawing.Size(477, 408);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gbPerks,
																		  this.pLevel,
																		  this.gbSelect,
																		  this.gbDesc,
																		  this.pButtons});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 400);
			this.Name = "LevelUpF";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "#lvlCaption";
			this.Closed += new System.EventHandler(this.OnClosed);
			this.pButtons.ResumeLayout(false);
			this.gbSelect.ResumeLayout(false);
			this.pLevel.ResumeLayout(false);
			this.gbPerks.ResumeLayout(false);
			this.gbDesc.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private unsafe void CreatePerkListsAndImages()
		{
			// Restores the saved window layout.
			MapEditor.Get.UserCfg.LoadForm(this);
			curLevel = 0;

			// Each list is raw native memory set to an empty vector, with all three pointers null.
			this.havePerks = (StringVector*)Module1.@new((uint)sizeof(StringVector));
			if( this.havePerks != null)
			{
				this.havePerks->_First = null;
				this.havePerks->_Last = null;
				this.havePerks->_End = null;
			}

			this.addedPerks = (StringVector*)Module1.@new((uint)sizeof(StringVector));
			if( this.addedPerks != null)
			{
				this.addedPerks->_First = null;
				this.addedPerks->_Last = null;
				this.addedPerks->_End = null;
			}

			this.selPerks = (StringVector*)Module1.@new((uint)sizeof(StringVector));
			if( this.selPerks != null)
			{
				this.selPerks->_First = null;
				this.selPerks->_Last = null;
				this.selPerks->_End = null;
			}
			
			// Perk images go first so their indices match perk image numbers; spell images follow,
			// e.g. with 10 perk images, spell image 3 lands at index 13.
			perksCount = PerkList.Get.GetBigImages().Images.Count;
			for( int i = 0; i < perksCount; ++i )
				allImgs.Images.Add( PerkList.Get.GetBigImages().Images[i] );

			int spellCount = SpellList.Get.GetBigImages().Images.Count;
			for( int i = 0; i < spellCount; ++i )
				allImgs.Images.Add( SpellList.Get.GetBigImages().Images[i] );


			// Nothing is selected yet; GoToLevel preselects the first offer when there is one.
			selIdx = -1;
			bNext.Enabled = false;
			
		}

		private unsafe void UpdatePerkDesc()
		{
			// Guards against no selection or an index beyond the current offers; any failed lookup
			// falls through to clearing the text.
			if( selIdx >= 0 && (UInt32)selIdx < selPerks->size() )
			{
				bNext.Enabled = true;
				// A name is looked up as a perk first and only then as a spell.
				int idx = PerkList.Get.FindByName( selPerks->_First + selIdx );
				if( idx >= 0 )
				{
					PerkInfo* pi = PerkList.Get.GetInfo( idx );
					tbDesc.Text = new string( Module1.GetCString((NativeString*)((byte*)pi + 56)) );
					return;
				}
				else
				{
					idx = SpellList.Get.FindByName( selPerks->_First + selIdx );
					if( idx >= 0 )
					{
						SpellInfo* si = SpellList.Get.GetInfo( idx );
						tbDesc.Text = new string( Module1.GetCString((NativeString*)((byte*)si + 56)) );
						return;
					}
				}
			}
			tbDesc.Text = "";
		}

		/// <summary>
		/// Sets one selection button's image and caption from an offered name: perk first, then
		/// spell with the image shifted by perksCount, otherwise no image and the raw name. The
		/// caption is the localized name unless it is empty, in which case the string at the start
		/// of the record is used.
		/// </summary>
		private unsafe void UpdateButton( Button btn, Label l, NativeString* perk )
		{
			int idx = PerkList.Get.FindByName( perk );
			if( idx >= 0 )
			{
				PerkInfo* pi = PerkList.Get.GetInfo( idx );
				btn.ImageIndex = *(int*)((byte*)pi + 84);
				NativeString* locName = (NativeString*)((byte*)pi + 28);
				l.Text = new string( Module1.GetCString( Module1.IsEmpty(locName) ? (NativeString*)pi : locName ) );
			}
			else
			{
				idx = SpellList.Get.FindByName( perk );
				if( idx >= 0 )
				{
					SpellInfo* spell = SpellList.Get.GetInfo( idx );
					btn.ImageIndex = perksCount + *(int*)((byte*)spell + 84);
					NativeString* locName = (NativeString*)((byte*)spell + 28);
					l.Text = new string( Module1.GetCString( Module1.IsEmpty(locName) ? (NativeString*)spell : locName ) );
				}
				else
				{
					btn.ImageIndex = -1;
					l.Text = new string( Module1.GetCString(perk) );
				}
			}
		}

		/// <summary>
		/// Rebuilds the screen for curLevel: refreshes the owned list, frees the previous offers,
		/// asks PerkRequest for the next level's offers given the owned perks, and shows one button
		/// and label per offer, up to three.
		/// </summary>
		private unsafe void GoToLevel()
		{
			this.tbLevel.Text = string.Format("{0}", curLevel);
			this.UpdateHavePerks();

			this.selIdx = -1;

			// Old offers are freed first; selPerks stays null when no further level exists, which
			// OnNext checks.
			if( selPerks != null )
			{
				Module1.FreeEntries28( selPerks );
				Module1.delete( selPerks );
				selPerks = null;
			}
			int count = 0;
			// When curLevel equals the table size, count stays 0, so all buttons hide and Next
			// stays disabled.
			if( curLevel < m->size() )
			{
				// The target level is curLevel+1, e.g. with 2 levels taken it asks for level 3.
				selPerks = UpgradeInfo.Get.PerkRequest( m, havePerks, curLevel+1 );
				if( selPerks != null )
				{
					count = (int)selPerks->size();
					if( count != 0 )
					{
						this.UpdateButton( this.bSel1, this.lSel1, this.selPerks->_First );
						if( count > 1 )
						{
							this.UpdateButton( this.bSel2, this.lSel2, this.selPerks->_First + 1 );
							if( count > 2 )
								this.UpdateButton( this.bSel3, this.lSel3, this.selPerks->_First + 2 );
						}
					}
				}
			}

			this.bSel1.Visible = ( count > 0 );
			this.bSel2.Visible = ( count > 1 );
			this.bSel3.Visible = ( count > 2 );
			this.lSel1.Visible = ( count > 0 );
			this.lSel2.Visible = ( count > 1 );
			this.lSel3.Visible = ( count > 2 );

			this.bNext.Enabled = false;
			// Back is only possible after at least one level has been taken.
			this.bBack.Enabled = curLevel > 0;
			this.tbDesc.Text = "";
			// Preselects the first offer, which fills the description and enables Next.
			if( count > 0 )
				this.OnSel1( null, null );
		}

		/// <summary>
		/// The three selection handlers differ only in the index they set.
		/// </summary>
		private void OnSel1(object sender, System.EventArgs e)
		{
			selIdx = 0;
			this.UpdatePerkDesc();
			bNext.Enabled = true;
		}

		private void OnSel2(object sender, System.EventArgs e)
		{
			selIdx = 1;
			this.UpdatePerkDesc();
			bNext.Enabled = true;
		}


		private void OnSel3(object sender, System.EventArgs e)
		{
			selIdx = 2;
			this.UpdatePerkDesc();
			bNext.Enabled = true;
		}

		/// <summary>
		/// Pairs with LoadForm in CreatePerkListsAndImages so the window layout is kept between uses.
		/// </summary>
		private void OnClosed(object sender, System.EventArgs e)
		{
			MapEditor.Get.UserCfg.SaveForm(this);
		}
	}


	public unsafe partial class LevelUpF
	{
		// Perks the unit has before the first level-up (not owned).
		private StringVector* unitPerks;

		/// <summary>
		/// Walks through the level-up table m of a unit that starts with the perks unitPerks: at
		/// each level the user picks one of the offered perks or spells.
		/// </summary>
		public static void ShowLevelUp(std.LevelList* m, StringVector* unitPerks, Form owner)
		{
			if (m == null)
				return;
			// The form is disposed when the dialog closes; m is only read.
			using (LevelUpF f = new LevelUpF())
			{
				f.m = m;
				f.unitPerks = unitPerks;
				// Must come after the assignments because it reads m and unitPerks.
				f.GoToLevel();
				f.ShowDialog(owner);
			}
		}

		// havePerks = the unit's perks + the ones picked on the levels so far; shown in lvUnitPerks.
		private void UpdateHavePerks()
		{
			// havePerks is rebuilt from scratch each time: the starting perks, then the picks in
			// level order.
			Module1.FreeEntries28(havePerks);
			// A null unitPerks is treated as a unit with no starting perks.
			for (uint i = 0; unitPerks != null && i < unitPerks->size(); i++)
				Module1.StringVector_push_back(havePerks, unitPerks->_First + i);
			for (uint i = 0; i < addedPerks->size(); i++)
				Module1.StringVector_push_back(havePerks, addedPerks->_First + i);

			lvUnitPerks.BeginUpdate();
			lvUnitPerks.Items.Clear();
			for (uint i = 0; i < havePerks->size(); i++)
			{
				NativeString* perk = havePerks->_First + i;
				int idx = PerkList.Get.FindByName(perk);
				int image = -1;
				NativeString* name = perk;
				if (idx >= 0)
				{
					PerkInfo* pi = PerkList.Get.GetInfo(idx);
					image = pi->image;
					if (!Module1.IsEmpty(&pi->locName))
						name = &pi->locName;
				}
				else if ((idx = SpellList.Get.FindByName(perk)) >= 0)
				{
					SpellInfo* si = SpellList.Get.GetInfo(idx);
					// Spell images sit after the perk images; a negative image means no icon.
					image = si->image < 0 ? -1 : perksCount + si->image;
					if (!Module1.IsEmpty(&si->locName))
						name = &si->locName;
				}
				// The item text is the localized name when present, while Tag keeps the internal
				// name for OnPerkDesc.
				ListViewItem item = new ListViewItem(new string(Module1.GetCString(name)), image);
				item.Tag = new string(Module1.GetCString(perk));
				lvUnitPerks.Items.Add(item);
			}
			lvUnitPerks.EndUpdate();
		}

		// Takes the chosen entry and goes to the next level.
		private void OnNext(object sender, System.EventArgs e)
		{
			// Ignores the click when no valid offer is selected, e.g. at the last level.
			if (selPerks == null || selIdx < 0 || (uint)selIdx >= selPerks->size())
				return;
			Module1.StringVector_push_back(addedPerks, selPerks->_First + selIdx);
			curLevel++;
			GoToLevel();
		}

		// Back one level, dropping the entry picked there.
		private void OnPrev(object sender, System.EventArgs e)
		{
			if (curLevel <= 0)
				return;
			curLevel--;
			// Drops the pick made on the level being returned to, so the size of addedPerks again
			// equals curLevel.
			Module1.StringVector_erase(addedPerks, (int)addedPerks->size() - 1);
			GoToLevel();
		}

		// Description of the perk or spell double-clicked in the unit's list.
		private void OnPerkDesc(object sender, System.EventArgs e)
		{
			if (lvUnitPerks.SelectedItems.Count == 0)
				return;
			string name = (string)lvUnitPerks.SelectedItems[0].Tag;
			// Names not found as perks are tried as spells.
			if (!PerkDescF.ShowPerk(name, this))
				SpellInfoF.ShowSpell(name, this);
		}
	}
}
