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
        bool isMapChanged;
        FastDrawControl drawControl;
        unsafe std.DelayedDrawVector* delayedStack;
        bool isAllUnitsUpdated = false;

        int prevDeployFractionId;
        int forcedDeployZoneId;			// Definied zone for select deploy zone
        int updatedRectL, updatedRectT, updatedRectR, updatedRectB;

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
            drawControl.Visible = false;
            drawControl.OnDraw += new FastDrawControl.DrawHandler(OnMapDraw);
            drawControl.OnParitalDraw += new FastDrawControl.ParitalDrawHandler(OnParitalDraw);
            rebuildLocked = false;
            isMapChanged = true;
            isAllUnitsUpdated = false;
            forcedDeployZoneId = 0;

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
            delayedStack = (std.DelayedDrawVector*)Module1.new_cppmem(16u);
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
            updatedRectL = Int32.MaxValue;
            updatedRectT = Int32.MaxValue;
            // MinValue + 1 rather than MinValue, so the empty rectangle gives a negative width in
            // EndUpdateHex and nothing is redrawn until a hex is collected.
            updatedRectR = Int32.MinValue + 1;
            updatedRectB = Int32.MinValue + 1;
        }

        unsafe public void UpdateHex(Index* hex_index)
        {
            // The map pointer is read from offset 372 of the logic instance.
            Logic.Extention.Map* map = *(Logic.Extention.Map**)(((byte*)Module1.getLogicInstance()) + 372);
            // With border mode 0 only hexes inside the hex zone count; otherwise the rectangular
            // bounds decide, and hexes outside are dropped without being queued.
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
            DelayedDraw* array = AddHexToUpdate(hex_index);
            Index* pixel_pos = &array->pixel_pos;
            CollectHexRect(pixel_pos);
            // Building and unit labels can extend beyond the hex, so their text rectangles are
            // added to the dirty area as well.
            Logic.Extention.Settlement* building = Module1.FindSettlement(Module1.getLogicInstance(), (Index*)array);
	        if (building != null) 
            {
		        string buildingInfo = MapEditor.Get.GetBuildingInfo(building, false);
		        Rectangle nameTextRect = GetNameTextRect(buildingInfo, pixel_pos);
		        CollectRect(nameTextRect);
	        }
	        Logic.Extention.GameUnitInfo* mapUnit = MapEditor.Get.GetMapUnit((Index*)array, MapEditor.Get.NeedShowAir());
	        if (mapUnit != null) 
            {
		        string unitInfo = MapEditor.Get.GetUnitInfo(mapUnit);
		        Rectangle nameTextRect2 = GetNameTextRect(unitInfo, pixel_pos);
		        CollectRect(nameTextRect2);
	        }
        }

        public void EndUpdateHex(bool update_all_map)
        {
            if (update_all_map)
                drawControl.FullDraw();
            else
                EndUpdateHex();
        }

        public void EndUpdateHex()
		{
			int bottom = updatedRectB;
            int top = updatedRectT;
			int height = bottom - top;
            int left = updatedRectL;
            int width = updatedRectR - left;
			// Width or height of zero or less means no hex was collected since BeginUpdateHex, so
			// no redraw is requested.
			if (width > 0 && height > 0) 
            {
                Rectangle rect = new Rectangle(left, top, width, height);
                drawControl.ParitalDraw(rect);
			}
		}

        public void RefreshView()
        {
            drawControl.FullDraw();
        }

        public void LockVisualUpdates()
        {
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
            updatedRectL = Math.Min(rect.Left, updatedRectL);
            updatedRectT = Math.Min(rect.Top, updatedRectT);
            // Right and Bottom get one added, enlarging the union by a pixel on those sides.
            updatedRectR = Math.Max(rect.Right + 1, updatedRectR);
            updatedRectB = Math.Max(rect.Bottom + 1, updatedRectB);
        }

        unsafe void OnLayerChanged(StdLib.MapLayer* layer)
        {
            // The previous fraction's zone is also redrawn while prevDeployFractionId is
            // non-negative, so an old overlay gets cleared when deploy display is turned off.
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
                int prev = prevDeployFractionId;
                // The old fraction's zone is redrawn before the id switches so its highlight is
                // removed, then the new one is drawn.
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

        unsafe void OnParitalDraw(Graphics g_front, Graphics g_back)
        {
            // While a full rebuild is pending, queued hexes are not drawn; the next full draw
            // covers them.
            if (!isMapChanged)
            {
                // Both the screen and the back buffer are drawn so the buffer stays matched to
                // what is shown and a later full blit keeps the change.
                ProcessDelayedDraw(g_front);
                ProcessDelayedDraw(g_back);
                Module1.clear_DelayedStack(delayedStack);
                isAllUnitsUpdated = false;
            }
        }

        static void DrawInt(Graphics g, int x, int y, int val)
        {
            string str = String.Format(val.ToString());
            SizeF strSize = g.MeasureString(str, textFont);
            // The number is placed with its bottom-right corner at (x, y), over a translucent dark
            // box.
            PointF textPoint = new PointF(x - strSize.Width, y - strSize.Height);
            g.FillRectangle(textBgBrush, (int)textPoint.X, (int)textPoint.Y, (int)strSize.Width, (int)strSize.Height);
            g.DrawString(str, textFont, textFgBrush, textPoint.X, textPoint.Y);
        }

        unsafe static public void DrawBuilding(Graphics g, Index* pixel_pos, Index* hex_size_half, Index* building_offset, Index* building_size, bool use_shade, Image townImage, int fraction_id, Color color, Image orientImage)
        {
	        ImageAttributes attributes = null;
            Brush brush;
	        if(use_shade) 
            {
		        ColorMatrix colorMatrix = new ColorMatrix();
		        colorMatrix.Matrix00 = 1;
		        colorMatrix.Matrix11 = 1;
		        colorMatrix.Matrix22 = 1;
		        // Only alpha is scaled by 0.5, so a shaded building is drawn half transparent with
		        // its colours unchanged.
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
	        if(attributes != null) 
            {
		        Rectangle rect = new Rectangle(building_offset->x + pixel_pos->x, building_offset->y + pixel_pos->y, townImage.Width, townImage.Height);
		        g.DrawImage(townImage, rect, 0, 0, townImage.Width, townImage.Height, GraphicsUnit.Pixel, attributes);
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
