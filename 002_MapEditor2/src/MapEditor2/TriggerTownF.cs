using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MapEditor2
{
    // Town value of a trigger parameter or cut scene: the name of a building (settlement) of the map.
    public class TriggerTownF : Form
    {
        private ComboBox cbEnum;
        private Button btOK;
        private Button btCancel;

        public TriggerTownF()
        {
            cbEnum = new ComboBox();
            cbEnum.DropDownStyle = ComboBoxStyle.DropDownList;
            cbEnum.Location = new Point(10, 5);
            cbEnum.Size = new Size(320, 21);
            btOK = new Button();
            btOK.DialogResult = DialogResult.OK;
            btOK.Location = new Point(170, 40);
            btOK.Text = "#edOk";
            btCancel = new Button();
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new Point(255, 40);
            btCancel.Text = "#edCancel";
            Controls.Add(cbEnum);
            Controls.Add(btOK);
            Controls.Add(btCancel);
            AcceptButton = btOK;
            CancelButton = btCancel;
            ClientSize = new Size(340, 72);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#trpTown";
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        // Names of the named buildings of the map.
        public static unsafe string[] TownNames()
        {
            MapDocument* doc = Module1.GetMapDocument();
            List<string> names = new List<string>();
            for (int i = 0; i < Module1.GetSettlementCount(doc->map); i++)
            {
                string name = new string(Module1.GetCString(&Module1.GetSettlementAt(doc->map, i)->name));
                if (name.Length != 0 && !names.Contains(name))
                    names.Add(name);
            }
            return names.ToArray();
        }

        // UI text of a town value: the localized name of that building when it has one, else the
        // name as stored.
        public static unsafe string GetUIValue(std.NativeString* town)
        {
            string name = new string(Module1.GetCString(town));
            MapDocument* doc = Module1.GetMapDocument();
            for (int i = 0; i < Module1.GetSettlementCount(doc->map); i++)
            {
                Logic.Extention.Settlement* s = Module1.GetSettlementAt(doc->map, i);
                if (new string(Module1.GetCString(&s->name)) == name && !Module1.IsEmpty(&s->locName))
                    return Localization.EditorLocManager.Get.GetLocalized(&s->locName, false, false);
            }
            return name;
        }

        // Lets the user pick a town; on OK the name goes into town.
        public static unsafe bool Select(IWin32Window owner, std.NativeString* town)
        {
            return SelectName(owner, "#trpTown", TownNames(), town);
        }

        // Lets the user pick one of the names (title: #key); on OK it goes into value.
        public static unsafe bool SelectName(IWin32Window owner, string title, string[] names, std.NativeString* value)
        {
            using (TriggerTownF f = new TriggerTownF())
            {
                if (title.Length != 0)
                    f.Text = Localization.EditorLocManager.Get.LocalizeEditorUI(title);
                string current = new string(Module1.GetCString(value));
                TriggerDialogNameSelectF.AddItems(f.cbEnum, names, current);
                if (f.ShowDialog(owner) != DialogResult.OK || f.cbEnum.SelectedIndex < 0)
                    return false;
                Module1.AssignString(value, (string)f.cbEnum.SelectedItem);
                return true;
            }
        }
    }
}
