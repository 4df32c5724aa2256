/*
 * Panel that paints from its own off-screen 24-bit bitmap instead of the framework's double
 * buffering. The owner sizes the bitmap with SetSize and subscribes to two events. OnDraw renders
 * the whole picture into the bitmap, which is then copied to the screen. OnPartialDraw gets both
 * the screen and the bitmap graphics, so it can touch up a few spots on both without a full
 * redraw. FullDraw and PartialDraw only invalidate; OnPaint chooses between the two paths using a
 * flag that PartialDraw sets and each paint clears.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Draw2D
{
    class FastDrawControl : Panel
    {
        /// <summary>
        /// Full-redraw handler. It receives the back buffer's graphics, not the screen's.
        /// </summary>
        public delegate void DrawHandler(Graphics g);
        /// <summary>
        /// Incremental-redraw handler. It receives the screen graphics first and the buffer
        /// graphics second; drawing the same thing on both keeps the buffer in step with what is
        /// shown.
        /// </summary>
        public delegate void PartialDrawHandler(Graphics g_front, Graphics g_back);

        // private data
        DrawHandler onDraw;
        PartialDrawHandler onPartialDraw;
        /// <summary>
        /// Null while either dimension is zero. In that state OnPaint paints plain white and
        /// MeasureString returns zero.
        /// </summary>
        protected Bitmap backBuffer;
        protected Graphics backBufferGraphics;
        /// <summary>
        /// Set by PartialDraw and cleared after every paint and by SetSize. While it is set, the
        /// next paint skips OnDraw and the buffer copy.
        /// </summary>
        protected bool needPartialDraw;
        protected Point scrollPos;

        /// <summary>
        /// Added to the buffer size to give the control's Size. For example, SetSize(300, 200)
        /// makes the control 304 by 204.
        /// </summary>
        protected Size additionalSize = new Size(4, 4);

        // constructors
        public FastDrawControl()
        {
            this.onDraw = null;
            this.onPartialDraw = null;
            this.backBuffer = null;
            this.backBufferGraphics = null;
            this.needPartialDraw = false;
            // With UserPaint, AllPaintingInWmPaint and Opaque set and the framework's double
            // buffer off, the whole surface comes from OnPaint and the bitmap.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.DoubleBuffer, false);
        }

        // public methods
        public void SetSize(int w, int h)
        {
            // Zero in either dimension drops the buffer and shrinks the control to additionalSize.
            if (w == 0 || h == 0)
            {
                if (backBuffer != null)
                {
                    backBufferGraphics.Dispose();
                    backBuffer.Dispose();
                }
                backBuffer = null;
                backBufferGraphics = null;
                this.Size = additionalSize;
            }
            else
            {
                // A bitmap of the same size is kept, so repeated calls with unchanged dimensions
                // only reset the state below.
                if (backBuffer == null || backBuffer.Width != w || backBuffer.Height != h)
                {
                    Size size = new Size(w, h);
                    this.Size = size + additionalSize;
                    if (backBuffer != null)
                    {
                        backBufferGraphics.Dispose();
                        backBuffer.Dispose();
                    }
                    // The old Graphics and bitmap are disposed first. The Graphics is bound to its
                    // bitmap, so it is always recreated with it.
                    backBuffer = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    backBufferGraphics = Graphics.FromImage(backBuffer);
                }
            }
            scrollPos = new Point(0, 0);
            // Any pending partial draw is dropped, so the next paint after a size change redraws
            // fully.
            needPartialDraw = false;
        }

        public void FullDraw()
        {
            // Only invalidates; the drawing happens later in OnPaint, and several calls before one
            // paint collapse into a single paint.
            this.Invalidate();
        }

        public void PartialDraw(Rectangle rect)
        {
            // The flag makes the next paint run only the partial handler, without OnDraw or the
            // buffer copy.
            needPartialDraw = true;
            this.Invalidate();
        }

        public SizeF MeasureString(String str, System.Drawing.Font font)
        {
            if (backBuffer == null)
            {
                return new SizeF(0, 0);
            }
            // Text is measured with the buffer's Graphics, which is the same surface OnDraw
            // handlers draw on.
            return backBufferGraphics.MeasureString(str, font);
        }

        // protected methods
        protected override void OnPaint(PaintEventArgs e)
        {
            if (backBuffer == null)
            {
                e.Graphics.Clear(Color.White);
            }
            else
            {
                // The partial handler runs on every paint, full or partial, and before OnDraw. On
                // a full paint, its screen output is then covered by the buffer copy.
                if (onPartialDraw != null)
                {
                    raise_OnPartialDraw(e.Graphics, backBufferGraphics);
                }
                if (!needPartialDraw)
                {
                    if (onDraw != null)
                    {
                        raise_OnDraw(backBufferGraphics);
                    }
                    // The buffer reaches the screen only on a full paint. On a partial paint, the
                    // handler has already drawn on the screen itself.
                    e.Graphics.DrawImageUnscaled(backBuffer, 0, 0);
                }
                needPartialDraw = false;
            }
        }

        /// <summary>
        /// Left empty so no background is erased before painting; OnPaint covers the whole area
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        public event DrawHandler OnDraw
        {
            // The accessors lock on the instance, so concurrent subscriptions cannot lose a
            // handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onDraw = (DrawHandler)Delegate.Combine(onDraw, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onDraw = (DrawHandler)Delegate.Remove(onDraw, value);
            }
        }
        protected void raise_OnDraw(Graphics g)
        {
            // Copying to a local first means an unsubscription between the test and the call
            // cannot leave a null delegate to invoke.
            DrawHandler handler = onDraw;
            if (handler != null)
            {
                handler(g);
            }
        }
        public event PartialDrawHandler OnPartialDraw
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onPartialDraw = (PartialDrawHandler)Delegate.Combine(onPartialDraw, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onPartialDraw = (PartialDrawHandler)Delegate.Remove(onPartialDraw, value);
            }
        }
        protected void raise_OnPartialDraw(Graphics g_front, Graphics g_back)
        {
            // Same local copy as in raise_OnDraw, for the same reason.
            PartialDrawHandler handler = onPartialDraw;
            if (handler != null)
            {
                handler(g_front, g_back);
            }
        }
    }
}
