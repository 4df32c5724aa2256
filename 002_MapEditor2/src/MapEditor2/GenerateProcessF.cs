/*
 * Runs map generation from a modal dialog. Each press of Start creates a fresh map, either from
 * the current map's settings or from sizes asked for in NewMapF. It then calls
 * Module1.RunMapGenerator on that map with the chosen seed and shows the collected log text. A
 * successful run marks the document modified, turns the Close button into an OK result and, with
 * autoclose, closes the dialog at once. GenerateMap creates the dialog, can start a run as soon as
 * it appears, and afterwards reports whether a map was generated and whether the play box was
 * ticked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MapEditor2
{
    // File > Generate: makes a new map of the chosen size and runs the map generator on it
    // (Module1.RunMapGenerator, the generator program's stand-in), showing its log.
    public unsafe class GenerateProcessF : Form
    {
        private NumericUpDown edSeed;
        private CheckBox cbRunGame;
        private TextBox tbLog;
        private Button bStart;
        private Button bClose;
        /// <summary>
        /// When set, a successful run closes the dialog with OK immediately.
        /// </summary>
        private bool autoclose;
        /// <summary>
        /// Result of the latest run only; each Start overwrites it, and GenerateMap returns it.
        /// </summary>
        private bool generated;

        public GenerateProcessF()
        {
            ClientSize = new Size(430, 275);
            Label l = new Label();
            l.Location = new Point(8, 10);
            l.Size = new Size(100, 20);
            l.Text = "#genSeed";
            edSeed = new NumericUpDown();
            edSeed.Location = new Point(110, 8);
            edSeed.Size = new Size(100, 20);
            // Minimum stays at the NumericUpDown default of 0, so a seed is always in
            // 0..int.MaxValue and the int cast in OnStart cannot overflow.
            edSeed.Maximum = int.MaxValue;
            cbRunGame = new CheckBox();
            cbRunGame.Location = new Point(220, 8);
            cbRunGame.Size = new Size(200, 20);
            cbRunGame.Text = "#mainPlay";
            tbLog = new TextBox();
            tbLog.Multiline = true;
            tbLog.ReadOnly = true;
            tbLog.ScrollBars = ScrollBars.Vertical;
            tbLog.Location = new Point(8, 36);
            tbLog.Size = new Size(414, 200);
            tbLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            bStart = new Button();
            bStart.Location = new Point(266, 244);
            bStart.Text = "#mainGenerate";
            bStart.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            bStart.Click += new EventHandler(OnStart);
            bClose = new Button();
            bClose.Location = new Point(347, 244);
            bClose.Text = "#edClose";
            bClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            bClose.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { l, edSeed, cbRunGame, tbLog, bStart, bClose });
            AcceptButton = bStart;
            CancelButton = bClose;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainGenerate";
            // Environment.TickCount can be negative; masking with int.MaxValue clears the sign bit
            // so the value fits the range above, e.g. -5 becomes 2147483643.
            edSeed.Value = Environment.TickCount & int.MaxValue;
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        // Asks for the map size (unless isDefault: the current map's), creates the map and runs
        // the generator on it.
        private void OnStart(object sender, EventArgs e)
        {
            // Starts from a native copy of the current map's MapInfo, which is what a default run
            // uses unchanged.
            MapInfo* info = Module1.CopyConstructMapInfo((MapInfo*)Module1.@new((uint)sizeof(MapInfo)), &Module1.GetMapDocument()->MapInfo);
            try
            {
                // A cancelled size dialog returns here, before any new map exists; the finally
                // block still frees the copy.
                if (!isDefault && !NewMapF.CreateNewMap(info))
                    return;
                MapEditor.Get.NewMap(info);
            }
            finally
            {
                // The MapInfo copy is destroyed and freed whether the map was created, the dialog
                // was cancelled or an exception was thrown.
                Module1.DestructMapInfo(info);
                Module1.delete(info);
            }
            StringWriter log = new StringWriter();
            // The generator writes its messages into this StringWriter, which is copied into the
            // log box whether or not the run succeeded.
            generated = Module1.RunMapGenerator(Module1.GetMapDocument(), (int)edSeed.Value, log);
            tbLog.Text = log.ToString();
            // The view and unit view are rebuilt after every run, since NewMap has already
            // replaced the map even if generation failed.
            MapView.Get.RebuildMap();
            MapEditor.Get.UpdateUnitView(true);
            if (generated)
            {
                Module1.SetModified(Module1.GetMapDocument(), true);
                // From now on closing with the Close button or Esc also returns OK, though
                // GenerateMap reads generated rather than the dialog result.
                bClose.DialogResult = DialogResult.OK;
                if (autoclose)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        /// <summary>
        /// Set by GenerateMap before the dialog is shown; when true, OnStart skips the size dialog.
        /// </summary>
        private bool isDefault;

        /// <summary>
        /// True when a map was generated; *run_in_game tells whether the user asked to play it.
        /// isDefault starts at once with the current map size.
        /// </summary>
        public static bool GenerateMap(bool isDefault, bool autoclose, bool* run_in_game)
        {
            using (GenerateProcessF f = new GenerateProcessF())
            {
                f.isDefault = isDefault;
                f.autoclose = autoclose;
                if (isDefault)
                    f.Shown += new EventHandler(f.OnStart);
                f.ShowDialog(MapEditor.Get.GetMainF());
                // run_in_game may be null; otherwise it is true only after a successful run with
                // the play box ticked.
                if (run_in_game != null)
                    *run_in_game = f.generated && f.cbRunGame.Checked;
                return f.generated;
            }
        }
    }
}
