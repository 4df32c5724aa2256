/*
 * Holds drawing sizes, offsets, line widths and marker bitmaps for one map scale as plain public
 * fields; nothing in the class sets or derives them.
 */
using System.Drawing;
using Logic;

namespace MapEditor2
{
    #region VCBridge
    //--------------------------------------------------------------------------------------------
    class MapScaleInfo
    {
        public Size hexSize;
        public Size structureSize;
        public Size unitSize;
        public Point nameOffs;
        public float fontSize;
        public int hexRowDist;
        public float scaleCoeff;
        public Bitmap markerRed;
        public Bitmap markerGreen;
        public Bitmap deploy;
        public Bitmap selectionMask;
        public int riverWidth;
        public int roadWidth;
        public int impassableWidth;
    }

    #endregion // VCBridge
}
