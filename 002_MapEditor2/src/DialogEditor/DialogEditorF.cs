/*
 * Edits the game's dialogs through an EditorController. The left list shows the dialogs, and the
 * right side shows the selected dialog's name, its slots (each a name plus a unit) and its ordered
 * lines. Button, menu and list actions call the controller. The controller's events (dialog list,
 * active dialog, slots, lines, name) then refill the controls by reading native structures through
 * pointers. Closing the window only hides it, so the controller subscriptions made at construction
 * stay in place.
 */
using System.ComponentModel;
namespace DialogEditor
{
    using CommonTools;
    using DotNetLib;
    using global::MapEditor2;
    using Localization;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [DesignerCategory("Form")]
    internal unsafe partial class DialogEditorF : Form
    {
        // Methods
        public DialogEditorF(EditorController _controller)
        {
            // The controller must be set before BuildListsAndWireEvents runs, because that method
            // subscribes to controller events.
            this.controller = _controller;
            // InitializeComponent must run first: BuildListsAndWireEvents adds the list controls to
            // grpSlots and grpMessages and uses ttMain and imageList1, which are created there.
            this.InitializeComponent();
            this.BuildListsAndWireEvents();
            // Localization runs last so it also reaches the list controls added by
            // BuildListsAndWireEvents; design-time texts like "#dlgName" are keys, not display text.
            EditorLocManager.Get.LocalizeForm(this, this.ttMain);
        }

        /// <summary>
        /// Only an explicit dispose releases the container, which owns imageList1 and ttMain. Base
        /// then disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void DialogEditorF_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps this instance, its state and its controller
            // handlers alive. Reopening it from the module menu shows the same window.
            e.Cancel = true;
            base.Hide();
        }

        private void DialogSelectedIndexChanged(object sender, EventArgs e)
        {
            // With MultiSelect off there is at most one index. ListView raises this event with an
            // empty selection while the selection moves between items, and this check skips that
            // interim call.
            if (lstDialogs.SelectedIndices.Count > 0)
            {
                // OnActiveDialogChanged checks Selected before setting it, so a selection made
                // here by the user is not set a second time.
                this.controller.SelectDialog(this.lstDialogs.SelectedIndices[0]);
            }
        }

        private void OnDialogNameFocusGained(object sender, EventArgs e)
        {
            // The text present at focus counts as "unchanged". Typing it back turns the field
            // black again instead of flagging it as a name in use.
            this.initDialogNameText = this.edDialogName.Text;
            this.edDialogName.ForeColor = Color.Black;
        }

        private void OnDialogNameFocusLost(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The slot and line lists are created in code here, not in InitializeComponent.
        /// </summary>
        private void BuildListsAndWireEvents()
        {
            this.initDialogNameText = "";
            this.lstSlots = new ListViewControl(this.ttMain, 3);
            this.lstMessages = new ListViewControl(this.ttMain);
            // Both lists share imageList1. Slot i uses image i and each line uses its speaker's
            // slot index, so a line shows the same icon as its speaker.
            this.lstSlots.Images = this.imageList1;
            // Only lines get up and down buttons. Slot order stays fixed, which keeps the slot
            // indexes that lines refer to stable.
            this.lstSlots.EnableUpDown = false;
            this.lstSlots.OnItemAdd += new ListViewControlEvent(this.OnSlotItemAdd);
            this.lstSlots.OnItemEdit += new ListViewControlEvent(this.OnSlotItemEdit);
            this.lstSlots.OnItemRemove += new ListViewControlEvent(this.OnSlotItemRemove);
            this.lstMessages.Images = this.imageList1;
            this.lstMessages.OnItemUp += new ListViewControlEvent(this.OnMessageUp);
            this.lstMessages.OnItemDown += new ListViewControlEvent(this.OnMessageDown);
            this.lstMessages.OnItemAdd += new ListViewControlEvent(this.OnMessageAdd);
            this.lstMessages.OnItemEdit += new ListViewControlEvent(this.OnMessageEdit);
            this.lstMessages.OnItemRemove += new ListViewControlEvent(this.OnMessageRemove);
            this.grpSlots.Controls.Add(this.lstSlots);
            this.grpMessages.Controls.Add(this.lstMessages);
            // The lists are refilled in these handlers rather than right after each controller
            // call. A change made by any caller of the controller therefore reaches this window.
            this.controller.OnDialogListChanged += new ControllerEvent(this.OnDialogListChanged);
            this.controller.OnActiveDialogChanged += new ControllerEvent(this.OnActiveDialogChanged);
            this.controller.OnSlotListChanged += new ControllerEvent(this.OnSlotListChanged);
            this.controller.OnMessageListChanged += new ControllerEvent(this.OnMessageListChanged);
            this.controller.OnDialogNameChanged += new ControllerEvent(this.OnDialogNameChanged);
            this.btTaskAdd.Click += new EventHandler(this.OnDialogAdd);
            this.btTaskRemove.Click += new EventHandler(this.OnDialogRemove);
            this.btTaskCut.Click += new EventHandler(this.OnDialogCut);
            this.btTaskCopy.Click += new EventHandler(this.OnDialogCopy);
            this.btTaskPaste.Click += new EventHandler(this.OnDialogPaste);
            this.edDialogName.GotFocus += new EventHandler(this.OnDialogNameFocusGained);
            this.edDialogName.LostFocus += new EventHandler(this.OnDialogNameFocusLost);
            this.edDialogName.KeyPress += new KeyPressEventHandler(this.OnDialogNameKeyPress);
            this.edDialogName.TextChanged += new EventHandler(this.OnDialogNameTextChanged);
            this.btApplyTaskName.Click += new EventHandler(this.OnDialogNameApply);
            this.lstDialogs.SelectedIndexChanged += new EventHandler(this.DialogSelectedIndexChanged);
        }

        /// <summary>
        /// Docked controls lay out in reverse of the order they were added. In grpAllProperties,
        /// pDialogProperty docks to the top first, grpSlots goes below it, and grpMessages fills
        /// what is left. The Location values (16, 40, 270) match that order. In the form, groupBox2
        /// docks left, splitter1 follows, and grpAllProperties fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DialogEditorF));
            this.groupBox2 = new GroupBox();
            this.lstDialogs = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.imageList1 = new ImageList(this.components);
            this.btTaskPaste = new Button();
            this.btTaskCut = new Button();
            this.btTaskCopy = new Button();
            this.btTaskRemove = new Button();
            this.btTaskAdd = new Button();
            this.mnMain = new MainMenu();
            this.menuItem1 = new MenuItem();
            this.mFileSave = new MenuItem();
            this.menuItem9 = new MenuItem();
            this.mFileClose = new MenuItem();
            this.menuItem3 = new MenuItem();
            this.mnLocReload = new MenuItem();
            this.menuItem5 = new MenuItem();
            this.menuItem16 = new MenuItem();
            this.menuItem17 = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.ttMain = new ToolTip(this.components);
            this.btApplyTaskName = new Button();
            this.splitter1 = new Splitter();
            this.grpAllProperties = new GroupBox();
            this.grpMessages = new GroupBox();
            this.grpSlots = new GroupBox();
            this.pDialogProperty = new Panel();
            this.edDialogName = new TextBox();
            this.label2 = new Label();
            this.groupBox2.SuspendLayout();
            this.grpAllProperties.SuspendLayout();
            this.pDialogProperty.SuspendLayout();
            base.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lstDialogs);
            this.groupBox2.Controls.Add(this.btTaskPaste);
            this.groupBox2.Controls.Add(this.btTaskCut);
            this.groupBox2.Controls.Add(this.btTaskCopy);
            this.groupBox2.Controls.Add(this.btTaskRemove);
            this.groupBox2.Controls.Add(this.btTaskAdd);
            this.groupBox2.Dock = DockStyle.Left;
            this.groupBox2.Location = new Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(280, 553);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "#dlgDialogList";
            // 
            // lstDialogs
            // 
            this.lstDialogs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstDialogs.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            this.lstDialogs.HeaderStyle = ColumnHeaderStyle.None;
            this.lstDialogs.HideSelection = false;
            this.lstDialogs.Location = new Point(5, 20);
            this.lstDialogs.MultiSelect = false;
            this.lstDialogs.Name = "lstDialogs";
            this.lstDialogs.Size = new Size(270, 490);
            this.lstDialogs.SmallImageList = this.imageList1;
            this.lstDialogs.TabIndex = 11;
            this.lstDialogs.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 220;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new Size(24, 24);
            this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            // 
            // btTaskPaste
            // 
            this.btTaskPaste.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btTaskPaste.FlatStyle = FlatStyle.Flat;
            this.btTaskPaste.Image = (Image)resources.GetObject("btTaskPaste.Image");
            this.btTaskPaste.Location = new Point(75, 515);
            this.btTaskPaste.Name = "btTaskPaste";
            this.btTaskPaste.Size = new Size(32, 32);
            this.btTaskPaste.TabIndex = 10;
            this.ttMain.SetToolTip(this.btTaskPaste, "#dlgPasteDialogHint");
            // 
            // btTaskCut
            // 
            this.btTaskCut.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btTaskCut.FlatStyle = FlatStyle.Flat;
            this.btTaskCut.Image = (Image)resources.GetObject("btTaskCut.Image");
            this.btTaskCut.Location = new Point(5, 515);
            this.btTaskCut.Name = "btTaskCut";
            this.btTaskCut.Size = new Size(32, 32);
            this.btTaskCut.TabIndex = 9;
            this.ttMain.SetToolTip(this.btTaskCut, "#dlgCutDialogHint");
            // 
            // btTaskCopy
            // 
            this.btTaskCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btTaskCopy.FlatStyle = FlatStyle.Flat;
            this.btTaskCopy.Image = (Image)resources.GetObject("btTaskCopy.Image");
            this.btTaskCopy.Location = new Point(40, 515);
            this.btTaskCopy.Name = "btTaskCopy";
            this.btTaskCopy.Size = new Size(32, 32);
            this.btTaskCopy.TabIndex = 8;
            this.ttMain.SetToolTip(this.btTaskCopy, "#dlgCopyDialogHint");
            // 
            // btTaskRemove
            // 
            this.btTaskRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btTaskRemove.FlatStyle = FlatStyle.Flat;
            this.btTaskRemove.Image = (Image)resources.GetObject("btTaskRemove.Image");
            this.btTaskRemove.Location = new Point(240, 515);
            this.btTaskRemove.Name = "btTaskRemove";
            this.btTaskRemove.Size = new Size(32, 32);
            this.btTaskRemove.TabIndex = 2;
            this.ttMain.SetToolTip(this.btTaskRemove, "#dlgDeleteDialogHint");
            // 
            // btTaskAdd
            // 
            this.btTaskAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btTaskAdd.FlatStyle = FlatStyle.Flat;
            this.btTaskAdd.Image = (Image)resources.GetObject("btTaskAdd.Image");
            this.btTaskAdd.Location = new Point(205, 515);
            this.btTaskAdd.Name = "btTaskAdd";
            this.btTaskAdd.Size = new Size(32, 32);
            this.btTaskAdd.TabIndex = 1;
            this.ttMain.SetToolTip(this.btTaskAdd, "#dlgAddDialogHint");
            // 
            // mnMain
            // 
            this.mnMain.MenuItems.AddRange(new MenuItem[] { this.menuItem1, this.menuItem3, this.menuItem5 });
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new MenuItem[] { this.mFileSave, this.menuItem9, this.mFileClose });
            this.menuItem1.Text = "#menuFile";
            // 
            // mFileSave
            // 
            this.mFileSave.Index = 0;
            this.mFileSave.Text = "#menuSave";
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 1;
            this.menuItem9.Text = "-";
            // 
            // mFileClose
            // 
            this.mFileClose.Index = 2;
            this.mFileClose.Text = "#menuClose";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.MenuItems.AddRange(new MenuItem[] { this.mnLocReload });
            this.menuItem3.Text = "#menuLocalization";
            // 
            // mnLocReload
            // 
            this.mnLocReload.Index = 0;
            this.mnLocReload.Text = "#menuReload";
            this.mnLocReload.Click += new EventHandler(this.mnLocReload_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 2;
            this.menuItem5.MenuItems.AddRange(new MenuItem[] { this.menuItem16, this.menuItem17, this.menuItem2 });
            this.menuItem5.Text = "#menuModule";
            // 
            // menuItem16
            // 
            this.menuItem16.Index = 0;
            this.menuItem16.Shortcut = Shortcut.F5;
            this.menuItem16.Text = "#menuMapEditor";
            this.menuItem16.Click += new EventHandler(this.OnMainFrameShow);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 1;
            this.menuItem17.Shortcut = Shortcut.F6;
            this.menuItem17.Text = "#menuTriggerEditor";
            this.menuItem17.Click += new EventHandler(this.OnTriggersShow);
            // 
            // menuItem2
            // 
            this.menuItem2.Checked = true;
            this.menuItem2.Index = 2;
            this.menuItem2.Shortcut = Shortcut.F7;
            this.menuItem2.Text = "#menuDialogEditor";
            // 
            // btApplyTaskName
            // 
            this.btApplyTaskName.FlatStyle = FlatStyle.Flat;
            this.btApplyTaskName.Image = (Image)resources.GetObject("btApplyTaskName.Image");
            this.btApplyTaskName.Location = new Point(225, 0);
            this.btApplyTaskName.Name = "btApplyTaskName";
            this.btApplyTaskName.Size = new Size(30, 20);
            this.btApplyTaskName.TabIndex = 19;
            this.ttMain.SetToolTip(this.btApplyTaskName, "#edApply");
            // 
            // splitter1
            // 
            this.splitter1.Location = new Point(280, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(3, 553);
            this.splitter1.TabIndex = 13;
            this.splitter1.TabStop = false;
            // 
            // grpAllProperties
            // 
            this.grpAllProperties.Controls.Add(this.grpMessages);
            this.grpAllProperties.Controls.Add(this.grpSlots);
            this.grpAllProperties.Controls.Add(this.pDialogProperty);
            this.grpAllProperties.Dock = DockStyle.Fill;
            this.grpAllProperties.Location = new Point(283, 0);
            this.grpAllProperties.Name = "grpAllProperties";
            this.grpAllProperties.Size = new Size(509, 553);
            this.grpAllProperties.TabIndex = 14;
            this.grpAllProperties.TabStop = false;
            this.grpAllProperties.Text = "#dlgDialog";
            // 
            // grpMessages
            // 
            this.grpMessages.Dock = DockStyle.Fill;
            this.grpMessages.Location = new Point(3, 270);
            this.grpMessages.Name = "grpMessages";
            this.grpMessages.Size = new Size(503, 280);
            this.grpMessages.TabIndex = 13;
            this.grpMessages.TabStop = false;
            this.grpMessages.Text = "#dlgCues";
            // 
            // grpSlots
            // 
            this.grpSlots.Dock = DockStyle.Top;
            this.grpSlots.Location = new Point(3, 40);
            this.grpSlots.Name = "grpSlots";
            this.grpSlots.Size = new Size(503, 230);
            this.grpSlots.TabIndex = 12;
            this.grpSlots.TabStop = false;
            this.grpSlots.Text = "#dlgActors";
            // 
            // pDialogProperty
            // 
            this.pDialogProperty.Controls.Add(this.btApplyTaskName);
            this.pDialogProperty.Controls.Add(this.edDialogName);
            this.pDialogProperty.Controls.Add(this.label2);
            this.pDialogProperty.Dock = DockStyle.Top;
            this.pDialogProperty.Location = new Point(3, 16);
            this.pDialogProperty.Name = "pDialogProperty";
            this.pDialogProperty.Size = new Size(503, 24);
            this.pDialogProperty.TabIndex = 9;
            // 
            // edDialogName
            // 
            this.edDialogName.Location = new Point(45, 0);
            this.edDialogName.Name = "edDialogName";
            this.edDialogName.Size = new Size(180, 20);
            this.edDialogName.TabIndex = 13;
            this.edDialogName.Text = "edDialogName";
            // 
            // label2
            // 
            this.label2.Location = new Point(5, 5);
            this.label2.Name = "label2";
            this.label2.Size = new Size(80, 20);
            this.label2.TabIndex = 11;
            this.label2.Text = "#dlgName";
            // 
            // DialogEditorF
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(792, 553);
            base.Controls.Add(this.grpAllProperties);
            base.Controls.Add(this.splitter1);
            base.Controls.Add(this.groupBox2);
            base.Icon = (Icon)resources.GetObject("$this.Icon");
            base.Menu = this.mnMain;
            base.Name = "DialogEditorF";
            this.Text = "DialogEditorF";
            base.Closing += new CancelEventHandler(this.DialogEditorF_Closing);
            this.groupBox2.ResumeLayout(false);
            this.grpAllProperties.ResumeLayout(false);
            this.pDialogProperty.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private void mnLocReload_Click(object sender, EventArgs e)
        {
            EditorLocManager.Get.Reload();
        }

        /// <summary>
        /// These buttons act on the controller's current selection. OnActiveDialogChanged enables
        /// Remove, Cut and Copy only while a dialog is selected.
        /// </summary>
        private void OnDialogAdd(object sender, EventArgs e)
        {
            this.controller.AddDialog();
        }

        private void OnDialogCopy(object sender, EventArgs e)
        {
            this.controller.CopyToClipboard();
        }

        private void OnDialogCut(object sender, EventArgs e)
        {
            this.controller.CutToClipboard();
        }

        private void OnDialogPaste(object sender, EventArgs e)
        {
            this.controller.PasteFromClipboard();
        }

        private void OnDialogRemove(object sender, EventArgs e)
        {
            this.controller.RemoveDialog();
        }

        private void OnMainFrameShow(object sender, EventArgs e)
        {
            MapEditor.Get.ShowMainForm();
        }

        private void OnMessageDown(ListViewControl sender, ListViewItemEventArgs e)
        {
            if (this.controller.GetSelectedDialog() != null)
            {
                // GetSelectedIndex gives a negative value when no line is selected, and that case
                // is skipped. The up, remove and slot-remove handlers follow the same pattern.
                int selectedIndex = this.lstMessages.GetSelectedIndex();
                if (selectedIndex >= 0)
                {
                    this.controller.DownMessage(selectedIndex);
                }
            }
        }

        private void OnMessageRemove(ListViewControl sender, ListViewItemEventArgs e)
        {
            if (this.controller.GetSelectedDialog() != null)
            {
                int selectedIndex = this.lstMessages.GetSelectedIndex();
                if (selectedIndex >= 0)
                {
                    this.controller.DeleteMessage(selectedIndex);
                }
            }
        }

        private void OnMessageUp(ListViewControl sender, ListViewItemEventArgs e)
        {
            if (this.controller.GetSelectedDialog() != null)
            {
                int selectedIndex = this.lstMessages.GetSelectedIndex();
                if (selectedIndex >= 0)
                {
                    this.controller.UpMessage(selectedIndex);
                }
            }
        }

        private void OnSlotItemRemove(ListViewControl sender, ListViewItemEventArgs e)
        {
            if (this.controller.GetSelectedDialog() != null)
            {
                int selectedIndex = this.lstSlots.GetSelectedIndex();
                // When the slot is deleted, the lines are rebuilt because their labels and icons
                // are looked up by slot index.
                if ((selectedIndex >= 0) && this.controller.DeleteSlot(selectedIndex))
                {
                    this.UpdateMessageIcons();
                }
            }
        }

        /// <summary>
        /// Rebuilds the dialog list from the controller; the active dialog is selected by
        /// OnActiveDialogChanged, which the controller fires next.
        /// </summary>
        private unsafe void OnDialogListChanged()
        {
            GameDialogs.DialogsList* list = this.controller.GetDialogList();
            this.lstDialogs.BeginUpdate();
            this.lstDialogs.Items.Clear();
            for (int i = 0; i < list->count; i++)
            {
                // Every dialog row uses image 0 and shows the dialog's nameID converted from the
                // native string.
                this.lstDialogs.Items.Add(new ListViewItem(new string(list->dialogs[i].nameID.c_str()), 0));
            }
            this.lstDialogs.EndUpdate();
        }

        private unsafe void OnActiveDialogChanged()
        {
            // The index is used only when a dialog is selected, so it is never read for an empty
            // selection.
            int index = this.controller.GetSelectedDialogIndex();
            bool selected = this.controller.GetSelectedDialog() != null;
            if (selected && !this.lstDialogs.Items[index].Selected)
            {
                this.lstDialogs.Items[index].Selected = true;
                this.lstDialogs.Items[index].EnsureVisible();
            }
            // Disabling the group disables the name field, the slots and the lines in one step.
            this.grpAllProperties.Enabled = selected;
            this.btTaskRemove.Enabled = selected;
            this.btTaskCut.Enabled = selected;
            this.btTaskCopy.Enabled = selected;
            // Paste depends on the clipboard, not on the selection, so the controller decides it
            // separately.
            this.btTaskPaste.Enabled = this.controller.CanPaste();
        }

        private unsafe void OnDialogNameChanged()
        {
            GameDialogs.Dialog* dialog = this.controller.GetSelectedDialog();
            // With no dialog selected the field is cleared.
            string name = dialog != null ? new string(dialog->nameID.c_str()) : "";
            this.edDialogName.Text = name;
            // Resetting the baseline makes the freshly applied name count as unchanged, so it is
            // not shown red for matching itself.
            this.initDialogNameText = name;
            this.edDialogName.ForeColor = Color.Black;
            if (dialog != null)
            {
                // Only the row's text changes and the list is not rebuilt, so the selection and
                // scroll position stay as they are.
                this.lstDialogs.Items[this.controller.GetSelectedDialogIndex()].Text = name;
            }
        }

        private unsafe void OnSlotListChanged()
        {
            GameDialogs.Dialog* dialog = this.controller.GetSelectedDialog();
            ArrayList items = new ArrayList();
            // The null check is in the loop condition, so no selected dialog yields an empty slot
            // list.
            for (int i = 0; dialog != null && i < dialog->SlotCount; i++)
            {
                items.Add(new ListViewItem(SlotText(dialog, i), i));
            }
            this.lstSlots.Items = items;
        }

        private unsafe void OnMessageListChanged()
        {
            this.UpdateMessageIcons();
        }

        private unsafe string SlotText(GameDialogs.Dialog* dialog, int index)
        {
            GameDialogs.DialogSlot* slot = dialog->Slot(index);
            // A null slot gives an empty label. A line pointing at it then reads ": text".
            if (slot == null)
            {
                return "";
            }
            // For example, slot name "Guard" with unit "soldier" gives "Guard (soldier)".
            return new string(slot->name.c_str()) + " (" + new string(slot->unitName.c_str()) + ")";
        }

        /// <summary>
        /// Refills the lines, each with the icon and name of its speaking slot; the selected line
        /// stays selected (it follows a line moved up or down).
        /// </summary>
        private unsafe void UpdateMessageIcons()
        {
            GameDialogs.Dialog* dialog = this.controller.GetSelectedDialog();
            int selected = this.controller.focusMessage >= 0 ? this.controller.focusMessage : this.lstMessages.GetSelectedIndex();
            this.controller.focusMessage = -1;
            ArrayList items = new ArrayList();
            for (int i = 0; dialog != null && i < dialog->MessageCount; i++)
            {
                GameDialogs.DialogMessage* message = dialog->Message(i);
                // The label reads like "Guard (soldier): key", and the image index is the
                // speaker's slot index.
                ListViewItem item = new ListViewItem(SlotText(dialog, message->slot) + ": " + new string(message->text.c_str()), message->slot);
                // A selected value of -1, or one past the last line, leaves no line selected.
                item.Selected = i == selected;
                items.Add(item);
            }
            this.lstMessages.Items = items;
        }

        private unsafe void OnSlotItemAdd(ListViewControl sender, ListViewItemEventArgs e)
        {
            string name = "";
            string unit = "";
            // The slot is added only if a dialog is selected and both prompts are confirmed.
            // Cancelling the unit prompt drops the name as well.
            if (this.controller.GetSelectedDialog() != null && this.EditSlot(ref name, ref unit))
            {
                this.controller.AddSlot(name, unit);
            }
        }

        private unsafe void OnSlotItemEdit(ListViewControl sender, ListViewItemEventArgs e)
        {
            GameDialogs.Dialog* dialog = this.controller.GetSelectedDialog();
            int index = this.lstSlots.GetSelectedIndex();
            if (dialog != null && index >= 0)
            {
                // The slot's current name and unit are the defaults in the prompts.
                string name = new string(dialog->Slot(index)->name.c_str());
                string unit = new string(dialog->Slot(index)->unitName.c_str());
                if (this.EditSlot(ref name, ref unit))
                {
                    this.controller.EditSlot(index, name, unit);
                }
            }
        }

        /// <summary>
        /// Asks for the slot name, then for the unit shown for it.
        /// </summary>
        private bool EditSlot(ref string name, ref string unit)
        {
            NameEditData data = new NameEditData();
            data.caption = "#dlgActors";
            data.title = "#dlgName";
            data.value = name;
            if (!NameEditF.Show(this, data))
            {
                return false;
            }
            // The name is written back before the second prompt, so it can change even when the
            // method returns false. Both callers ignore the values in that case.
            name = data.value;
            data = new NameEditData();
            data.caption = "#dlgActors";
            data.title = "#dlgActorUnit";
            data.value = unit;
            if (!NameEditF.Show(this, data))
            {
                return false;
            }
            unit = data.value;
            return true;
        }

        private unsafe void OnMessageAdd(ListViewControl sender, ListViewItemEventArgs e)
        {
            GameDialogs.Dialog* dialog = this.controller.GetSelectedDialog();
            // A line needs a speaker, so lines can be added only once the dialog has at least one
            // slot.
            if (dialog != null && dialog->SlotCount > 0)
            {
                // SelectKey returns null on cancel, and then nothing is added.
                string key = LocKeySelectF.SelectKey(this, "");
                if (key != null)
                {
                    this.controller.AddMessage(Math.Max(0, this.lstSlots.GetSelectedIndex()), key);
                }
            }
        }

        /// <summary>
        /// Picks a new text key for the line; a slot selected in the slot list becomes its
        /// speaker (lines are added the same way, spoken by the selected slot or slot 0).
        /// </summary>
        private unsafe void OnMessageEdit(ListViewControl sender, ListViewItemEventArgs e)
        {
            GameDialogs.Dialog* dialog = this.controller.GetSelectedDialog();
            int index = this.lstMessages.GetSelectedIndex();
            if (dialog != null && index >= 0)
            {
                GameDialogs.DialogMessage* message = dialog->Message(index);
                string key = LocKeySelectF.SelectKey(this, new string(message->text.c_str()));
                if (key != null)
                {
                    int slot = this.lstSlots.GetSelectedIndex();
                    // With no slot selected, the line keeps its current speaker.
                    this.controller.EditMessage(index, slot >= 0 ? slot : message->slot, key);
                }
            }
        }

        private void OnDialogNameKeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is Enter. Marking the key handled stops the TextBox from processing it
            // after the name is applied.
            if (e.KeyChar == (char)13)
            {
                this.OnDialogNameApply(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// An edited name shows red while another dialog already has it.
        /// </summary>
        private unsafe void OnDialogNameTextChanged(object sender, EventArgs e)
        {
            // The native copy exists only for the lookup and is freed right after it.
            NativeString* name = Module1.NewNativeString(this.edDialogName.Text);
            // IndexOf runs only when the text differs from the baseline, so a dialog's own name
            // never shows red. For example, with the baseline "intro", typing "intro" stays black,
            // and typing another dialog's name turns red.
            bool used = this.edDialogName.Text != this.initDialogNameText && GameDialogs.DialogsList.IndexOf(this.controller.GetDialogList(), name) != null;
            TriggerEditor.TriggerEditorSystem.FreeString(name);
            this.edDialogName.ForeColor = used ? Color.Red : Color.Black;
        }

        private unsafe void OnDialogNameApply(object sender, EventArgs e)
        {
            NativeString* name = Module1.NewNativeString(this.edDialogName.Text);
            // The name passed to the controller is freed as soon as this call returns.
            this.controller.OnDialogNameChanging(name);
            TriggerEditor.TriggerEditorSystem.FreeString(name);
        }

        private void OnTriggersShow(object sender, EventArgs e)
        {
            MapEditor.Get.ShowTriggers();
        }

        // Fields
        private EditorController controller;
        /// <summary>
        /// Holds imageList1 and ttMain, which Dispose releases.
        /// </summary>
        private IContainer components;
        public GroupBox grpAllProperties;
        public GroupBox grpMessages;
        public GroupBox grpSlots;
        private GroupBox groupBox2;
        /// <summary>
        /// The text that counts as unchanged for the red "name in use" marking. It is set on focus
        /// and whenever the controller reports a name change.
        /// </summary>
        private string initDialogNameText;
        private ListViewControl lstMessages;
        private ListViewControl lstSlots;
        private Splitter splitter1;
        private ToolTip ttMain;
        public Button btApplyTaskName;
        public Button btTaskAdd;
        public Button btTaskCopy;
        public Button btTaskCut;
        public Button btTaskPaste;
        public Button btTaskRemove;
        private ColumnHeader columnHeader1;
        public TextBox edDialogName;
        private ImageList imageList1;
        private Label label2;
        private ListView lstDialogs;
        public MenuItem mFileClose;
        public MenuItem mFileSave;
        private MainMenu mnMain;
        private MenuItem mnLocReload;
        private MenuItem menuItem1;
        private MenuItem menuItem16;
        private MenuItem menuItem17;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MenuItem menuItem5;
        private MenuItem menuItem9;
        private Panel pDialogProperty;
    }
}
