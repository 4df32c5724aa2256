/*
 * Singleton view that draws a hex map into a FastDrawControl and keeps it current as the editor
 * changes. A full draw paints every shown hex in two passes, hex contents first and name labels
 * second, so labels lie above neighbouring hexes. Incremental changes go through BeginUpdateHex,
 * UpdateHex and EndUpdateHex. Each hex is queued with its pixel position in a native delayed-draw
 * vector while a dirty rectangle grows, and a non-empty rectangle requests a partial draw;
 * OnPartialDraw then repaints the queued hexes and empties the queue. Init must run first, and
 * RebuildMap before any drawing, because they create the control, the queue, the fonts and the
 * pens.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using Base;
using Draw2D;

namespace MapEditor2
{
    partial class MapView
    {
        // private data
        static MapView g_MapView = new MapView();

        // rebuild locks
        bool rebuildLocked;
        /// <summary>
        /// True from RebuildMap until OnMapDraw finishes. While it is true, OnPartialDraw leaves
        /// the queue alone, because the full draw still to come paints every hex anyway.
        /// </summary>
        bool isMapChanged;
        FastDrawControl drawControl;
        /// <summary>
        /// Native vector of DelayedDraw entries. The ints at byte offsets 4, 8 and 12 are its
        /// begin, end and capacity-end addresses, and all three are zero when it has no storage
        /// (see AddHexToUpdate).
        /// </summary>
        unsafe std.DelayedDrawVector* delayedStack;
        /// <summary>
        /// Lets UpdateAllUnits(false) skip a repeat scan. It is reset by each processed partial
        /// draw and by RebuildMap.
        /// </summary>
        bool isAllUnitsUpdated = false;

        /// <summary>
        /// Fraction whose deploy zone was drawn last, so that a fraction switch can redraw that
        /// zone's hexes and clear their markers.
        /// </summary>
        int prevDeployFractionId;
        int forcedDeployZoneId;			// Definied zone for select deploy zone
        /// <summary>
        /// Dirty rectangle of the current update batch. Left and top are inclusive; right and
        /// bottom lie one pixel past what CollectRect receives.
        /// </summary>
        int updatedRectL, updatedRectT, updatedRectR, updatedRectB;

        /// <summary>
        /// The pens and fonts are rebuilt by RebuildMap from the current scale, while the brushes
        /// and orientImages are made once in Init.
        /// </summary>
        static Pen riverPen;
        static Pen riverBorderPen;
        static Pen roadPen;
        static Pen impassablePen;
        static Pen roadBorderPen;
        static Pen blackPen;
        static Brush blackBrush;
        static Brush textBgBrush;
        static Brush textFgBrush;
        static Brush textShadeBrush;
        static Font textFont;
        static Font textFontBold;
        /// <summary>
        /// Six orientation arrows indexed by a settlement's orient value. DrawHex passes no arrow
        /// for values outside the list.
        /// </summary>
        static public ImageList orientImages;

        // constructors
        public MapView()
        {
        }

        // public methods
        public unsafe void Init()
        {
            drawControl = new FastDrawControl();
            drawControl.BorderStyle = BorderStyle.Fixed3D;
            drawControl.Location = new System.Drawing.Point(0, 0);
            drawControl.Name = "DrawControl";
            drawControl.Size = new System.Drawing.Size(500, 500);
            drawControl.TabIndex = 2;
            // Stays hidden until RebuildMap sizes it for a map.
            drawControl.Visible = false;
            drawControl.OnDraw += new FastDrawControl.DrawHandler(OnMapDraw);
            drawControl.OnPartialDraw += new FastDrawControl.PartialDrawHandler(OnPartialDraw);
            rebuildLocked = false;
            // Partial draws wait until the first full draw has painted the map.
            isMapChanged = true;
            isAllUnitsUpdated = false;
            forcedDeployZoneId = 0;

            // New, loaded and resized maps, and scale and border changes, all lead to a full
            // RebuildMap. Layer, fraction and display toggles redraw only the hexes they affect.
            MapEditor.Get.OnNewMap += new NotifyEvent(RebuildMap);
            MapEditor.Get.OnMapLoaded += new NotifyEvent(RebuildMap);
            MapEditor.Get.OnMapResized += new NotifyEvent(RebuildMap);
            MapEditor.Get.OnLayerChanged += new LayerChangedEvent(OnLayerChanged);
            MapEditor.Get.OnMapScaleChanged += new MapScaleChangedEvent(OnMapScaleChanged);
            MapEditor.Get.OnBorderChanged += new BorderChangedEvent(OnBorderChanged);
            MapEditor.Get.OnFractionChanged += new FractionChangedEvent(OnFractionChanged);
            MapEditor.Get.OnShowNamesChanged += new ShowItemsChangedEvent(OnShowNamesChanged);
            MapEditor.Get.OnShowLocNamesChanged += new ShowItemsChangedEvent(OnShowLocNamesChanged);
            MapEditor.Get.OnShowDeployChanged += new ShowItemsChangedEvent(OnShowDeployChanged);

            // create draw structures		
            delayedStack = (std.DelayedDrawVector*)Module1.@new((uint)sizeof(std.DelayedDrawVector));
            // Zeroed begin, end and capacity pointers make an empty vector whose end equals its
            // capacity end, so the first AddHexToUpdate allocates storage.
            if (delayedStack != null)
            {
                *(int*)((byte*)delayedStack + 4) = 0;
                *(int*)((byte*)delayedStack + 8) = 0;
                *(int*)((byte*)delayedStack + 12) = 0;
            }

            // load resources
            blackPen = new Pen(Color.FromArgb(255, 0, 0, 0));
            blackBrush = new SolidBrush(Color.FromArgb(255, 0, 0, 0));
            textBgBrush = new SolidBrush(Color.FromArgb(127, 0, 0, 0));
            textFgBrush = new SolidBrush(Color.FromArgb(255, 200, 200, 200));
            textShadeBrush = new SolidBrush(Color.FromArgb(255, 100, 100, 100));
            orientImages = new System.Windows.Forms.ImageList();
            // Orient_0.png to Orient_5.png must exist; Image.FromFile throws for a missing file.
            for (int i = 0; i < 6; ++i)
            {
                Image img = Image.FromFile(String.Format("DataTools/MapEditor2/ToolButtons/Orient_{0}.png", i));
                orientImages.Images.Add(img);
            }
        }

        public FastDrawControl GetDrawControl()
        {
            return drawControl;
        }

        unsafe public void BeginUpdateHex()
        {
            // Left and top start at the largest int, so the first CollectRect replaces them with
            // its own values.
            updatedRectL = Int32.MaxValue;
            updatedRectT = Int32.MaxValue;
            // The empty rectangle has its right and bottom edges before its left and top edges, so
            // EndUpdateHex redraws nothing until a hex is collected.
            updatedRectR = Int32.MinValue + 1;
            updatedRectB = Int32.MinValue + 1;
        }

        unsafe public void UpdateHex(Index* hex_index)
        {
            Logic.Extention.Map* map = (Logic.Extention.Map*)*(int*)(((byte*)Module1.GetMapDocument()) + 372);
            // In border mode 0, only hexes of the playable zone are queued; otherwise, any hex in
            // the map rectangle is queued. Other hexes return without touching the queue or the
            // dirty rectangle.
            if (MapEditor.Get.BorderMode == 0)
            {
                if (!Module1.isPointInHexZone((Base.MapCore*)map, hex_index))
                    return;
            }
            else
            {
                if (!Module1.isPointInRect(map, hex_index))
                    return;
            }
            // The returned entry is used at once, because a later AddHexToUpdate may move the
            // queue's storage and leave this pointer dangling.
            DelayedDraw* queued = AddHexToUpdate(hex_index);
            Index* pixel_pos = &queued->pixel_pos;
            CollectHexRect(pixel_pos);
            // Building and unit labels reach outside the hex, so their rectangles are added to the
            // dirty rectangle too. They are measured the same way DrawName will draw them.
            Logic.Extention.Settlement* building = Module1.FindSettlement(Module1.GetMapDocument(), &queued->index);
	        if (building != null) 
            {
		        string buildingInfo = MapEditor.Get.GetBuildingInfo(building, false);
		        CollectRect(GetNameTextRect(buildingInfo, pixel_pos));
	        }
	        Logic.Extention.GameUnitInfo* mapUnit = MapEditor.Get.GetMapUnit(&queued->index, MapEditor.Get.NeedShowAir());
	        if (mapUnit != null) 
            {
		        string unitInfo = MapEditor.Get.GetUnitInfo(mapUnit);
		        CollectRect(GetNameTextRect(unitInfo, pixel_pos));
	        }
        }

        public void EndUpdateHex(bool update_all_map)
        {
            // A full draw still drains the queue, because the control calls the partial handler
            // before every full redraw.
            if (update_all_map)
                drawControl.FullDraw();
            else
                EndUpdateHex();
        }

        public void EndUpdateHex()
		{
			// Example: one hex at pixel (10, 20) of size 40 by 30 gives L 10, T 20, R 51, B 51,
			// which yields a 41 by 31 rectangle.
			int bottom = updatedRectB;
            int top = updatedRectT;
			int height = bottom - top;
            int left = updatedRectL;
            int width = updatedRectR - left;
			// Edges not past each other mean no hex was collected since BeginUpdateHex, so no
			// redraw is requested (the widths of the empty rectangle overflow).
			if (updatedRectR > left && bottom > top) 
            {
                Rectangle rect = new Rectangle(left, top, width, height);
                drawControl.PartialDraw(rect);
			}
		}

        public void RefreshView()
        {
            drawControl.FullDraw();
        }

        public void LockVisualUpdates()
        {
            // Only the bulk redraws check this flag: labels, deploy zone, user area, all units and
            // all objects. RebuildMap and direct UpdateHex calls still work while it is set.
            rebuildLocked = true;
        }

        public void UnlockVisualUpdates()
        {
            rebuildLocked = false;
        }

        // public data
        public static MapView Get
        {
            get { return g_MapView; }
        }

        // private methods
        void CollectRect(Rectangle rect)
        {
            // Right and bottom are taken one past the rectangle's own Right and Bottom, which
            // already lie past its last pixel.
            updatedRectL = Math.Min(rect.Left, updatedRectL);
            updatedRectT = Math.Min(rect.Top, updatedRectT);
            updatedRectR = Math.Max(rect.Right + 1, updatedRectR);
            updatedRectB = Math.Max(rect.Bottom + 1, updatedRectB);
        }

        unsafe void OnLayerChanged(StdLib.MapLayer* layer)
        {
            // The current fraction's zone is redrawn when deploy zones are shown, and also while
            // prevDeployFractionId is non-negative. This way, hexes that carried markers are
            // repainted even after the display is switched off.
            if (MapEditor.Get.CanShowDeploy() || prevDeployFractionId >= 0)
                UpdateDeployZone(MapEditor.Get.CurrentFraction);
            prevDeployFractionId = MapEditor.Get.CurrentFraction;
            if (MapEditor.Get.CanShowUAZone())
                UpdateUAZone();
        }

        void OnMapScaleChanged(int scale)
        {
            RebuildMap();
        }

        void OnBorderChanged(int border)
        {
            RebuildMap();
        }

        void OnFractionChanged(int fractionId)
        {
            if (MapEditor.Get.CanShowDeploy())
            {
                // Example: switching from fraction 1 to fraction 2 first redraws fraction 1's
                // zone, now without markers because DrawHex tests CurrentFraction, and then
                // redraws fraction 2's zone with them. Each call is a separate update batch.
                int prev = prevDeployFractionId;
                if (prev != fractionId)
                {
                    UpdateDeployZone(prev);
                    prevDeployFractionId = fractionId;
                }
                UpdateDeployZone(fractionId);
            }
            if (MapEditor.Get.CanShowUAZone())
                UpdateUAZone();
        }

        void OnShowNamesChanged(bool show_names)
        {
            if (!rebuildLocked)
            {
                // force bypasses isAllUnitsUpdated, so unit labels are redrawn even right after
                // another full unit update.
                UpdateAllUnits(true);
                UpdateAllLocations();
                UpdateAllBuildings();
            }
        }

        void OnShowLocNamesChanged(bool show_names)
        {
            if (!rebuildLocked)
            {
                UpdateAllUnits(true);
                UpdateAllLocations();
                UpdateAllBuildings();
            }
        }

        unsafe void OnPartialDraw(Graphics g_front, Graphics g_back)
        {
            // While a rebuild is pending, the queue is neither drawn nor cleared here. It is kept
            // for a partial draw after the full one, and RebuildMap itself clears it.
            if (!isMapChanged)
            {
                // Both the screen and the back buffer get the queued hexes, so the two show the
                // same picture.
                ProcessDelayedDraw(g_front);
                ProcessDelayedDraw(g_back);
                Module1.clear_DelayedStack(delayedStack);
                isAllUnitsUpdated = false;
            }
        }

        /// <summary>
        /// The number is placed with its bottom-right corner at (x, y), on a translucent box of the
        /// text's size.
        /// </summary>
        static void DrawInt(Graphics g, int x, int y, int val)
        {
            string str = val.ToString();
            SizeF strSize = g.MeasureString(str, textFont);
            PointF textPoint = new PointF(x - strSize.Width, y - strSize.Height);
            g.FillRectangle(textBgBrush, (int)textPoint.X, (int)textPoint.Y, (int)strSize.Width, (int)strSize.Height);
            g.DrawString(str, textFont, textFgBrush, textPoint.X, textPoint.Y);
        }

        // a hex queued for the next partial draw: its map index and its pixel position
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Size = 16)]
        public struct DelayedDraw
        {
            /// <summary>
            /// The layout fixes each entry at 16 bytes, with index at 0 and pixel position at 8.
            /// AddHexToUpdate's count code divides byte distances by 16 to match.
            /// </summary>
            [System.Runtime.InteropServices.FieldOffset(0)]
            public Index index;
            [System.Runtime.InteropServices.FieldOffset(8)]
            public Index pixel_pos;
        }

        // first shown hex and the shown size in hexes: border mode 0 hides the border (the
        // playable field only, as UpdateHex checks), 1 shows the whole map
        unsafe void GetViewRect(out int left, out int top, out int width, out int height)
        {
            // Example: a 20 by 10 map with a 2 by 1 border shows 20 by 10 hexes from (2, 1) in
            // mode 0, and 24 by 12 hexes from (0, 0) otherwise.
            MapInfo* a = &Module1.GetMapDocument()->MapInfo;
            bool border = MapEditor.Get.BorderMode != 0;
            left = border ? 0 : a->mapBorderWidth;
            top = border ? 0 : a->mapBorderHeight;
            width = border ? (int)a->mapSize.width + 2 * a->mapBorderWidth : (int)a->mapSize.width;
            height = border ? (int)a->mapSize.height + 2 * a->mapBorderHeight : (int)a->mapSize.height;
        }

        // flat-topped hexes: columns hexRowDist apart, odd columns half a hex lower
        public unsafe void HexToPixel(Index* hex, Index* pixel)
        {
            // The half-hex shift follows the absolute column's parity, not the column's place in
            // the view. Example with hexRowDist 30, hex height 26 and view from (0, 0): hex (3, 2)
            // maps to (90, 65).
            int left, top, width, height;
            GetViewRect(out left, out top, out width, out height);
            MapScaleInfo info = MapEditor.Get.CurrentScaleInfo;
            pixel->x = (hex->x - left) * info.hexRowDist;
            pixel->y = (hex->y - top) * info.hexSize.Height + ((hex->x & 1) != 0 ? info.hexSize.Height / 2 : 0);
        }

        // the hex whose centre is nearest to the point; false when it is outside the shown map
        public unsafe bool PixelToHex(Point p, Index* hex)
        {
            // Only two columns can hold the nearest centre: the one under p.X and the one to its
            // left. Each gives one row candidate, and the smaller squared distance to a hex centre
            // wins.
            int left, top, width, height;
            GetViewRect(out left, out top, out width, out height);
            MapScaleInfo info = MapEditor.Get.CurrentScaleInfo;
            int best = Int32.MaxValue;
            // Example with hexRowDist 30, hex 40 by 26, view from (0, 0) and p (35, 10). Column 0
            // gives row 0, centre (20, 13) and distance 234; column 1 gives row 0, centre (50, 26)
            // and distance 481. The result is hex (0, 0).
            for (int x = p.X / info.hexRowDist - 1; x <= p.X / info.hexRowDist; x++)
            {
                int ax = x + left;
                int y = (p.Y - ((ax & 1) != 0 ? info.hexSize.Height / 2 : 0)) / info.hexSize.Height;
                int dx = p.X - (x * info.hexRowDist + info.hexSize.Width / 2);
                int dy = p.Y - (y * info.hexSize.Height + ((ax & 1) != 0 ? info.hexSize.Height / 2 : 0) + info.hexSize.Height / 2);
                // Column -1 is skipped, so a point left of the first column's centre still
                // resolves to column 0.
                if (x >= 0 && dx * dx + dy * dy < best)
                {
                    best = dx * dx + dy * dy;
                    hex->x = ax;
                    hex->y = y + top;
                }
            }
            // Since x is at least 0, the hex already lies at or right of left, so only the right,
            // top and bottom limits are checked here. When false is returned, hex may hold the
            // rejected candidate.
            return best != Int32.MaxValue && hex->x < left + width && hex->y >= top && hex->y < top + height;
        }

        public unsafe void RebuildMap()
        {
            int left, top, width, height;
            GetViewRect(out left, out top, out width, out height);
            MapScaleInfo info = MapEditor.Get.CurrentScaleInfo;

            // Each rebuild makes new fonts and pens sized for the current scale.
            textFont = new Font("Tahoma", info.fontSize);
            textFontBold = new Font("Tahoma", info.fontSize, FontStyle.Bold);
            riverPen = new Pen(Color.FromArgb(255, 40, 90, 200), info.riverWidth);
            riverBorderPen = new Pen(Color.FromArgb(255, 20, 40, 100), info.riverWidth + 2);
            roadPen = new Pen(Color.FromArgb(255, 170, 130, 80), info.roadWidth);
            roadBorderPen = new Pen(Color.FromArgb(255, 90, 60, 30), info.roadWidth + 2);
            impassablePen = new Pen(Color.FromArgb(255, 200, 0, 0), info.impassableWidth);
            riverPen.StartCap = riverPen.EndCap = roadPen.StartCap = roadPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

            // Queued pixel positions belong to the old scale or border, so the queue is dropped.
            Module1.clear_DelayedStack(delayedStack);
            if (width <= 0 || height <= 0)
                drawControl.SetSize(0, 0);
            else
                drawControl.SetSize((width - 1) * info.hexRowDist + info.hexSize.Width, height * info.hexSize.Height + info.hexSize.Height / 2);
            drawControl.Visible = true;
            isMapChanged = true;
            isAllUnitsUpdated = false;
            drawControl.FullDraw();
        }

        unsafe void OnMapDraw(Graphics g)
        {
            int left, top, width, height;
            GetViewRect(out left, out top, out width, out height);
            g.Clear(Color.Black);
            Index hex, pixel;
            // Pass 0 draws every hex's contents and pass 1 every label, so no later hex paints
            // over a label.
            for (int pass = 0; pass < 2; pass++)
                for (hex.x = left; hex.x < left + width; hex.x++)
                    for (hex.y = top; hex.y < top + height; hex.y++)
                    {
                        HexToPixel(&hex, &pixel);
                        if (pass == 0)
                            DrawHex(g, &hex, &pixel);
                        else
                            DrawHexNames(g, &hex, &pixel);
                    }
            // From here on, partial draws are processed instead of being held back.
            isMapChanged = false;
        }

        unsafe void ProcessDelayedDraw(Graphics g)
        {
            // The count is read once, and each entry keeps the pixel position computed when it was
            // queued.
            uint count = Module1.GetDelayedDrawCount(delayedStack);
            for (int pass = 0; pass < 2; pass++)
                for (uint i = 0; i < count; i++)
                {
                    DelayedDraw* d = Module1.GetDelayedDrawAt(delayedStack, i);
                    if (pass == 0)
                        DrawHex(g, &d->index, &d->pixel_pos);
                    else
                        DrawHexNames(g, &d->index, &d->pixel_pos);
                }
        }

        // draws the hex picture with everything placed on it, names excluded
        unsafe void DrawHex(Graphics g, Index* hex, Index* pixel)
        {
            MapScaleInfo info = MapEditor.Get.CurrentScaleInfo;
            MapDocument* doc = Module1.GetMapDocument();
            Rectangle r = new Rectangle(pixel->x, pixel->y, info.hexSize.Width, info.hexSize.Height);
            // Flat-topped hexagon: the top and bottom edges are inset by a quarter of the width,
            // and the left and right corners sit at mid-height.
            Point[] poly = new Point[] {
                new Point(r.Left + r.Width / 4, r.Top), new Point(r.Right - r.Width / 4, r.Top), new Point(r.Right, r.Top + r.Height / 2),
                new Point(r.Right - r.Width / 4, r.Bottom), new Point(r.Left + r.Width / 4, r.Bottom), new Point(r.Left, r.Top + r.Height / 2) };

            // terrain
            DocResource_Terrain* t = HexTerrain(hex);
            Image terrain = t != null ? ResourceImage(t->ImageIndex) : null;
            if (terrain != null)
            {
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                path.AddPolygon(poly);
                // The terrain image is clipped to the hexagon, so its corners do not cover the
                // neighbours.
                g.SetClip(path);
                g.DrawImage(terrain, r);
                g.ResetClip();
            }
            else
                g.FillPolygon(Brushes.Gray, poly);
            if (Module1.IsOutOfMap(hex->x, hex->y))
                g.FillPolygon(textBgBrush, poly);
            g.DrawPolygon(blackPen, poly);

            // deploy zones and the edited user area
            // without marker art (1x1 placeholder) the hex is tinted instead
            if (MapEditor.Get.CanShowDeploy() && Module1.IsHexDeployed(doc, hex, MapEditor.Get.CurrentFraction))
                DrawMarker(g, info.deploy, r, poly, Color.FromArgb(96, Module1.GetFractionColor(doc, MapEditor.Get.CurrentFraction)));
            if (MapEditor.Get.CanShowUAZone() && Module1.IsHexInArea(doc, hex))
                DrawMarker(g, Module1.IsHexOutlined(doc, hex) ? info.markerRed : info.markerGreen, r, poly, Module1.IsHexOutlined(doc, hex) ? Color.FromArgb(96, 255, 0, 0) : Color.FromArgb(96, 0, 255, 0));

            // impassable hex sides, roads and rivers to the neighbours
            Point c = new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
            for (int dir = 0; dir < 6; dir++)
            {
                Index n;
                if (!HexNeighbour(hex, dir, &n))
                    continue;
                Index np;
                HexToPixel(&n, &np);
                // m is the midpoint between this centre and the neighbour's centre (np plus half a
                // hex). Two linked hexes each draw half of the road or river, and the halves meet
                // at m.
                Point m = new Point((c.X + np.x + r.Width / 2) / 2, (c.Y + np.y + r.Height / 2) / 2);
                if (Module1.HasRiver(doc, hex, &n))
                {
                    // The wider dark line goes first and the narrower coloured one on top, which
                    // gives the river or road an edge.
                    g.DrawLine(riverBorderPen, c, m);
                    g.DrawLine(riverPen, c, m);
                }
                if (Module1.HasRoad(doc, hex, &n))
                {
                    g.DrawLine(roadBorderPen, c, m);
                    g.DrawLine(roadPen, c, m);
                }
            }
            // The red outline is drawn after the lines, so it stays visible over them.
            if (Module1.IsHexImpassable(doc, hex))
                g.DrawPolygon(impassablePen, poly);

            // location, building, unit
            Index half, offs, size;
            half.x = r.Width / 2;
            half.y = r.Height / 2;
            Logic.Extention.AltLocation* loc = Module1.FindAltLocation(doc, hex);
            if (loc != null)
            {
                Image img = LocationImage(loc);
                Rectangle lr = new Rectangle(r.Left + (r.Width - info.structureSize.Width) / 2, r.Top + (r.Height - info.structureSize.Height) / 2, info.structureSize.Width, info.structureSize.Height);
                if (img != null)
                    g.DrawImage(img, lr);
                else
                {
                    g.FillRectangle(textBgBrush, lr);
                    g.DrawRectangle(blackPen, lr);
                }
            }
            Logic.Extention.Settlement* building = Module1.FindSettlement(doc, hex);
            if (building != null)
            {
                Image img = BuildingImage(building);
                {
                    offs.x = (r.Width - info.structureSize.Width) / 2;
                    offs.y = (r.Height - info.structureSize.Height) / 2;
                    size.x = info.structureSize.Width;
                    size.y = info.structureSize.Height;
                    int orient = Module1.GetSettlementOrient(building);
                    // Art is scaled to structureSize. Without art, a blank bitmap of that size
                    // still gets the fraction-coloured backing and the fraction number.
                    DrawBuilding(g, pixel, &half, &offs, &size, false, img != null ? new Bitmap(img, info.structureSize) : new Bitmap(size.x, size.y), Module1.GetSettlementFraction(building),
                        Module1.GetFractionColor(doc, Module1.GetSettlementFraction(building)), orient >= 0 && orient < orientImages.Images.Count ? orientImages.Images[orient] : null);
                }
            }
            if (MapEditor.Get.CanShowUnits())
            {
                Logic.Extention.GameUnitInfo* unit = MapEditor.Get.GetMapUnit(hex, MapEditor.Get.NeedShowAir());
                if (unit != null)
                {
                    Image img = UnitImage(unit);
                    int ux = r.Left + (r.Width - info.unitSize.Width) / 2, uy = r.Top + (r.Height - info.unitSize.Height) / 2;
                    if (img != null)
                        g.DrawImage(img, ux, uy, info.unitSize.Width, info.unitSize.Height);
                    else
                        g.FillEllipse(blackBrush, ux, uy, info.unitSize.Width, info.unitSize.Height);
                }
            }
        }

        // pictures of the resource images (ImageList hands out a new copy on every read)
        static Image[] images = new Image[0];

        internal static Image ResourceImage(int index)
        {
            ImageList l = DocResourceRepository.Get.GetBigImages();
            // the repository's blank placeholder counts as no art
            if (index <= DocResourceRepository.Get.FolderImage || index >= l.Images.Count)
                return null;
            // Any change in the list's size replaces the cache, so images added later are read
            // fresh; otherwise, reads come from the cache.
            if (images.Length != l.Images.Count)
                images = new Image[l.Images.Count];
            if (images[index] == null)
                images[index] = l.Images[index];
            return images[index];
        }

        // the terrain resource painted on the hex, or null
        internal static unsafe DocResource_Terrain* HexTerrain(Index* hex)
        {
            MapDocument* doc = Module1.GetMapDocument();
            // A missing map or a hex off the grid has no terrain.
            if (doc->map == 0 || !Module1.IsHexOnGrid(doc->map, hex))
                return null;
            int tile = ((Logic.Extention.HexCell*)Module1.GetHexCell(doc->map, hex))->tileIndex;
            DocResource_TerrainCollection* c = MapEditor.Get.GetTerrainResources();
            // Negative tile indexes, and indexes past the terrain collection, give null.
            return tile >= 0 && tile < c->Array->Count(4) ? c->View(tile) : null;
        }

        internal static unsafe string HexTerrainName(Index* hex)
        {
            DocResource_Terrain* t = HexTerrain(hex);
            // Empty when the hex has no terrain; otherwise, the name is looked up under "#res"
            // followed by the terrain's name.
            return t == null ? "" : Localization.EditorLocManager.Get.LocalizeEditorUI(String.Format("#res{0}", new string(Module1.GetCString(&t->Name))));
        }

        internal static unsafe Image BuildingImage(Logic.Extention.Settlement* building)
        {
            DocResource_BuildingCollection* c = MapEditor.Get.GetBuildingsResources();
            return building->resIndex >= 0 && building->resIndex < c->Array->Count(4) ? ResourceImage(c->View(building->resIndex)->ImageIndex) : null;
        }

        internal static unsafe Image LocationImage(Logic.Extention.AltLocation* loc)
        {
            // A location flagged as a building takes its art from the buildings collection, using
            // resIndex into that collection.
            if (loc->isBuilding)
            {
                DocResource_BuildingCollection* b = MapEditor.Get.GetBuildingsResources();
                return loc->resIndex >= 0 && loc->resIndex < b->Array->Count(4) ? ResourceImage(b->View(loc->resIndex)->ImageIndex) : null;
            }
            DocResource_LocationCollection* c = MapEditor.Get.GetLocationsResources();
            return loc->resIndex >= 0 && loc->resIndex < c->Array->Count(4) ? ResourceImage(c->View(loc->resIndex)->ImageIndex) : null;
        }

        internal static unsafe Image UnitImage(Logic.Extention.GameUnitInfo* unit)
        {
            DocResource_Unit* t = Module1.FindUnit(MapEditor.Get.GetUnitsResources(), unit);
            // Null when the unit has no resource or the resource has no art.
            return t != null ? ResourceImage(t->ImageIndex) : null;
        }

        // hexes of a terrain brush inside the map: brush 0, 1, 2 covers 1, 7, 17 hexes (up to two
        // steps away, without the two hexes straight above and below at two steps)
        public static unsafe Index[] GetBrushHexes(Index* center, int brush)
        {
            System.Collections.Generic.List<Index> hexes = new System.Collections.Generic.List<Index>();
            hexes.Add(*center);
            // Rings grow outward from the centre: hexes[start..end) is the previous ring, and each
            // of its neighbours not yet listed joins the next ring. Neighbours outside the map are
            // dropped, so near an edge fewer hexes come back.
            for (int ring = 0, start = 0; ring < brush; ring++)
            {
                int end = hexes.Count;
                for (int i = start; i < end; i++)
                {
                    Index h = hexes[i], n;
                    for (int dir = 0; dir < 6; dir++)
                        if (HexNeighbour(&h, dir, &n) && !hexes.Contains(n) && !(ring == 1 && brush == 2 && n.x == center->x))
                            hexes.Add(n);
                }
                start = end;
            }
            return hexes.ToArray();
        }

        // queues the hexes a terrain brush touched, with their neighbours (their edges change too)
        public unsafe void UpdateBrushHexes(Index* hex, int brush)
        {
            // Covers one ring more than the brush; for example, brush 0 queues 7 hexes. The caller
            // must wrap this call in BeginUpdateHex and EndUpdateHex.
            foreach (Index h in GetBrushHexes(hex, brush + 1))
            {
                Index u = h;
                UpdateHex(&u);
            }
        }

        // neighbour in direction 0..5 (clockwise from the upper right); false outside the map
        unsafe static bool HexNeighbour(Index* hex, int dir, Index* n)
        {
            int odd = hex->x & 1;
            int[] dx = { 1, 1, 0, -1, -1, 0 };
            // Odd columns are half a hex lower, so their side neighbours lie in rows y and y+1,
            // while even columns use y-1 and y. Example: from (4, 5), directions 0 to 5 give (5,
            // 4), (5, 5), (4, 6), (3, 5), (3, 4) and (4, 4).
            int[] dy = { odd - 1, odd, 1, odd, odd - 1, -1 };
            n->x = hex->x + dx[dir];
            n->y = hex->y + dy[dir];
            MapInfo* a = &Module1.GetMapDocument()->MapInfo;
            // The limits are the whole map including its borders, not the shown view.
            return n->x >= 0 && n->y >= 0 && n->x < (int)a->mapSize.width + 2 * a->mapBorderWidth && n->y < (int)a->mapSize.height + 2 * a->mapBorderHeight;
        }

        static void DrawMarker(Graphics g, Bitmap marker, Rectangle r, Point[] poly, Color tint)
        {
            // A marker bitmap 1 pixel wide counts as missing art, and the hexagon is tinted
            // instead.
            if (marker.Width > 1)
                g.DrawImage(marker, r);
            else
                using (SolidBrush b = new SolidBrush(tint))
                    g.FillPolygon(b, poly);
        }

        // name labels of the building and the unit on the hex (drawn after all hexes: they overlap)
        unsafe void DrawHexNames(Graphics g, Index* hex, Index* pixel)
        {
            Logic.Extention.Settlement* building = Module1.FindSettlement(Module1.GetMapDocument(), hex);
            // Building labels follow ShowLocNames and unit labels follow ShowNames; units are
            // looked up only while they are shown.
            if (building != null && MapEditor.Get.ShowLocNames)
                DrawName(g, MapEditor.Get.GetBuildingInfo(building, false), pixel);
            Logic.Extention.GameUnitInfo* unit = MapEditor.Get.CanShowUnits() ? MapEditor.Get.GetMapUnit(hex, MapEditor.Get.NeedShowAir()) : null;
            if (unit != null && MapEditor.Get.ShowNames)
                DrawName(g, MapEditor.Get.GetUnitInfo(unit), pixel);
        }

        unsafe void DrawName(Graphics g, string text, Index* pixel)
        {
            Rectangle r = GetNameTextRect(text, pixel);
            g.FillRectangle(textBgBrush, r);
            // The shade is drawn one pixel further down and right than the text, which gives a
            // drop shadow.
            g.DrawString(text, textFont, textShadeBrush, r.Left + 2, r.Top + 2);
            g.DrawString(text, textFont, textFgBrush, r.Left + 1, r.Top + 1);
        }

        unsafe Rectangle GetNameTextRect(string text, Index* pixel)
        {
            MapScaleInfo info = MapEditor.Get.CurrentScaleInfo;
            // Measured with the control's back buffer. Before the buffer exists, the size is zero
            // and the rectangle is 2 by 2 at the name offset.
            SizeF size = drawControl.MeasureString(text, textFont);
            return new Rectangle(pixel->x + info.nameOffs.X, pixel->y + info.nameOffs.Y, (int)size.Width + 2, (int)size.Height + 2);
        }

        // queues the hex for the next partial draw and returns its entry
        unsafe DelayedDraw* AddHexToUpdate(Index* hex)
        {
            int* v = (int*)delayedStack;
            // v[1], v[2] and v[3] are begin, end and capacity end. When end reaches capacity, the
            // storage doubles, with 16 entries the first time. For example, 16 full entries move
            // into a new 32-entry block and the old block is freed, which invalidates any
            // DelayedDraw pointer handed out earlier.
            if (v[2] == v[3])
            {
                int count = v[1] == 0 ? 0 : (v[2] - v[1]) >> 4;
                int capacity = count == 0 ? 16 : count * 2;
                byte* mem = (byte*)Module1.@new((uint)(capacity * sizeof(DelayedDraw)));
                if (count != 0)
                {
                    Buffer.MemoryCopy((void*)v[1], mem, capacity * sizeof(DelayedDraw), count * sizeof(DelayedDraw));
                    Module1.delete((void*)v[1]);
                }
                v[1] = (int)mem;
                v[2] = (int)(mem + count * sizeof(DelayedDraw));
                v[3] = (int)(mem + capacity * sizeof(DelayedDraw));
            }
            // There is no duplicate check, so a hex updated twice in one batch is queued and drawn
            // twice.
            DelayedDraw* d = (DelayedDraw*)v[2];
            v[2] += sizeof(DelayedDraw);
            Index.AssignIndex(&d->index, hex);
            HexToPixel(hex, &d->pixel_pos);
            return d;
        }

        unsafe void CollectHexRect(Index* pixel_pos)
        {
            MapScaleInfo info = MapEditor.Get.CurrentScaleInfo;
            CollectRect(new Rectangle(pixel_pos->x, pixel_pos->y, info.hexSize.Width, info.hexSize.Height));
        }

        void OnShowDeployChanged(bool show)
        {
            // Runs whether the display was turned on or off; DrawHex decides from CanShowDeploy
            // whether markers appear.
            UpdateDeployZone(MapEditor.Get.CurrentFraction);
        }

        // redraws the hexes of the faction's deploy zone
        unsafe void UpdateDeployZone(int fractionId)
        {
            if (rebuildLocked)
                return;
            // The lambda captures fractionId, so the test uses the fraction passed in rather than
            // the current one.
            UpdateViewHexes(hex => Module1.IsHexDeployed(Module1.GetMapDocument(), hex, fractionId));
        }

        /// <summary>
        /// The pointer parameter lets each test take the loop's stack Index directly.
        /// </summary>
        unsafe delegate bool HexTest(Index* hex);

        // redraws the hexes in view that pass the test
        unsafe void UpdateViewHexes(HexTest test)
        {
            int left, top, width, height;
            GetViewRect(out left, out top, out width, out height);
            // Each call is a complete batch of its own. It must not run inside another Begin/End
            // pair, because it resets the dirty rectangle.
            BeginUpdateHex();
            Index hex;
            for (hex.x = left; hex.x < left + width; hex.x++)
                for (hex.y = top; hex.y < top + height; hex.y++)
                    if (test(&hex))
                        UpdateHex(&hex);
            EndUpdateHex();
        }

        // redraws the hexes of the edited user area
        public unsafe void UpdateUAZone()
        {
            if (rebuildLocked)
                return;
            AreaOutline* o = &Module1.GetMapDocument()->UserAreas;
            // The count is the byte span divided by 16. Entries are stepped by
            // sizeof(AreaOutline.HexAndNeighbours), and each is read as an Index at its start.
            int count = o->Points.Size == 0 ? 0 : (int)((o->Points.Last - o->Points.First) >> 4);
            BeginUpdateHex();
            for (int i = 0; i < count; i++)
                UpdateHex((Index*)((byte*)o->Points.First + i * sizeof(AreaOutline.HexAndNeighbours)));
            EndUpdateHex();
        }

        public unsafe void UpdateAllUnits(bool force)
        {
            if (rebuildLocked || (isAllUnitsUpdated && !force))
                return;
            // A hex qualifies when FindUnitInfo finds a unit with either value of its flag.
            UpdateViewHexes(hex => Module1.FindUnitInfo(Module1.GetMapDocument(), hex, false) != null || Module1.FindUnitInfo(Module1.GetMapDocument(), hex, true) != null);
            isAllUnitsUpdated = true;
        }

        public unsafe void UpdateAllLocations()
        {
            UpdateAllObjects(false);
        }

        public unsafe void UpdateAllBuildings()
        {
            UpdateAllObjects(true);
        }

        unsafe void UpdateAllObjects(bool buildings)
        {
            if (rebuildLocked)
                return;
            // buildings selects settlements; otherwise, the test looks for alt locations.
            UpdateViewHexes(hex => buildings ? Module1.FindSettlement(Module1.GetMapDocument(), hex) != null : Module1.FindAltLocation(Module1.GetMapDocument(), hex) != null);
        }

        /// <summary>
        /// The backing rectangle has the fraction colour and the image's size, and the image goes
        /// on top of it. The orientation arrow is drawn at three-quarter size in the top-left
        /// corner. The fraction number ends at the corner given by building_offset plus
        /// building_size.
        /// </summary>
        unsafe static public void DrawBuilding(Graphics g, Index* pixel_pos, Index* hex_size_half, Index* building_offset, Index* building_size, bool use_shade, Image townImage, int fraction_id, Color color, Image orientImage)
        {
	        ImageAttributes attributes = null;
            Brush brush;
	        // With use_shade, the image is drawn at half alpha through the colour matrix, and the
	        // backing colour's alpha is scaled by ScaleColorAlpha with 127.
	        if(use_shade) 
            {
		        ColorMatrix colorMatrix = new ColorMatrix();
		        colorMatrix.Matrix00 = 1;
		        colorMatrix.Matrix11 = 1;
		        colorMatrix.Matrix22 = 1;
		        colorMatrix.Matrix33 = 0.5f;
		        colorMatrix.Matrix44 = 1;
		        attributes = new ImageAttributes();
		        attributes.SetColorMatrix(colorMatrix);
		        brush = new SolidBrush(Module1.ScaleColorAlpha(color, 127f));
	        }
	        else 
            {
		        brush = new SolidBrush(color);
	        }
	        g.FillRectangle(brush, building_offset->x + pixel_pos->x, building_offset->y + pixel_pos->y, townImage.Width, townImage.Height);
            brush.Dispose();
	        if(attributes != null) 
            {
		        Rectangle rect = new Rectangle(building_offset->x + pixel_pos->x, building_offset->y + pixel_pos->y, townImage.Width, townImage.Height);
		        g.DrawImage(townImage, rect, 0, 0, townImage.Width, townImage.Height, GraphicsUnit.Pixel, attributes);
		        attributes.Dispose();
	        }
	        else 
            {
		        g.DrawImage(townImage, building_offset->x + pixel_pos->x, building_offset->y + pixel_pos->y, townImage.Width, townImage.Height);
	        }
            if(orientImage != null) 
            {
		        g.DrawImage(orientImage, 
			        building_offset->x + pixel_pos->x,
			        building_offset->y + pixel_pos->y,
                    (int)(orientImage.Width*0.75),
                    (int)(orientImage.Height*0.75)
		        );
	        }
	        DrawInt(g, building_offset->x + building_size->x + pixel_pos->x, building_size->y + building_offset->y + pixel_pos->y, fraction_id);
        }
    }
}
