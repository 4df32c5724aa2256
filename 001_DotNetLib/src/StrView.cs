/*
 * Draws a sequence of text blocks, clickable references and line breaks inside a panel. Callers
 * build the content with AddText, AddHRef and AddNewLine, optionally preceded by SetFontStyle or
 * SetFontColor, whose settings apply to the next added call only. Painting lays the blocks out
 * left to right, wraps them onto new rows and stores each block's rectangle. Mouse moves hit-test
 * those rectangles to pick the hovered reference and the cursor, and a click invokes that
 * reference's callback. A block's refId is -1 for plain text, -2 for a line break and otherwise
 * the reference's id.
 */
namespace DotNetLib
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxItem(true)]
    public class StrView : Panel
    {
        /// <summary>
        /// Pending style for the next block; each Add method copies it into the block and then
        /// resets it, so styling never leaks into later content.
        /// </summary>
        private struct Modifiers
        {
            public FontStyle fontStyle;
            public FontStyle refFontStyle;
            public Color color;
            public bool useColor;

            public void Reset()
            {
                this.fontStyle = FontStyle.Regular;
                this.refFontStyle = FontStyle.Underline;
                this.color = Color.Black;
                this.useColor = false;
            }

            /// <summary>
            /// Returns the very same instance when the style already matches, so OnPaintEvent can
            /// tell by reference which fonts were created for one block.
            /// </summary>
            public Font ModifyFont(Font font)
            {
                if (font.Style == this.fontStyle)
                {
                    return font;
                }
                return new Font(font, this.fontStyle);
            }

            public Font ModifyRefFont(Font font)
            {
                if (font.Style == this.refFontStyle)
                {
                    return font;
                }
                return new Font(font, this.refFontStyle);
            }

            public Color ModifyColor(Color c)
            {
                if (this.useColor)
                {
                    return this.color;
                }
                return c;
            }
        }

        /// <summary>
        /// One laid-out unit; localRect stays empty until the first paint fills it in, so no
        /// reference can be hovered before then.
        /// </summary>
        private struct BlockInfo
        {
            public string text;
            public int refId;
            public Modifiers modifiers;
            public Rectangle localRect;
            public OnReferenceClick ReferenceClick;
            public object userData;
        }

        /// <summary>
        /// If any setup step throws, the half-built panel is disposed before the exception is
        /// rethrown.
        /// </summary>
        public StrView()
        {
            try
            {
                this.ForeColor = SystemColors.ControlText;
                this.RefColor = Color.Blue;
                this.RefFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Underline);
                this.BackColor = SystemColors.Window;
                this.BorderStyle = BorderStyle.FixedSingle;
                this.blockList = new List<BlockInfo>();
                this.MouseMove += new MouseEventHandler(this.MouseMoveEvent);
                this.MouseLeave += new EventHandler(this.MouseLeaveEvent);
                this.Click += new EventHandler(this.ClickEvent);
                this.Paint += new PaintEventHandler(this.OnPaintEvent);
                this.lastHrefId = 0;
                this.mouseOnBlock = -1;
                this.nextModifiers.Reset();
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        [Category("Appearance")]
        [Description("шрифт гиперссылки")]
        public Font RefFont
        {
            get
            {
                return this.refFont;
            }
            set
            {
                this.refFont = value;
            }
        }

        [Category("Appearance")]
        [Description("цвет гиперссылки")]
        public Color RefColor
        {
            get
            {
                return this.refColor;
            }
            set
            {
                this.refColor = value;
            }
        }

        /// <summary>
        /// Also restarts reference ids at 0 and drops any pending style, then repaints.
        /// </summary>
        public void ClearData()
        {
            this.nextModifiers.Reset();
            this.lastHrefId = 0;
            this.blockList.Clear();
            this.Invalidate();
        }

        /// <summary>
        /// Splits on '\n' and emits the pieces and line breaks in order, all with the same pending
        /// style, which is reset afterwards. For example "ab\ncd\n" gives ab, break, cd, break, and
        /// the empty final piece adds nothing. Text with no '\n', even empty text, becomes a single
        /// block.
        /// </summary>
        public void AddText(string text)
        {
            var array = text.Split(new char[]
            {
                '\n'
            });
            if (array.Length <= 1)
            {
                var item = new BlockInfo { text = text, refId = -1, ReferenceClick = null, userData = null, modifiers = this.nextModifiers };
                this.blockList.Add(item);
            }
            else
            {
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i].Length > 0)
                    {
                        var item = new BlockInfo { text = array[i], refId = -1, ReferenceClick = null, userData = null, modifiers = this.nextModifiers };
                        this.blockList.Add(item);
                    }
                    // A break goes between pieces, never after the last one, so "ab\n" yields the
                    // block ab and exactly one break.
                    if (i != array.Length - 1)
                    {
                        var lineBreak = new BlockInfo { text = null, refId = -2, ReferenceClick = null, userData = null, modifiers = this.nextModifiers };
                        this.blockList.Add(lineBreak);
                    }
                }
            }
            this.nextModifiers.Reset();
        }

        /// <summary>
        /// Ids count up from 0 since construction or ClearData; the returned id is the one the
        /// callback later receives.
        /// </summary>
        public int AddHRef(string text, OnReferenceClick on_click, object user_data)
        {
            var item = new BlockInfo { text = text, refId = this.lastHrefId, ReferenceClick = on_click, userData = user_data, modifiers = this.nextModifiers };
            this.blockList.Add(item);
            this.nextModifiers.Reset();
            return this.lastHrefId++;
        }

        public int AddHRef(string text, OnReferenceClick on_click)
        {
            return this.AddHRef(text, on_click, null);
        }

        public void AddNewLine()
        {
            var item = new BlockInfo { text = null, refId = -2, ReferenceClick = null, userData = null, modifiers = this.nextModifiers };
            this.blockList.Add(item);
            this.nextModifiers.Reset();
        }

        /// <summary>
        /// References keep their underline whatever style is chosen: Bold gives Bold for text and
        /// Bold | Underline for a reference.
        /// </summary>
        public void SetFontStyle(FontStyle fs)
        {
            this.nextModifiers.fontStyle = fs;
            this.nextModifiers.refFontStyle = (fs | FontStyle.Underline);
        }

        public void SetFontColor(Color c)
        {
            this.nextModifiers.color = c;
            this.nextModifiers.useColor = true;
        }

        /// <summary>
        /// Lays out and draws every block from the top-left corner, recording each block's
        /// rectangle for the mouse handlers.
        /// </summary>
        private void OnPaintEvent(object sender, PaintEventArgs e)
        {
            PointF location = new PointF(0f, 0f);
            // Line breaks advance by the height of one "Й" in the taller of the plain and the
            // reference font.
            SizeF plainSize = e.Graphics.MeasureString("Й", this.Font);
            SizeF refSize = e.Graphics.MeasureString("Й", this.RefFont);
            float lineHeight = Math.Max(refSize.Height, plainSize.Height);
            for (int i = 0; i < this.blockList.Count; i++)
            {
                var item = this.blockList[i];
                SizeF blockSize = SizeF.Empty;
                Font font;
                Brush brush;
                if (item.refId == -1)
                {
                    font = item.modifiers.ModifyFont(this.Font);
                    brush = new SolidBrush(item.modifiers.ModifyColor(this.ForeColor));
                }
                else
                {
                    font = item.modifiers.ModifyRefFont(this.RefFont);
                    brush = new SolidBrush(item.modifiers.ModifyColor(this.RefColor));
                }
                // A line break returns to the left edge and moves down one lineHeight; its
                // blockSize stays empty, so its stored rectangle has zero size and is never hit.
                if (item.refId == -2)
                {
                    location.X = 0f;
                    location.Y += lineHeight;
                }
                else
                {
                    blockSize = e.Graphics.MeasureString(item.text, font);
                    // A block that would cross the right edge starts a new row, lowered by its own
                    // height rather than lineHeight; with width 100, x 80 and a block 30 wide, the
                    // block moves to x 0. A block wider than the client area is still drawn whole
                    // at x 0.
                    if (location.X + blockSize.Width > this.ClientRectangle.Width)
                    {
                        location.X = 0f;
                        location.Y += blockSize.Height;
                    }
                }
                e.Graphics.DrawString(item.text, font, brush, location);
                brush.Dispose();
                // A styled copy made for this block alone is released; the control's own fonts stay.
                if (font != this.Font && font != this.RefFont)
                {
                    font.Dispose();
                }
                item.localRect = new Rectangle((int)location.X, (int)location.Y, (int)blockSize.Width, (int)blockSize.Height);
                // BlockInfo is a struct, so item is a copy; writing it back is what makes the
                // rectangle visible to ProcessMouseCursor.
                this.blockList[i] = item;
                if (item.refId != -2)
                {
                    location.X += blockSize.Width;
                }
            }
            // Layout may have moved blocks under a still cursor, so the hover state is recomputed
            // from the current mouse position.
            this.ProcessMouseCursor(this.PointToClient(Cursor.Position));
        }

        private void MouseMoveEvent(object sender, MouseEventArgs e)
        {
            this.ProcessMouseCursor(e.Location);
        }

        private void MouseLeaveEvent(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Acts on the block picked by the last hit test rather than on the click point; a
        /// reference without a callback does nothing.
        /// </summary>
        private void ClickEvent(object sender, EventArgs e)
        {
            if (this.mouseOnBlock >= 0)
            {
                var item = this.blockList[this.mouseOnBlock];
                if (item.refId >= 0 && item.ReferenceClick != null)
                {
                    item.ReferenceClick(item.refId, item.userData);
                }
            }
        }

        /// <summary>
        /// Scans the blocks in list order and stops at the first reference whose rectangle contains
        /// pos, showing the hand cursor and remembering its index. With no match, the cursor is set
        /// to default and mouseOnBlock becomes -1. An empty list leaves the cursor unchanged.
        /// </summary>
        private void ProcessMouseCursor(Point pos)
        {
            int i = 0;
            while (i < this.blockList.Count)
            {
                var item = this.blockList[i];
                if (item.refId >= 0)
                {
                    if (item.localRect.Contains(pos.X, pos.Y))
                    {
                        Cursor.Current = Cursors.Hand;
                        this.mouseOnBlock = i;
                        return;
                    }
                }
                Cursor.Current = Cursors.Default;
                i++;
            }
            this.mouseOnBlock = -1;
        }

        private Font refFont;
        private Color refColor;
        private Modifiers nextModifiers;
        private List<BlockInfo> blockList;
        /// <summary>
        /// Index into blockList of the hovered reference, or -1 for none.
        /// </summary>
        private int mouseOnBlock;
        private int lastHrefId;
    }
}
