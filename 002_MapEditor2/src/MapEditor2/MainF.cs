/*
 * Wires the main window to the map view and to the `MapEditor` singleton. It routes menu, mouse
 * and context-menu actions to them. Start-up runs in two steps: `SetUpMainWindow` hooks the map
 * control's mouse events and subscribes to the editor's notifications, and `FinishStartup` calls
 * each change handler once with the editor's current values. Mouse handling shares the `msPos`,
 * `msHex`, button and scroll fields. A left drag feeds the current tool hex by hex. A right drag
 * scrolls the panel, while a right click without a drag opens the context menu for `msHex`. Every
 * context-menu action then works on that same hex. File actions that would discard the map ask
 * `MapEditor.CheckSave` first and stop when it returns 2.
 */
namespace MapEditor2
{
    using Base;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    // The main window's other half: start-up, menu handlers, map mouse and context menu handlers.
    internal partial class MainF
    {
        /// <summary>
        /// Last map hex pressed or moved over; the info panel, the context menu and every
        /// context-menu action read this hex.
        /// </summary>
        private Index msHex;

        private unsafe void SetUpMainWindow()
        {
            // The document pointer is cached here and used by the caption, unit counts and
            // settlement and location lookups below.
            this.document = Module1.GetMapDocument();
            this.autoRestore = new DotNetLib.FormRestore(this);
            this.BuildToolbar();

            // Init runs before GetDrawControl, so the control hooked below is the initialised one.
            MapView.Get.Init();
            Draw2D.FastDrawControl map = MapView.Get.GetDrawControl();
            map.MouseDown += new MouseEventHandler(this.MapMouseDown);
            map.MouseMove += new MouseEventHandler(this.MapMouseMove);
            map.MouseUp += new MouseEventHandler(this.MapMouseUp);
            this.pMain.Controls.Add(map);

            MapEditor e = MapEditor.Get;
            e.OnAppClose += new NotifyEvent(this.OnAppClose);
            e.OnNewMap += new NotifyEvent(this.OnNewMap);
            e.OnMapLoaded += new NotifyEvent(this.OnMapLoaded);
            e.OnMapSaved += new NotifyEvent(this.OnMapSaved);
            e.OnModifiedChanged += new NotifyEvent(this.OnModifiedChanged);
            e.OnNeedRebuildChanged += new NotifyEvent(this.OnNeedRebuildChanged);
            e.OnUndoChanged += new NotifyEvent(this.OnUndoChanged);
            e.OnFractionPropertiesChanged += new NotifyEvent(this.OnFractionPropertiesChanged);
            e.OnBorderChanged += new BorderChangedEvent(this.OnBorderChanged);
            e.OnMapScaleChanged += new MapScaleChangedEvent(this.OnMapScaleChanged);
            e.OnBeforeMapScaleChanged += new NotifyEvent(this.OnBeforeMapScaleChanged);
            e.OnAfterMapScaleChanged += new NotifyEvent(this.OnAfterMapScaleChanged);
            e.OnDifficultyChanged += new DifficultyChangedEvent(this.OnDifficultyChanged);
            e.OnShowNamesChanged += new ShowItemsChangedEvent(this.OnShowNamesChanged);
            e.OnShowLocNamesChanged += new ShowItemsChangedEvent(this.OnShowLocNamesChanged);
            e.OnShowDeployChanged += new ShowItemsChangedEvent(this.OnShowDeployChanged);
            Localization.EditorLocManager.Get.LocalizeForm(this, this.ttMain);
            // Context-menu texts are translated item by item through LocalizeUI.
            this.LocalizeMenu(this.cmnMap.MenuItems);
        }

        /// <summary>
        /// Recurses into each item's submenu, so nested menus of any depth are translated; an item
        /// without children ends the recursion.
        /// </summary>
        private void LocalizeMenu(Menu.MenuItemCollection items)
        {
            foreach (MenuItem m in items)
            {
                m.Text = Module1.LocalizeUI(m.Text);
                this.LocalizeMenu(m.MenuItems);
            }
        }

        /// <summary>
        /// Calls each change handler with the editor's present value as if it had just changed, so
        /// the window matches the editor's state before the first real event, then builds the map
        /// and hides the startup frame.
        /// </summary>
        private void FinishStartup()
        {
            this.ShowPalette(true);
            this.OnBorderChanged(MapEditor.Get.BorderMode);
            this.OnMapScaleChanged(MapEditor.Get.CurrentScaleId);
            this.OnDifficultyChanged(MapEditor.Get.Difficulty);
            this.OnShowNamesChanged(MapEditor.Get.ShowNames);
            this.OnShowLocNamesChanged(MapEditor.Get.ShowLocNames);
            this.OnShowDeployChanged(MapEditor.Get.ForceShowDeploy);
            this.OnUndoChanged();
            this.OnNewMap();
            MapView.Get.RebuildMap();
            MapEditor.Get.HideStartupFrame();
        }

        public unsafe void UpdateCaption()
        {
            string name = new string(Module1.GetCString(&this.document->name));
            // E.g. a document named a.xml with modified set gives the localized caption followed
            // by " - a.xml *"; an empty name adds nothing.
            this.Text = Module1.LocalizeUI("#mainCaption") + (name.Length == 0 ? "" : " - " + name) + (this.document->modified != 0 ? " *" : "");
        }

        private unsafe void MenuFileNew(object sender, EventArgs e)
        {
            // A CheckSave result of 2 stops the action before anything is allocated.
            if (MapEditor.Get.CheckSave() == 2)
                return;
            // The MapInfo is destroyed and freed below whether or not a map was created.
            MapInfo* info = Module1.ConstructMapInfo((MapInfo*)Module1.@new((uint)sizeof(MapInfo)));
            if (NewMapF.CreateNewMap(info) && Module1.ConfirmBigMap(info))
                MapEditor.Get.NewMap(info);
            Module1.DestructMapInfo(info);
            Module1.delete(info);
        }

        private unsafe void MenuFileReload(object sender, EventArgs e)
        {
            string name = new string(Module1.GetCString(&this.document->name));
            // An unnamed document has nothing to reload; the save check runs only for a named one.
            if (name.Length != 0 && MapEditor.Get.CheckSave() != 2)
                this.OpenMap(name);
        }

        private unsafe void OpenMap(string name)
        {
            Cursor.Current = Cursors.WaitCursor;
            // A null result leaves the current map loaded and the MRU list unchanged.
            std.LoadResultVector* results = MapFile.Read(name);
            if (results != null)
            {
                MapEditor.Get.ReLoadMap(results);
                MapEditor.Get.AppMRUList->Add(name);
            }
            // The wait cursor is restored on success and on a failed read.
            Cursor.Current = Cursors.Default;
        }

        private unsafe void OpenMapWithDialog()
        {
            if (MapEditor.Get.CheckSave() == 2)
                return;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.xml|*.xml|*.*|*.*";
            // The start folder comes from a string in the editor config; if that folder does not
            // exist the dialog opens in the current directory.
            string maps = Path.GetFullPath(new string(Module1.GetCString((std.NativeString*)((byte*)Module1.GetEditorConfig() + 56))));
            dlg.InitialDirectory = Directory.Exists(maps) ? maps : Directory.GetCurrentDirectory();
            if (dlg.ShowDialog(this) == DialogResult.OK)
                this.OpenMap(dlg.FileName);
        }

        private unsafe void MenuFileRecentItem(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            string name = item != null ? item.Text : null;
            // the toolbar button opens the most recent map
            if (name == null && Module1.CountEntries28((std.StringVector*)((byte*)MapEditor.Get.AppMRUList + 4)) > 0)
                name = new string(Module1.GetCString((std.NativeString*)*(int*)((byte*)MapEditor.Get.AppMRUList + 8)));
            // name is null only when the sender is not a menu item and the MRU list is empty; then
            // nothing is opened and no save check is made.
            if (name != null && MapEditor.Get.CheckSave() != 2)
                this.OpenMap(name);
        }

        private unsafe void MenuFileGenerate(object sender, EventArgs e)
        {
            bool run = false;
            // Short-circuit order: the game starts only if saving was not aborted, the generator
            // reported a map, and the play box was ticked.
            if (MapEditor.Get.CheckSave() != 2 && MapEditor.Get.RunGenerator(false, false, &run) && run)
                MapEditor.Get.Execute();
        }

        private void MenuFileRunWithGame(object sender, EventArgs e)
        {
            MapEditor.Get.Execute();
        }

        private void MenuEditDiffEasy(object sender, EventArgs e)
        {
            // Difficulty values are 0, 1 and 2 for easy, normal and hard in these three handlers.
            MapEditor.Get.Difficulty = 0;
        }

        private void MenuEditDiffNormal(object sender, EventArgs e)
        {
            MapEditor.Get.Difficulty = 1;
        }

        private void MenuEditDiffHard(object sender, EventArgs e)
        {
            MapEditor.Get.Difficulty = 2;
        }

        private unsafe void MenuMapSize(object sender, EventArgs e)
        {
            MapInfo* info = Module1.ConstructMapInfo((MapInfo*)Module1.@new((uint)sizeof(MapInfo)));
            // The size dialog edits a copy, so the document's MapInfo keeps the old values for the
            // comparison below.
            Module1.CopyMapInfo(info, &this.document->MapInfo);
            if (NewMapF.ChangeMapProps(info) && Module1.ConfirmBigMap(info))
            {
                // a new size is confirmed in the resize dialog (what is dropped, where the old map stays)
                MapResizeData* data = (MapResizeData*)Module1.@new((uint)sizeof(MapResizeData));
                data->oldWidth = this.document->MapInfo.mapSize.width;
                data->oldHeight = this.document->MapInfo.mapSize.height;
                data->newWidth = info->mapSize.width;
                data->newHeight = info->mapSize.height;
                data->anchor = NewMapF.LastResizeAnchor;
                data->newBorderWidth = info->mapBorderWidth;
                data->newBorderHeight = info->mapBorderHeight;
                // An unchanged size and border skip the resize dialog; otherwise MapResizeF must
                // confirm. data->anchor is read after the dialog, so an anchor chosen there is the
                // one used.
                if ((data->oldWidth == data->newWidth && data->oldHeight == data->newHeight && data->newBorderWidth == this.document->MapInfo.mapBorderWidth
                    && data->newBorderHeight == this.document->MapInfo.mapBorderHeight) || MapResizeF.ShowDlg(data, this))
                    MapEditor.Get.ResizeMap(info, data->anchor);
                // The resize data and the MapInfo copy are freed on every path through this
                // method.
                Module1.delete(data);
            }
            Module1.DestructMapInfo(info);
            Module1.delete(info);
        }

        private void MenuHelpContents(object sender, EventArgs e)
        {
            // A relative path; when the file is missing nothing happens.
            string help = "DataTools/MapEditor2/Help/index.html";
            if (File.Exists(help))
                Help.ShowHelp(this, Path.GetFullPath(help));
        }

        private unsafe void tvResources_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNodeResourceTag tag = e.Node.Tag as TreeNodeResourceTag;
            // a resource also becomes the palette's tool; a folder only chooses the layer
            if (tag != null && tag.node != null && e.Action != TreeViewAction.Unknown)
            {
                if (tag.node->kind == DocResourceNode.KindResource)
                    MapEditor.Get.DocResourceSelected((DocResource*)tag.node);
                else
                    MapEditor.Get.DocResourceNodeSelected(tag.node);
            }
        }

        private void OnBeforeMapScaleChanged()
        {
            // AutoScrollPosition is reported as negative offsets, so negating it and adding half
            // the client size gives the view centre in map pixels, e.g. (-200,-100) with a 600x400
            // client stores (500,300).
            Point p = this.pMain.AutoScrollPosition;
            this.scrollPos = new Point(-p.X + this.pMain.ClientSize.Width / 2, -p.Y + this.pMain.ClientSize.Height / 2);
        }

        private void OnAfterMapScaleChanged()
        {
            // keeps the map point in the middle of the view
            float k = MapEditor.Get.CurrentScaleId == 0 ? 2f : 0.5f;
            // E.g. centre (500,300), factor 2 and a 600x400 client give a scroll position of
            // (700,400), keeping that map point in the middle.
            this.pMain.AutoScrollPosition = new Point((int)(this.scrollPos.X * k) - this.pMain.ClientSize.Width / 2, (int)(this.scrollPos.Y * k) - this.pMain.ClientSize.Height / 2);
        }

        //
        // status and info panel
        //

        private unsafe void UpdateUnitCount()
        {
            int count = Module1.GetUnitCount(this.document);
            int max = Module1.GetMaxUnitCount(this.document);
            this.sbpUnitCount.Text = string.Format("{0} / {1}", count, max);
            this.lbUnitInfo.Text = string.Format("{0}/{1}", count, max);
            // Maximum is at least 1 and Value is clamped to it, e.g. count 120 with max 100 fills
            // the bar and shows the warning label; max 0 gives Maximum 1.
            this.pbUnitInfo.Maximum = Math.Max(max, 1);
            this.pbUnitInfo.Value = Math.Min(count, this.pbUnitInfo.Maximum);
            this.lbTooManyUnits.Visible = count > max;
        }

        private unsafe void UpdateMapTerrain()
        {
            // msHex is a field of a class instance, so it must be pinned before its address is
            // passed to native code.
            fixed (Index* hex = &this.msHex)
            {
                this.lbInfoLandPos.Text = string.Format("{0}, {1}", hex->x, hex->y);
                this.lbInfoLandType.Text = MapView.HexTerrainName(hex);
                DocResource_Terrain* t = MapView.HexTerrain(hex);
                this.imgInfoLandType.Image = t != null ? MapView.ResourceImage(t->ImageIndex) : null;
            }
        }

        private unsafe void UpdateMapStruct()
        {
            fixed (Index* hex = &this.msHex)
            {
                Logic.Extention.Settlement* building = Module1.FindSettlement(this.document, hex);
                Logic.Extention.AltLocation* loc = Module1.FindAltLocation(this.document, hex);
                // The panel hides when the hex has neither; when it has both, the settlement is
                // shown.
                this.pInfoStruct.Visible = building != null || loc != null;
                if (building != null)
                {
                    this.lbInfoStructType.Text = MapEditor.Get.GetBuildingInfo(building, true);
                    this.imgInfoStructType.Image = MapView.BuildingImage(building);
                }
                else if (loc != null)
                {
                    this.lbInfoStructType.Text = new string(Module1.GetCString(&loc->name));
                    this.imgInfoStructType.Image = MapView.LocationImage(loc);
                }
            }
        }

        private unsafe void UpdateUnit(bool air)
        {
            fixed (Index* hex = &this.msHex)
            {
                Logic.Extention.GameUnitInfo* unit = MapEditor.Get.GetMapUnit(hex, air);
                Label label = air ? this.lbInfoAir : this.lbInfoLand;
                PictureBox box = air ? this.imgInfoAir : this.imgInfoLand;
                label.Text = unit != null ? MapEditor.Get.GetUnitInfo(unit) : "";
                box.Image = unit != null ? MapView.UnitImage(unit) : null;
                (air ? this.panel2 : this.panel1).Visible = unit != null;
            }
        }

        //
        // map mouse
        //

        private unsafe void MapMouseDown(object sender, MouseEventArgs e)
        {
            // The press point is kept so a right drag can measure how far the mouse has moved from
            // it.
            this.msPos = new Point(e.X, e.Y);
            Index hex;
            bool onMap = MapView.Get.PixelToHex(this.msPos, &hex);
            if (e.Button == MouseButtons.Left)
            {
                // The flag is set even off the map so the matching release is still recognised;
                // the tool only starts on a valid hex.
                this.leftButton = true;
                if (onMap)
                {
                    this.msHex = hex;
                    MapEditor.Get.ToolMouseDown(&hex);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                this.rightButton = true;
                this.wasScrolled = false;
                // Stores the scroll offset as positive numbers, the negation of
                // AutoScrollPosition.
                this.scrollPos = new Point(-this.pMain.AutoScrollPosition.X, -this.pMain.AutoScrollPosition.Y);
                this.scrollOffs = 0;
                if (onMap)
                    this.msHex = hex;
            }
        }

        private unsafe void MapMouseMove(object sender, MouseEventArgs e)
        {
            Index hex;
            if (this.rightButton)
            {
                // dragging with the right button scrolls the map
                int dx = e.X - this.msPos.X, dy = e.Y - this.msPos.Y;
                // The largest Manhattan distance from the press point is kept, e.g. 3 right and 2
                // down gives 5, which is over the 4-pixel threshold and turns the press into a
                // drag.
                this.scrollOffs = Math.Max(this.scrollOffs, Math.Abs(dx) + Math.Abs(dy));
                if (this.scrollOffs > 4)
                {
                    this.wasScrolled = true;
                    this.pMain.AutoScrollPosition = new Point(this.scrollPos.X - dx, this.scrollPos.Y - dy);
                    this.scrollPos = new Point(-this.pMain.AutoScrollPosition.X, -this.pMain.AutoScrollPosition.Y);
                    // While dragging, hex tracking and the status text are skipped.
                    return;
                }
            }
            if (!MapView.Get.PixelToHex(new Point(e.X, e.Y), &hex))
                return;
            this.sbpMousePos.Text = string.Format("{0}, {1}", hex.x, hex.y);
            // Staying on the same hex does nothing more, so the tool and info panel update once
            // per hex crossed.
            if (hex.x == this.msHex.x && hex.y == this.msHex.y)
                return;
            Index prev = this.msHex;
            this.msHex = hex;
            if (this.leftButton)
                MapEditor.Get.ToolMouseMove(&hex, &prev);
            this.UpdateContextInfo();
        }

        private unsafe void MapMouseUp(object sender, MouseEventArgs e)
        {
            // A release is handled only if its press was seen here, so a stray release does
            // nothing.
            if (e.Button == MouseButtons.Left && this.leftButton)
            {
                this.leftButton = false;
                MapEditor.Get.ToolMouseUp();
                this.UpdateContextInfo();
            }
            else if (e.Button == MouseButtons.Right && this.rightButton)
            {
                this.rightButton = false;
                // A drag that scrolled the map suppresses the context menu; a plain right click
                // opens it at the release point.
                if (!this.wasScrolled)
                    this.ShowMapContextMenu(new Point(e.X, e.Y));
            }
        }

        private unsafe void ShowMapContextMenu(Point p)
        {
            fixed (Index* hex = &this.msHex)
            {
                bool land = MapEditor.Get.GetMapUnit(hex, false) != null;
                bool air = MapEditor.Get.GetMapUnit(hex, true) != null;
                bool building = Module1.FindSettlement(this.document, hex) != null;
                bool loc = Module1.FindAltLocation(this.document, hex) != null;
                // Properties, copy, cut and remove need an occupant of that kind; paste needs an
                // empty slot and a filled buffer.
                this.cmnUnitProps.Enabled = this.cmnUnitCopy.Enabled = this.cmnUnitCut.Enabled = this.cmnUnitRemove.Enabled = land;
                this.cmnUnitPaste.Enabled = !land && MapEditor.Get.IsUnitBufferExists();
                this.cmnAirProps.Enabled = this.cmnAirCopy.Enabled = this.cmnAirCut.Enabled = this.cmnAirRemove.Enabled = air;
                this.cmnAirPaste.Enabled = !air && MapEditor.Get.IsBirdBufferExists();
                this.cmnBuildingProps.Enabled = this.cmnBuildingCopy.Enabled = this.cmnBuildingCut.Enabled = this.cmnBuildingRemove.Enabled = building;
                // Buildings and locations share the hex slot, so either one blocks pasting both.
                this.cmnBuildingPaste.Enabled = !building && !loc && MapEditor.Get.IsBuildingBufferExists();
                this.cmnLocationProps.Enabled = this.cmnLocationCopy.Enabled = this.cmnLocationCut.Enabled = this.cmnLocationRemove.Enabled = loc;
                this.cmnLocationPaste.Enabled = !building && !loc && MapEditor.Get.IsLocationBufferExists();
            }
            // The menu is shown relative to the map control, at the pixel where the button was
            // released.
            this.cmnMap.Show(MapView.Get.GetDrawControl(), p);
        }

        //
        // map context menu: ground units, birds, buildings, locations
        //

        private unsafe void UnitProps(bool air)
        {
            fixed (Index* hex = &this.msHex)
            {
                Logic.Extention.GameUnitInfo* unit = MapEditor.Get.GetMapUnit(hex, air);
                if (unit != null)
                    PropertiesF.ShowUnitProperties(&unit->unitData, 245);
            }
        }

        private unsafe void UnitCopy(bool air, bool cut)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.CopyUnit(hex, air, cut);
        }

        private unsafe void UnitPaste(bool air)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.PasteUnit(hex, air);
        }

        private unsafe void UnitRemove(bool air)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.RemoveUnit(hex, air);
        }

        /// <summary>
        /// These one-line handlers pass air=false for ground units and air=true for birds; cut uses
        /// the copy path with cut set.
        /// </summary>
        private void MapCtxUnitProps(object sender, EventArgs e) { this.UnitProps(false); }
        private void MapCtxGroundUnitCopy(object sender, EventArgs e) { this.UnitCopy(false, false); }
        private void MapCtxGroundUnitCut(object sender, EventArgs e) { this.UnitCopy(false, true); }
        private void MapCtxGroundUnitPaste(object sender, EventArgs e) { this.UnitPaste(false); }
        private void MapCtxGroundUnitRemove(object sender, EventArgs e) { this.UnitRemove(false); }
        private void MapCtxBirdProps(object sender, EventArgs e) { this.UnitProps(true); }
        private void MapCtxBirdCopy(object sender, EventArgs e) { this.UnitCopy(true, false); }
        private void MapCtxBirdCut(object sender, EventArgs e) { this.UnitCopy(true, true); }
        private void MapCtxBirdPaste(object sender, EventArgs e) { this.UnitPaste(true); }
        private void MapCtxBirdRemove(object sender, EventArgs e) { this.UnitRemove(true); }

        private unsafe void MapCtxBuildingProps(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.EditStructProperties(hex, true);
        }

        private unsafe void MapCtxBuildingCopy(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.CopyStruct(hex, true, false);
        }

        private unsafe void MapCtxBuildingCut(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.CopyStruct(hex, true, true);
        }

        private unsafe void MapCtxBuildingPaste(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.PasteStruct(hex, true);
        }

        private unsafe void MapCtxBuildingRemove(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.RemoveBuilding(hex, false);
        }

        private unsafe void MapCtxLocationProps(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.EditStructProperties(hex, false);
        }

        private unsafe void MapCtxLocationCopy(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.CopyStruct(hex, false, false);
        }

        private unsafe void MapCtxLocationCut(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.CopyStruct(hex, false, true);
        }

        private unsafe void MapCtxLocationPaste(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.PasteStruct(hex, false);
        }

        private unsafe void MapCtxLocationRemove(object sender, EventArgs e)
        {
            fixed (Index* hex = &this.msHex)
                MapEditor.Get.RemoveLocation(hex, false);
        }
    }
}
