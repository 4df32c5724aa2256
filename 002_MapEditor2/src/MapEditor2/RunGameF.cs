/*
 * Builds a dialog with a faction list, a difficulty list and a read-only log, and fills the
 * faction list from the current document's scenario. Play saves the map if needed, then passes the
 * file name, faction id and difficulty index to Module1.RunGame, whose writer output becomes the
 * log text. ShowRunDialog creates one instance, shows it modally over the main form and disposes
 * it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MapEditor2
{
    // File > Play: runs the game (Module1.RunGame, the game program's stand-in) on the saved map
    // with the chosen faction and difficulty, showing its log.
    public unsafe class RunGameF : Form
    {
        private ComboBox cbFraction;
        private ComboBox cbDifficulty;
        private TextBox tbLog;
        /// <summary>
        /// Parallel to cbFraction.Items: entry i is the scenario faction id behind combo item i, so
        /// a selected index maps back to an id.
        /// </summary>
        private int[] fractionIds;

        public RunGameF()
        {
            ClientSize = new Size(430, 275);
            cbFraction = new ComboBox();
            cbFraction.DropDownStyle = ComboBoxStyle.DropDownList;
            cbFraction.Location = new Point(8, 8);
            cbFraction.Size = new Size(200, 21);
            cbDifficulty = new ComboBox();
            cbDifficulty.DropDownStyle = ComboBoxStyle.DropDownList;
            cbDifficulty.Location = new Point(216, 8);
            cbDifficulty.Size = new Size(120, 21);
            // The item position (0 easy, 1 normal, 2 hard) is what OnRun passes as the difficulty.
            cbDifficulty.Items.AddRange(new object[] { "#edEasy", "#edNormal", "#edHard" });
            tbLog = new TextBox();
            tbLog.Multiline = true;
            tbLog.ReadOnly = true;
            tbLog.ScrollBars = ScrollBars.Vertical;
            tbLog.Location = new Point(8, 36);
            tbLog.Size = new Size(414, 200);
            tbLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Button bRun = new Button();
            bRun.Location = new Point(266, 244);
            bRun.Text = "#mainPlay";
            bRun.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            bRun.Click += new EventHandler(OnRun);
            Button bClose = new Button();
            bClose.Location = new Point(347, 244);
            bClose.Text = "#edClose";
            bClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            bClose.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { cbFraction, cbDifficulty, tbLog, bRun, bClose });
            AcceptButton = bRun;
            CancelButton = bClose;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainPlay";
            Localization.EditorLocManager.Get.LocalizeForm(this, null);

            MapDocument* doc = Module1.GetMapDocument();
            Logic.ScenarioFractions* fractions = Module1.GetScenarioFractions(Module1.GetDocumentScenario(doc));
            fractionIds = new int[fractions->Count];
            for (int i = 0; i < fractionIds.Length; i++)
            {
                fractionIds[i] = fractions->At(i)->id;
                cbFraction.Items.Add(Module1.GetFractionName(doc, fractionIds[i]));
            }
            // With no factions nothing is selected, and OnRun then passes 0 as the faction id.
            cbFraction.SelectedIndex = fractionIds.Length > 0 ? 0 : -1;
            // The stored difficulty is clamped to the three items. For example, 5 selects index 2
            // and -1 selects index 0.
            cbDifficulty.SelectedIndex = Math.Max(0, Math.Min(2, MapEditor.Get.Difficulty));
        }

        // The map must be saved first (the game reads the file).
        private void OnRun(object sender, EventArgs e)
        {
            MapDocument* doc = Module1.GetMapDocument();
            if (Module1.HasDocumentChanges(doc) || Module1.IsEmpty(Module1.GetDocumentName(doc)))
                MapEditor.Get.Save(true);
            string file = new string(Module1.GetCString(Module1.GetDocumentName(doc)));
            StringWriter log = new StringWriter();
            // The check is repeated after saving because the save may not have happened. In that
            // case only the not-saved message is logged and the game is not started.
            if (file.Length == 0 || Module1.HasDocumentChanges(doc))
                log.WriteLine(Localization.EditorLocManager.Get.LocalizeEditorUI("#runNotSaved"));
            else
                Module1.RunGame(file, cbFraction.SelectedIndex >= 0 ? fractionIds[cbFraction.SelectedIndex] : 0, cbDifficulty.SelectedIndex, log);
            // Each run replaces the log text instead of appending to it.
            tbLog.Text = log.ToString();
        }

        public static void ShowRunDialog()
        {
            using (RunGameF f = new RunGameF())
                f.ShowDialog(MapEditor.Get.GetMainF());
        }
    }
}
