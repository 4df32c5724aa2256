/*
 * Implements a two-list picker on Windows Forms. Items live in a native vector of heap-allocated
 * records, the selection is a second native vector of indices into it, and two ListViews mirror
 * both. MultiSelectBox builds its controls lazily in InitComponents the first time SetImages,
 * AddToSelection, SetSelectedItems or RefreshAllView runs, so layout flags must be set before
 * that. Subclasses fill items with AddItem, mark the starting selection with AddToSelection, then
 * call RefreshAllView and TakeSnapshot, and override ShowItemDescription to fill their own info
 * panel. Buttons, double-clicks and search keystrokes go through OnAdd, OnRemove and
 * RefreshAllView, and the Apply methods write the selected tags back as names into the caller's
 * string vectors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Logic.Extention;
using Logic;

namespace MapEditor2
{
    // Класс, предоставляющий интерфейс выбора нескольких элементов.
    // Содержит список элементов "Все" и "Выбрано". Между ними можно перемещать элементы.
    // Данный класс предназначен для наследования.
    // Наследники должны заполнить списки "Все" и "Выбрано" нужными данными.
    // Они же определяют их семантику.
    public partial class MultiSelectBox : Panel
    {

        /// <summary>
        /// Raised by AddToSelection and RemoveFromSelection after the vector and the views are
        /// updated, with this box as the argument; DeselectAll and SetSelectedItems therefore raise
        /// it once per entry they touch.
        /// </summary>
        public event MultiSelectionChangeEvent OnSelectionChanged;

        //
        // Данные
        //

        // Компоненты формы
        private Label lAll, lSelected;
        /// <summary>
        /// lvAll shows the items of list that are not hidden; lvSelected has one row per entry of
        /// selected, in the same order, and the row position is used directly as the position in
        /// selected.
        /// </summary>
        private ListView lvAll, lvSelected;
        private Button bAdd, bRemove;
        private GroupBox gbInfo;
        private TextBox tbSimpleInfo;
        private Control cCustom;
        private Panel pSelect;
        private TextBox eSearch;

        // Флаг, указывающий, при перемещении в выбранный список элемент нужно убирать из
        // общего списка или нет.
        private bool removeFromAll;

        /// <summary>
        /// When true, an item can be chosen again while already selected, and it stays visible in
        /// lvAll even if removeFromAll is set.
        /// </summary>
        private bool enableDuplicates;

        /// <summary>
        /// True keeps lvSelected at selectedInitWidth and lets lvAll stretch with the panel; false
        /// swaps the roles. InitComponents reads it once, when it sets the anchors.
        /// </summary>
        private bool leftResizeFixed;
        // Флаг, указывающий, что компоненты созданы и инициализированы.
        private bool initialized;
        /// <summary>
        /// Stored so that InitComponents can apply it later; SetInfoVisible also pushes it straight
        /// to gbInfo once the controls exist.
        /// </summary>
        private bool infoVisible;

        // Ширина выбранного списка.
        private int selectedInitWidth;
        // Высота окошка описания элемента.
        private int infoHeight;


        // Список всех объектов, доступных пользователю для выбора.
        private unsafe std.ItemVector* list;
        // Список всех выбранных объектов.
        private unsafe std.IndexVector* selected;
        private unsafe std.ItemVector* fixedSelItems;
        // Сохраняет список выбранных объектов, чтобы можно было сделать 
        // отмену действий.
        private unsafe std.IndexVector* snapshot;


        // Переменная, указывающая, может ли пользователь перетаскивать объекты
        // в выбранном списке для указания приоритетности
        // По умолчанию запрещено.
        private bool orderChange = false;

        /// <summary>
        /// Negative means no limit. Only OnAdd checks it, so subclasses calling AddToSelection
        /// directly are not limited by it.
        /// </summary>
        private int maxSelectCount = -1;

        // Размер заголовка вектора: слово распределителя, затем указатели
        // на начало данных, конец данных и конец буфера.
        private const int VectorHeaderSize = 16;


        //
        // Конец Данных
        //


        // Конструктор
        public unsafe MultiSelectBox()
        {
            // Only plain fields and the four native vectors are set up here; the controls are
            // created later by InitComponents, so the Set* layout calls still take effect after
            // construction.
            cCustom = null;
            removeFromAll = true;
            enableDuplicates = false;
            leftResizeFixed = true;
            initialized = false;
            infoVisible = false;
            selectedInitWidth = 220;
            infoHeight = 60;
            // All four vectors share the 16-byte header layout, so one untyped CreateVector serves
            // each and is cast to the typed pointer.
            list = (std.ItemVector*)CreateVector();
            selected = (std.IndexVector*)CreateVector();
            fixedSelItems = (std.ItemVector*)CreateVector();
            snapshot = (std.IndexVector*)CreateVector();
        }

        // Деструктор.
        protected override unsafe void Dispose(bool disposing)
        {
            // list is the only vector whose entries point to owned item records, so DeleteItems
            // frees those first; selected and snapshot hold plain indices and only need their
            // buffers released.
            if (disposing)
            {
                DeleteItems(list);
                DestroyVector(list);
                // Nulling each field makes a second Dispose pass null to DestroyVector, which then
                // returns at once.
                list = null;

                DestroyVector(snapshot);
                snapshot = null;

                DestroyVector(selected);
                selected = null;

                DestroyVector(fixedSelItems);
                fixedSelItems = null;
            }
            base.Dispose(disposing);
        }

        // Создает пустой вектор.
        private static unsafe void* CreateVector()
        {
            // Word 1 is the buffer start, word 2 the end of data and word 3 the end of the buffer;
            // all zero means an empty vector with no buffer yet, which VectorPush treats as full.
            int* header = (int*)Marshal.AllocHGlobal(VectorHeaderSize);
            header[1] = 0;
            header[2] = 0;
            header[3] = 0;
            return header;
        }

        // Возвращает количество элементов вектора.
        private static unsafe int VectorCount(void* vector)
        {
            int* header = (int*)vector;
            // A zero start pointer means no buffer was ever allocated, so the count is 0 whatever
            // the other words hold.
            if (header[1] == 0)
                return 0;
            // The byte distance is divided by 4 because each entry is a 4-byte int or pointer:
            // start 1000 and end 1012 give 12 >> 2 = 3 entries.
            return (header[2] - header[1]) >> 2;
        }

        // Освобождает буфер вектора и сам вектор.
        private static unsafe void DestroyVector(void* vector)
        {
            // Dispose can call this with a field that an earlier Dispose already set to null.
            if (vector == null)
                return;
            int* header = (int*)vector;
            // The buffer was allocated by VectorPush through Module1.@new, so it goes back through
            // Module1.delete, while the header itself came from AllocHGlobal and is freed with
            // FreeHGlobal.
            if (header[1] != 0)
                Module1.delete((void*)header[1]);
            header[1] = 0;
            header[2] = 0;
            header[3] = 0;
            Marshal.FreeHGlobal((IntPtr)vector);
        }

        // Метод, указывающий любое удобочитаемое имя нашего списка.
        // То, что выбрано.
        public unsafe void SetSelectedTitle(std.NativeString* title)
        {
            // The native string is converted through Module1.GetCString into a managed string; the
            // label must already exist, so this needs InitComponents to have run.
            lSelected.Text = new string(Module1.GetCString(title));
        }

        // Подобно первому. То, что известно.
        public unsafe void SetAllTitle(std.NativeString* title)
        {
            lAll.Text = new string(Module1.GetCString(title));
        }

        // Включает/Выключает возможность удаления выбранных элементов
        // из общего списка.
        // Последующие изменения не действуют, только пока компонент не был создан.
        public void SetRemoveFromAll(bool enabled)
        {
            // InitComponents reads this flag only once, so after the controls are built a new
            // value would no longer match the layout; later calls are ignored.
            if (!initialized)
                removeFromAll = enabled;
        }

        // Включает/Выключает возможность дублирования выбранных элементов.
        // Последующие изменения не действуют, только пока компонент не был создан.
        public void SetDuplicatesEnabled(bool enabled)
        {
            if (!initialized)
                enableDuplicates = enabled;
        }

        // Включает/Выключает режим растягивания левого (с выбранными ресурсами) списка
        //Последующие изменения не действуют, только пока компонент не был создан.
        public void SetResizeMode(bool leftResize)
        {
            if (!initialized)
            {
                // The parameter says whether the left list stretches, while the field says whether
                // it stays fixed, so the value is inverted.
                leftResizeFixed = !leftResize;
            }
        }

        // Включает/Выключает отображение области с описанием
        public void SetInfoVisible(bool visible)
        {
            // Kept for InitComponents when the controls are not built yet; otherwise applied to
            // the group box at once.
            infoVisible = visible;
            if (initialized)
                gbInfo.Visible = visible;
        }

        // Устанавливает массивы, содержащие иконки для отрисовки в обоих списках.
        public void SetImages(ImageList images)
        {
            // This is one of the calls that builds the controls, so every setter guarded by
            // !initialized must be called before it.
            if (!initialized)
                InitComponents();
            lvAll.LargeImageList = images;
            lvAll.SmallImageList = images;
            lvSelected.LargeImageList = images;
            lvSelected.SmallImageList = images;
        }

        public bool IsRemoveFromAll()
        {
            return removeFromAll;
        }

        // Признак того, может ли пользователь создавать "клоны" выделенных объектов
        public bool IsEnableDuplicates()
        {
            return enableDuplicates;
        }

        // Возвращает количество выбранных объектов.
        public unsafe int GetSelectedItemsCount()
        {
            // Counts entries in selected, which with duplicates allowed may list one item several
            // times.
            return VectorCount(selected);
        }

        // Устанавливает начальную ширину левого списка.
        // Должно быть вызвано перед созданием компонентов, чуть ли не после конструктора.
        public void SetSelectedListWidth(int width)
        {
            // Used by InitComponents both as the width of lvSelected and as the x offset of
            // everything to its right.
            if (!initialized)
                selectedInitWidth = width;
        }

        // Убирает все выбранные элементы.
        public unsafe void DeselectAll()
        {
            // Each pass removes position 0, so the loop ends when the vector is empty; every
            // removal raises OnSelectionChanged and, when removeFromAll applies, rebuilds lvAll.
            while (VectorCount(selected) != 0)
                RemoveFromSelection(0);
        }

        // Устанавливает новую высоту для селектора описания элемента
        public void SetInfoHeight(int height)
        {
            // Stored for InitComponents before the controls exist, applied to gbInfo directly
            // afterwards.
            infoHeight = height;
            if (initialized)
                gbInfo.Height = height;
        }

        // Отменяет все изменения в селекторе.
        public unsafe void Rollback()
        {
            // Restores the indices recorded by the last TakeSnapshot; SetSelectedItems copies them
            // before clearing the selection.
            SetSelectedItems(snapshot);
        }

        // Устанавливает - может ли пользователь менять порядок выбранных объектов
        // перетаскиванием.
        public void SetOrderChange(bool enable)
        {
            // Only stored here; the shown list-moving code does not read it.
            orderChange = enable;
        }

        // Устанавливает максимальное количество выбранных объектов
        public void SetMaxSelectCount(int count)
        {
            // A negative count turns the limit off, because OnAdd checks it only when it is zero
            // or more.
            maxSelectCount = count;
        }

        // Возвращает максимальное количество выбранных объектов
        public int GetMaxSelectCount()
        {
            return maxSelectCount;
        }

        // Устанавливает новый контрол для окна информация.
        // Здесь очищается коллекция элементов контрола.
        protected void SetCustomInfo(Control control)
        {
            // Before InitComponents runs, the control is only remembered and InitComponents puts
            // it into gbInfo instead of tbSimpleInfo; afterwards it replaces whatever gbInfo
            // holds.
            cCustom = control;
            if (initialized)
            {
                gbInfo.Controls.Clear();
                gbInfo.Controls.Add(control);
            }
        }

        // Инициализирует компоненты формы
        private void InitComponents()
        {
            // Removes anything already placed on the panel so that the control tree below is the
            // only content.
            this.Controls.Clear();

            //
            // Создаем компоненты
            //

            // Текстовые метки
            lAll = new Label();
            lSelected = new Label();
            // Параметрический список
            lvAll = new ListView();
            lvSelected = new ListView();
            // Кнопки отсюда и туда
            bAdd = new Button();
            bRemove = new Button();
            // Группа, содержит в себе tbSimpleInfo
            gbInfo = new GroupBox();
            tbSimpleInfo = new TextBox();
            // Панель содержит в себе все, содержащее обе части - выделенные и оставшиеся
            pSelect = new Panel();
            // Строка поиска.
            eSearch = new TextBox();

            // Size is set right after Dock, and the 542 width is what the lvAll width below is
            // computed from.
            this.Dock = DockStyle.Fill;

            this.Location = new Point(0, 0);
            this.Name = "pSelect";
            this.Size = new Size(542, 300);
            this.TabIndex = 3;


            //
            // lSelected
            //
            lSelected.AutoSize = true;
            lSelected.Location = new Point(5, 5);
            lSelected.Name = "lSelected";
            lSelected.Size = new Size(171, 16);
            lSelected.TabIndex = 4;
            lSelected.Text = "#boxSelected";


            //
            // lAll
            //
            AnchorStyles anchorLAll = AnchorStyles.Top;
            // With the left list fixed, lAll is tied to the left edge so it keeps its place next
            // to lvSelected; otherwise it follows the right edge together with lvAll.
            if (leftResizeFixed)
                anchorLAll = anchorLAll | AnchorStyles.Left;
            else
                anchorLAll = anchorLAll | AnchorStyles.Right;
            lAll.Anchor = anchorLAll;
            lAll.AutoSize = true;
            // With the default width 220 the label sits at x = 310, 90 pixels to the right of
            // lvSelected, which leaves room for the two buttons at x = 230.
            lAll.Location = new Point(selectedInitWidth + 90, 5);
            lAll.Name = "lAll";
            lAll.Size = new Size(142, 16);
            lAll.TabIndex = 5;
            lAll.Text = "#boxReserve";
            //
            // eSearch
            //
            eSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            eSearch.BorderStyle = BorderStyle.FixedSingle;
            // With the default width 220 the search box starts at x = 380, to the right of the
            // lAll label on the same row.
            eSearch.Location = new Point(selectedInitWidth + 160, 2);
            eSearch.Size = new Size(140, 16);
            eSearch.TabIndex = 0;
            eSearch.Name = "eSearch";
            eSearch.Text = "";
            eSearch.ReadOnly = false;
            eSearch.Multiline = false;
            // Each key release rebuilds lvAll with the new filter through RefreshAllView.
            eSearch.KeyUp += new KeyEventHandler(eSearch_KeyUp);
            eSearch.Click += new EventHandler(eSearch_Click);
            eSearch.DoubleClick += new EventHandler(eSearch_DoubleClick);


            //
            // lvSelected
            //
            AnchorStyles anchorLvSel = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            // When the left list is allowed to resize it takes both horizontal anchors and
            // stretches; otherwise it keeps its initial width.
            if (!leftResizeFixed)
                anchorLvSel |= AnchorStyles.Right;
            lvSelected.Anchor = anchorLvSel;
            lvSelected.FullRowSelect = true;
            lvSelected.GridLines = true;
            lvSelected.HideSelection = false;
            lvSelected.Location = new Point(5, 25);
            lvSelected.Name = "lvSelected";
            lvSelected.Size = new Size(selectedInitWidth, 225);
            lvSelected.TabIndex = 0;       
            lvSelected.View = View.List;
            // Double-clicking a selected row removes it, the same as the remove button.
            lvSelected.DoubleClick += new EventHandler(OnRemove);
            lvSelected.Leave += new EventHandler(lvSelected_Leave);
            // Focus changes re-show the description so the info box matches the list the user is
            // working in.
            lvSelected.Enter += new EventHandler(lvSelected_Enter);
            lvSelected.SelectedIndexChanged += new EventHandler(lvSelected_SelectedIndexChanged);


            //
            // lvAll
            //
            AnchorStyles anchorLvAll = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            // Anchored on both sides only when the left list is fixed, so exactly one of the two
            // lists stretches horizontally.
            if (leftResizeFixed)
                anchorLvAll |= AnchorStyles.Left;
            lvAll.Anchor = anchorLvAll;
            lvAll.FullRowSelect = true;
            lvAll.GridLines = true;
            lvAll.HideSelection = false;
            lvAll.Location = new Point(selectedInitWidth + 90, 25);
            lvAll.Name = "lvAll";
            // Fills the rest of the row: 542 - 95 - 220 = 227 pixels with the defaults, leaving 5
            // pixels of margin on the right.
            lvAll.Size = new Size(this.Width - 95 - selectedInitWidth, 225);
            lvAll.TabIndex = 3;
            lvAll.View = System.Windows.Forms.View.List;
            // Double-clicking an available row adds it, the same as the add button.
            lvAll.DoubleClick += new System.EventHandler(OnAdd);
            lvAll.Leave += new EventHandler(lvAll_Leave);
            lvAll.Enter += new EventHandler(lvAll_Enter);
            lvAll.SelectedIndexChanged += new EventHandler(this.lvAll_SelectedIndexChanged);

            //
            // bRemove
            // 

            bRemove.Anchor = leftResizeFixed ? AnchorStyles.Left : AnchorStyles.Right;
            bRemove.Location = new Point(selectedInitWidth + 10, 140);
            bRemove.Name = "bRemove";
            bRemove.TabIndex = 2;
            bRemove.Text = " #edDelete >";
            bRemove.Click += new System.EventHandler(OnRemove);

            //
            // bAdd
            // 

            bAdd.Anchor = leftResizeFixed ? AnchorStyles.Left : AnchorStyles.Right;
            bAdd.Location = new Point(selectedInitWidth + 10, 110);
            bAdd.Name = "bAdd";
            bAdd.TabIndex = 1;
            bAdd.Text = " < #edAdd";
            bAdd.Click += new System.EventHandler(OnAdd);

            //
            // tbSimpleInfo
            // 
            tbSimpleInfo.BorderStyle = BorderStyle.FixedSingle;
            tbSimpleInfo.Dock = DockStyle.Fill;
            tbSimpleInfo.Location = new Point(3, 16);
            tbSimpleInfo.Multiline = true;
            tbSimpleInfo.Name = "tbSimpleInfo";
            tbSimpleInfo.ReadOnly = true;
            tbSimpleInfo.Size = new Size(536, 36);
            tbSimpleInfo.TabIndex = 0;
            tbSimpleInfo.Text = "";
            // Only one of the two controls goes into gbInfo: a custom panel given through
            // SetCustomInfo wins over the plain text box.
            if (cCustom != null)
                gbInfo.Controls.Add(cCustom);
            else
                gbInfo.Controls.Add(tbSimpleInfo);

            //
            // gbInfo
            //
            gbInfo.Dock = DockStyle.Bottom;
            gbInfo.Location = new Point(0, 278);
            gbInfo.Name = "gbComment";
            gbInfo.Size = new Size(542, infoHeight);
            gbInfo.TabIndex = 2;
            gbInfo.TabStop = false;
            gbInfo.Text = "#boxDesc";
            // The value stored by SetInfoVisible, or false if it was never called.
            gbInfo.Visible = infoVisible;

            // 
            // pSelect 
            // 
            pSelect.Dock = DockStyle.Fill;
            pSelect.Location = new Point(0, 0);
            pSelect.Name = "pSelect";
            pSelect.Size = new Size(542, 256);
            pSelect.TabIndex = 3;

            pSelect.Controls.Add(lAll);
            pSelect.Controls.Add(lSelected);
            pSelect.Controls.Add(lvAll);
            pSelect.Controls.Add(bRemove);
            pSelect.Controls.Add(bAdd);
            pSelect.Controls.Add(lvSelected);
            pSelect.Controls.Add(eSearch);

            this.Controls.Add(pSelect);
            this.Controls.Add(gbInfo);

            // Set last, so the setters guarded by !initialized stay open until every control
            // exists.
            initialized = true;
        }


        // Обработчик получения фокуса списком lvAll
        // Обновляет отображение описания выбранного элемента
        void lvAll_Enter(object sender, EventArgs e)
        {
            // Re-shows the description of the row already selected, since the info box may still
            // show the other list's item.
            this.lvAll_SelectedIndexChanged(sender, e);
        }

        void lvAll_Leave(object sender, EventArgs e)
        {
        }


        // Обработчик события - смены выбранного объекта в lvAll.
        // Обновляет отображение описания выбранного элемента
        private unsafe void lvAll_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that a multiple or empty selection leaves no stale text behind.
            tbSimpleInfo.Text = "";
            if (lvAll.SelectedIndices.Count == 1)
            {
                // Rows of lvAll are filtered, so the row number is mapped back through its Tag to
                // the index in list; CurrentToReal returns -1 for a row that does not exist.
                int realPos = CurrentToReal(lvAll.SelectedIndices[0]);
                if ((realPos >= 0) && (realPos < VectorCount(list)))
                    ShowItemDescription(realPos);
            }
        }

        void lvSelected_Enter(object sender, EventArgs e)
        {
            lvSelected_SelectedIndexChanged(sender, e);
        }

        void lvSelected_Leave(object sender, EventArgs e)
        {
        }

        private void eSearch_Click(object sender, EventArgs e)
        {
            // Selecting the whole text on click lets the next keystroke replace the filter.
            eSearch.SelectAll();
        }

        private void eSearch_DoubleClick(object sender, EventArgs e)
        {
            // Only the text is cleared here; lvAll is rebuilt on the next key release.
            eSearch.Text = "";
        }
    }


    // Данный класс предназначен для создания интерфейса выбора
    // перков юнита, что выбираются в окне юнита.
    public class UnitPerksSelectBox : MultiSelectBox
    {
        //Данные
        private unsafe Logic.Extention.CommonUnitInfo* unit;
        private unsafe DocResource_Unit* unitRes;
        // Текстбоксы для описания перка.
        private TextBox tbPerkDesc;

        private Panel pInfo; // Панель, содержащая в себе все новые контролы.
        // Конец данных    

        protected override void AddToSelection(int idx)
        {
            base.AddToSelection(idx);
        }

        protected override void RemoveFromSelection(int idx)
        {
            base.RemoveFromSelection(idx);
        }

        public unsafe UnitPerksSelectBox(Logic.Extention.CommonUnitInfo* anUnit)
        {
            unit = anUnit;
            // Looks up the unit's resource entry by the type stored in the unit.
            unitRes = MapEditor.Get.GetUnitsResources()->findResource(&anUnit->type);
            pInfo = new Panel();
            pInfo.Dock = DockStyle.Fill;
            tbPerkDesc = new TextBox();
            tbPerkDesc.Dock = DockStyle.Fill;
            tbPerkDesc.Multiline = true;
            tbPerkDesc.ReadOnly = true;
            tbPerkDesc.ScrollBars = ScrollBars.Vertical;
            pInfo.Controls.Add(tbPerkDesc);
            // These three calls run before any control exists, so they only store their values and
            // InitComponents applies them.
            SetCustomInfo(pInfo);
            SetInfoVisible(true);
            SetInfoHeight(100);

            // SetImages is the first call that builds the controls, after the info settings above
            // were stored.
            SetImages(PerkList.Get.GetSmallImages());
            for (int i = 0; i < PerkList.Get.GetInfoCount(); i++)
            {
                PerkInfo* pi = PerkList.Get.GetInfo(i);
                // Uses the localized name unless it is empty, in which case the raw name is shown;
                // the tag is the perk index i, and since the list starts empty the item index also
                // equals i.
                AddItem(new string(Module1.GetCString(Module1.IsEmpty(&pi->locName) ? &pi->name : &pi->locName)), pi->image, i);
            }
            for (uint i = 0; i < unit->perks.size(); i++)
            {
                // FindByName returns a perk index or a negative value when the unit names an
                // unknown perk; the perk index doubles as the list index because of the loop
                // above.
                int idx = PerkList.Get.FindByName(unit->perks._First + i);
                if (idx >= 0)
                    AddToSelection(idx);
            }
            // AddItem does not fill lvAll, so the view is built only now, with the already
            // selected perks left out.
            RefreshAllView();
            // Records the starting selection so Rollback can return to the unit's original perks.
            TakeSnapshot();
        }

        protected override unsafe void ShowItemDescription(int idx)
        {
            // The item tag is the perk index set in the constructor, which leads back to the perk
            // record and its description.
            tbPerkDesc.Text = new string(Module1.GetCString(&PerkList.Get.GetInfo(GetItem(idx)->tag)->desc));
        }

        // Writes the selection into the unit's perks.
        public unsafe void Apply(Logic.Extention.CommonUnitInfo* target)
        {
            // The target's perk list goes through Module1.FreeEntries28 first, then one name per
            // selected entry is appended in the order of the selected list.
            Module1.FreeEntries28(&target->perks);
            for (int i = 0; i < GetSelectedItemsCount(); i++)
                Module1.StringVector_push_back(&target->perks, &PerkList.Get.GetInfo(GetSelectedTag(i))->name);
        }

    }

        // Класс, реализующий функциональность, необходимую как для юнита, так
        // и для аппарата, с классом для выбора способностей.
    public abstract class AbstractSpellsSelectBox : MultiSelectBox
        {
            // Текстбоксы для описания способности.
            protected TextBox tbSpellName;
            protected TextBox tbSpellDesc;

            protected Label lSpellName;
            protected Panel pInfo; // Панель, содержащая в себе все новые контролы.
            
            // Лейблы и текстбоксы с информацией о способностях.
            protected Label lSpellUses;
            protected Label lSpellTarget;
            protected TextBox tbSpellUses;
            protected TextBox tbSpellTarget;
            /// <summary>
            /// Called at the end of FillSpells, once the controls exist, so subclasses can change
            /// the built layout there.
            /// </summary>
            protected abstract void OnCreated();

            /// <summary>
            /// Runs before the body of each derived constructor, so the info panel is registered
            /// and the height stored before any subclass fills items.
            /// </summary>
            public AbstractSpellsSelectBox()
            {
                // Stored only; InitComponents applies it later.
                SetInfoHeight(195);

                tbSpellDesc = new TextBox();
                lSpellName = new Label();
                tbSpellName = new TextBox();
                lSpellTarget = new Label();
                tbSpellTarget = new TextBox();
                lSpellUses = new Label();
                tbSpellUses = new TextBox();
                pInfo = new Panel();
                // 
                // Controls
                //
                pInfo.Controls.Add(tbSpellDesc);
                pInfo.Controls.Add(lSpellName);
                pInfo.Controls.Add(tbSpellName);
                pInfo.Controls.Add(lSpellTarget);
                pInfo.Controls.Add(tbSpellTarget);
                pInfo.Controls.Add(lSpellUses);
                pInfo.Controls.Add(tbSpellUses);

                //
                // pInfo
                //
                pInfo.Dock = DockStyle.Fill;
                pInfo.Location = new Point(0, 0);
                pInfo.Name = "pInfo";
                pInfo.Size = new Size(310, 145);
                pInfo.TabIndex = 1;
                pInfo.TabStop = false;
                pInfo.Text = "#boxDescSelectSpell";

                //
                // lSpellName
                //
                lSpellName.AutoSize = true;
                // Labels sit at x = 5 and the read-only boxes at x = 165, in rows 25 pixels apart
                // (5, 30, 55), with the description filling the area from y = 80.
                lSpellName.Location = new Point(5, 5);
                lSpellName.Name = "lSpellName";
                lSpellName.Size = new Size(89, 16);
                lSpellName.TabIndex = 0;
                lSpellName.Text = "#boxSpellName";

                //
                // tbSpellName
                //
                tbSpellName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                tbSpellName.BackColor = SystemColors.Window;
                tbSpellName.BorderStyle = BorderStyle.FixedSingle;
                tbSpellName.Location = new Point(165, 5);
                tbSpellName.Name = "tbSpellName";
                tbSpellName.ReadOnly = true;
                tbSpellName.Size = new Size(140, 20);
                tbSpellName.TabIndex = 1;
                tbSpellName.Text = "";

                //
                // lSpellTarget
                //
                lSpellTarget.AutoSize = true;
                lSpellTarget.Location = new Point(5, 30);
                lSpellTarget.Name = "lSpellTarget";
                lSpellTarget.Size = new Size(89, 16);
                lSpellTarget.TabIndex = 0;
                lSpellTarget.Text = "#boxTarget";

                //
                // tbSpellTarget
                //
                tbSpellTarget.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                tbSpellTarget.BackColor = SystemColors.Window;
                tbSpellTarget.BorderStyle = BorderStyle.FixedSingle;
                tbSpellTarget.Location = new Point(165, 30);
                tbSpellTarget.Name = "tbSpellTarget";
                tbSpellTarget.ReadOnly = true;
                tbSpellTarget.Size = new Size(140, 20);
                tbSpellTarget.TabIndex = 1;
                tbSpellTarget.Text = "";

                //
                // lSpellUses
                //
                lSpellUses.AutoSize = true;
                lSpellUses.Location = new Point(5, 55);
                lSpellUses.Name = "lSpellUses";
                lSpellUses.Size = new Size(89, 16);
                lSpellUses.TabIndex = 0;
                lSpellUses.Text = "#boxUses";

                //
                // tbSpellUses
                //
                tbSpellUses.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                tbSpellUses.BackColor = SystemColors.Window;
                tbSpellUses.BorderStyle = BorderStyle.FixedSingle;
                tbSpellUses.Location = new Point(165, 55);
                tbSpellUses.Name = "tbSpellUses";
                tbSpellUses.ReadOnly = true;
                tbSpellUses.Size = new Size(140, 20);
                tbSpellUses.TabIndex = 1;
                tbSpellUses.Text = "";

                //    
                // tbSpellDesc
                //
                tbSpellDesc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                tbSpellDesc.BackColor = SystemColors.Window;
                tbSpellDesc.BorderStyle = BorderStyle.FixedSingle;
                tbSpellDesc.Location = new Point(5, 80);
                tbSpellDesc.Multiline = true;
                tbSpellDesc.Name = "tbSpellDesc";
                tbSpellDesc.ReadOnly = true;
                tbSpellDesc.ScrollBars = ScrollBars.Vertical;
                tbSpellDesc.Size = new Size(300, 60);
                tbSpellDesc.TabIndex = 2;
                tbSpellDesc.Text = "";

                // Registered before InitComponents, so gbInfo will hold pInfo instead of the plain
                // text box.
                SetCustomInfo(pInfo);
        }

           protected override void AddToSelection(int idx)
            {
                base.AddToSelection(idx);
            }

            protected override void RemoveFromSelection(int idx)
            {
                base.RemoveFromSelection(idx);    
            }

            // Fills the list with every spell and selects those named in `have`.
            protected unsafe void FillSpells(StringVector* have)
            {
                // Builds the controls, so every layout setting has to be made before FillSpells.
                SetImages(SpellList.Get.GetSmallImages());
                for (int i = 0; i < SpellList.Get.GetInfoCount(); i++)
                {
                    SpellInfo* si = SpellList.Get.GetInfo(i);
                    // The tag is the spell index i; the list starts empty, so the item index
                    // equals i too.
                    AddItem(new string(Module1.GetCString(Module1.IsEmpty(&si->locName) ? &si->name : &si->locName)), si->image, i);
                }
                // A null vector just means nothing is selected at the start.
                for (uint i = 0; have != null && i < have->size(); i++)
                {
                    // A name that SpellList does not know gives a negative index and is skipped.
                    int idx = SpellList.Get.FindByName(have->_First + i);
                    if (idx >= 0)
                        AddToSelection(idx);
                }
                RefreshAllView();
                TakeSnapshot();
                // The controls exist at this point, so OnCreated can act on them directly.
                OnCreated();
            }

            protected override unsafe void ShowItemDescription(int idx)
            {
                // The tag leads to the SpellInfo for target, uses and description, while the name
                // shown is the item's own text, which is the localized or raw name chosen in
                // FillSpells.
                SpellInfo* si = SpellList.Get.GetInfo(GetItem(idx)->tag);
                tbSpellName.Text = new string(Module1.GetCString(&GetItem(idx)->name));
                tbSpellTarget.Text = new string(Module1.GetCString(&si->target));
                tbSpellUses.Text = si->uses.ToString();
                tbSpellDesc.Text = new string(Module1.GetCString(&si->desc));
            }

            // Writes the names of the selected spells into v.
            public unsafe void Apply(StringVector* v)
            {
                // v goes through Module1.FreeEntries28 first, then one spell name per selected
                // entry is appended in selection order.
                Module1.FreeEntries28(v);
                for (int i = 0; i < GetSelectedItemsCount(); i++)
                    Module1.StringVector_push_back(v, &SpellList.Get.GetInfo(GetSelectedTag(i))->name);
            }

         }           

    // Этот класс предназначен для создания интерфейса выбора
    // способностей юнита.
    public partial class UnitSpellsSelectBox : AbstractSpellsSelectBox
    {
        //Данные
        private unsafe Logic.Extention.CommonUnitInfo* unit;
        private unsafe DocResource_Unit* unitRes;
        

        /// <summary>
        /// The resource entry is looked up by the given detachment type, not by the unit's own
        /// type.
        /// </summary>
        public unsafe UnitSpellsSelectBox(std.NativeString* detachment_type, Logic.Extention.CommonUnitInfo* anUnit)
        {
            unit = anUnit;            
            unitRes = MapEditor.Get.GetUnitsResources()->findResource(detachment_type);
            // Called after unit is set, because FillSpells reads the unit's spell list through it.
            InitItems();
        }

        protected override void AddToSelection(int idx)
        {
            base.AddToSelection(idx);
        }

        protected override void RemoveFromSelection(int idx)
        {
            base.RemoveFromSelection(idx);
        }
    }

    public partial class SpellsSelectBox : AbstractSpellsSelectBox
    {        
        /// <summary>
        /// Kept so that the parameterless Apply can write the selection back into the same vector.
        /// </summary>
        private unsafe std.StringVector* spells;

        public unsafe SpellsSelectBox(std.StringVector* spells)
        {
            this.spells = spells;
            
            // The pointer is stored first, since InitItems passes it to FillSpells.
            InitItems();
        }
        protected override void AddToSelection(int idx)
        {
            base.AddToSelection(idx);
        }

        protected override void RemoveFromSelection(int idx)
        {
            base.RemoveFromSelection(idx);
        }
    }

    // Этот класс предназначен для создания интерфейса выбора
    // артефактов юнита, что выбираются в окне юнита.
    class UnitArtefactsSelectBox : MultiSelectBox
    {
        //Данные
            private unsafe Logic.Extention.CommonUnitInfo* unit;
            private unsafe DocResource_Unit* unitRes;
            // Текстбоксы для описания артефакта.
            private TextBox tbArName;
            private TextBox tbArDesc;

            private Label lArName;
            private Panel pInfo; // Панель, содержащая в себе все новые контролы.
        // Конец данных    

        protected override void AddToSelection(int idx)
        {
            base.AddToSelection(idx);
        }

        protected override void RemoveFromSelection(int idx)
        {
            base.RemoveFromSelection(idx);
        }

        public unsafe UnitArtefactsSelectBox(Logic.Extention.CommonUnitInfo* anUnit)
        {
            unit = anUnit;
            // Looks up the unit's resource entry by the type stored in the unit.
            unitRes = MapEditor.Get.GetUnitsResources()->findResource(&anUnit->type);
            tbArName = new TextBox();
            tbArDesc = new TextBox();
            lArName = new Label();
            pInfo = new Panel();
            pInfo.Dock = DockStyle.Fill;
            lArName.AutoSize = true;
            lArName.Location = new Point(5, 5);
            lArName.Text = "#boxArtefactName";
            tbArName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbArName.Location = new Point(165, 5);
            tbArName.Size = new Size(140, 20);
            tbArName.ReadOnly = true;
            tbArDesc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbArDesc.Location = new Point(5, 30);
            tbArDesc.Size = new Size(300, 40);
            tbArDesc.Multiline = true;
            tbArDesc.ReadOnly = true;
            pInfo.Controls.Add(lArName);
            pInfo.Controls.Add(tbArName);
            pInfo.Controls.Add(tbArDesc);
            // As in the perk box, these calls only store values that InitComponents applies later.
            SetCustomInfo(pInfo);
            SetInfoVisible(true);
            SetInfoHeight(100);

            // row[0] is the artefact id; the name shown is the localized "#<id>_name" text, or the
            // id itself when that text is empty.
            foreach (string[] row in Module1.GetGameResources("artefacts"))
            {
                string loc = Localization.EditorLocManager.Get.GetLocalized("#" + row[0] + "_name", false, true);
                // The tag is names.Count before the id is added, so tag, item index and position
                // in names all stay equal; the image index -1 leaves the row without an icon.
                AddItem(loc.Length != 0 ? loc : row[0], -1, names.Count);
                names.Add(row[0]);
            }
            for (uint i = 0; i < unit->artefacts.size(); i++)
            {
                // Works as a list index because of the equality above; an id missing from the
                // resources gives -1 and is skipped.
                int idx = names.IndexOf(new string(Module1.GetCString(unit->artefacts._First + i)));
                if (idx >= 0)
                    AddToSelection(idx);
            }
            RefreshAllView();
            TakeSnapshot();
        }

        /// <summary>
        /// The initializer runs before the constructor body, so the constructor can already fill
        /// the list even though the field is declared below it.
        /// </summary>
        private System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

        protected override unsafe void ShowItemDescription(int idx)
        {
            tbArName.Text = new string(Module1.GetCString(&GetItem(idx)->name));
            // The description is looked up by the id stored in names at the tag position, under
            // the key "#<id>_desc".
            tbArDesc.Text = Localization.EditorLocManager.Get.GetLocalized("#" + names[GetItem(idx)->tag] + "_desc", false, true);
        }

        // Writes the selection into the unit's artefacts.
        public unsafe void Apply(Logic.Extention.CommonUnitInfo* target)
        {
            // The target's artefact list goes through Module1.FreeEntries28 first, then the id of
            // each selected entry is appended in selection order.
            Module1.FreeEntries28(&target->artefacts);
            for (int i = 0; i < GetSelectedItemsCount(); i++)
                Module1.StringVector_push_back(&target->artefacts, names[GetSelectedTag(i)]);
        }

    }

    // The other half of MultiSelectBox: vector helpers, moving items between the lists, search.
    public partial class MultiSelectBox
    {
        // 4-byte entry i of a vector.
        protected static unsafe int VectorAt(void* vector, int i)
        {
            // Reads the start pointer from the header and indexes from there; the caller must keep
            // i within 0..count-1, as nothing here checks it.
            return ((int*)((int*)vector)[1])[i];
        }

        // Appends a 4-byte entry, growing the buffer (arena memory) when it is full.
        protected static unsafe void VectorPush(void* vector, int value)
        {
            int* header = (int*)vector;
            // A vector is full when the data end equals the buffer end, which also holds for a
            // fresh vector whose header is all zero.
            if (header[2] == header[3])
            {
                int count = VectorCount(vector);
                // A fresh vector gets 8 slots and a full one doubles: pushing the 9th entry moves
                // 8 entries into a 16-slot buffer.
                int capacity = count < 4 ? 8 : count * 2;
                int* buffer = (int*)Module1.@new((uint)capacity * 4u);
                for (int i = 0; i < count; i++)
                    buffer[i] = ((int*)header[1])[i];
                if (header[1] != 0)
                    Module1.delete((void*)header[1]);
                // The header stores raw 32-bit addresses, so the new buffer's start, end and limit
                // are written back as ints.
                header[1] = (int)buffer;
                header[2] = (int)(buffer + count);
                header[3] = (int)(buffer + capacity);
            }
            *(int*)header[2] = value;
            // The end pointer moves by 4 bytes, which is one entry in VectorCount.
            header[2] += 4;
        }

        protected static unsafe void VectorRemoveAt(void* vector, int i)
        {
            // Entries after i move down by one and the end pointer moves back 4 bytes; the buffer
            // is kept. i must be a valid position.
            int* header = (int*)vector;
            int count = VectorCount(vector);
            int* data = (int*)header[1];
            for (int j = i; j < count - 1; j++)
                data[j] = data[j + 1];
            header[2] -= 4;
        }

        protected static unsafe void VectorInsert(void* vector, int i, int value)
        {
            // Pushing first grows the vector by one slot; the data pointer is read only afterwards
            // because the push may have moved the buffer.
            VectorPush(vector, value);
            int* data = (int*)((int*)vector)[1];
            // Shifts from the end down to i: inserting x at 1 into [a,b,c] goes [a,b,c,x] to
            // [a,b,b,c], then data[1] = x gives [a,x,b,c].
            for (int j = VectorCount(vector) - 1; j > i; j--)
                data[j] = data[j - 1];
            data[i] = value;
        }

        // Frees every item of an item vector and empties it (the buffer is kept).
        private static unsafe void DeleteItems(void* vector)
        {
            int count = VectorCount(vector);
            for (int i = 0; i < count; i++)
            {
                // Each entry is the address of a record made by AddItem, so its string is
                // destroyed before the record is freed.
                MultiSelectReserveItem* item = (MultiSelectReserveItem*)VectorAt(vector, i);
                Module1.DestroyString(&item->name);
                Module1.delete(item);
            }
            // Moving the end back to the start empties the vector while keeping its buffer for
            // later pushes.
            if (count != 0)
                ((int*)vector)[2] = ((int*)vector)[1];
        }

        // Number of items of the "all" list.
        protected unsafe int GetItemsCount()
        {
            return VectorCount(list);
        }

        protected unsafe MultiSelectReserveItem* GetItem(int idx)
        {
            // idx is a position in list, not a row of lvAll; rows must go through CurrentToReal
            // first.
            return (MultiSelectReserveItem*)VectorAt(list, idx);
        }

        // Adds an item to the "all" list; returns its index.
        protected unsafe int AddItem(string name, int image, int tag)
        {
            // The record is allocated natively and its string constructed in place, then assigned;
            // DeleteItems undoes both when the box is disposed.
            MultiSelectReserveItem* item = (MultiSelectReserveItem*)Module1.@new((uint)sizeof(MultiSelectReserveItem));
            Module1.ConstructString(&item->name);
            Module1.AssignString(&item->name, name);
            item->image = image;
            item->tag = tag;
            VectorPush(list, (int)item);
            // The new item is always last, so its index is the new count minus one; lvAll is not
            // updated until RefreshAllView.
            return VectorCount(list) - 1;
        }

        // Index in the "all" list of the i-th selected entry.
        public unsafe int GetSelectedItem(int i)
        {
            // i is a position in the selected list; the result is an index into list.
            return VectorAt(selected, i);
        }

        // Tag of the i-th selected entry.
        public unsafe int GetSelectedTag(int i)
        {
            // Goes from the selection position to the list index and then to the item's tag, which
            // the subclasses use as an index into their own data.
            return GetItem(VectorAt(selected, i))->tag;
        }

        // Stores the current selection as the state Rollback returns to.
        public unsafe void TakeSnapshot()
        {
            ((int*)snapshot)[2] = ((int*)snapshot)[1];
            // The end pointer was first reset to the start, which empties the snapshot without
            // freeing its buffer, and the current selection is copied in order.
            int count = VectorCount(selected);
            for (int i = 0; i < count; i++)
                VectorPush(snapshot, VectorAt(selected, i));
        }

        // Replaces the selection by the given indices of the "all" list.
        public unsafe void SetSelectedItems(std.IndexVector* items)
        {
            // Makes sure lvSelected exists before rows are added to it.
            if (!initialized)
                InitComponents();
            int count = VectorCount(items);
            // The indices are copied first because DeselectAll empties selected, and items may be
            // that same vector.
            int[] copy = new int[count];
            for (int i = 0; i < count; i++)
                copy[i] = VectorAt(items, i);
            DeselectAll();
            // Indices outside list are dropped. No limit or duplicate check is made here, so the
            // copied selection is restored as it was.
            for (int i = 0; i < count; i++)
                if (copy[i] >= 0 && copy[i] < VectorCount(list))
                    AddToSelection(copy[i]);
        }

        protected unsafe bool IsSelected(int idx)
        {
            // A linear scan, so RefreshAllView costs about items times selected entries.
            int count = VectorCount(selected);
            for (int i = 0; i < count; i++)
                if (VectorAt(selected, i) == idx)
                    return true;
            return false;
        }

        // Fills the "all" view with the items not hidden by the selection or the search text.
        protected unsafe void RefreshAllView()
        {
            if (!initialized)
                InitComponents();
            // Matching ignores case and surrounding spaces; an empty filter shows every item not
            // hidden by the selection.
            string filter = eSearch.Text.Trim().ToLowerInvariant();
            lvAll.BeginUpdate();
            lvAll.Items.Clear();
            int count = VectorCount(list);
            for (int i = 0; i < count; i++)
            {
                // Selected items are hidden only when items move between the lists and cannot be
                // duplicated; otherwise they stay available.
                if (removeFromAll && !enableDuplicates && IsSelected(i))
                    continue;
                MultiSelectReserveItem* item = GetItem(i);
                string text = new string(Module1.GetCString(&item->name));
                // Substring match: with items Fire, Ice, Frost, Ice selected and filter "f", the
                // rows are Fire (tag 0) and Frost (tag 2).
                if (filter.Length != 0 && text.ToLowerInvariant().IndexOf(filter) < 0)
                    continue;
                ListViewItem lvi = new ListViewItem(text, item->image);
                // The Tag holds the index in list, which CurrentToReal and AddToSelection use to
                // find the row's item again.
                lvi.Tag = i;
                lvAll.Items.Add(lvi);
            }
            lvAll.EndUpdate();
        }

        // Maps a row of the "all" view to the index of its item.
        protected int CurrentToReal(int current)
        {
            // Out-of-range rows give -1, which callers must filter out.
            if (current < 0 || current >= lvAll.Items.Count)
                return -1;
            return (int)lvAll.Items[current].Tag;
        }

        // Shows the description of an item of the "all" list; subclasses show their own info.
        protected virtual unsafe void ShowItemDescription(int idx)
        {
            // The default description is the item's name in tbSimpleInfo; subclasses that install
            // their own panel override this.
            tbSimpleInfo.Text = new string(Module1.GetCString(&GetItem(idx)->name));
        }

        protected virtual unsafe void AddToSelection(int idx)
        {
            if (!initialized)
                InitComponents();
            // Entry and row are appended together, which keeps row i of lvSelected matching entry
            // i of selected.
            VectorPush(selected, idx);
            MultiSelectReserveItem* item = GetItem(idx);
            lvSelected.Items.Add(new ListViewItem(new string(Module1.GetCString(&item->name)), item->image));
            // Only the first row with this Tag is removed, since lvAll holds at most one row per
            // item.
            if (removeFromAll && !enableDuplicates)
                for (int i = 0; i < lvAll.Items.Count; i++)
                    if ((int)lvAll.Items[i].Tag == idx)
                    {
                        lvAll.Items.RemoveAt(i);
                        break;
                    }
            // Raised after the vector and both views have changed, so handlers see the new state.
            if (OnSelectionChanged != null)
                OnSelectionChanged(this);
        }

        // Removes the entry at position idx of the selected list.
        protected virtual unsafe void RemoveFromSelection(int idx)
        {
            // idx is a position in selected, not a list index; the matching lvSelected row is
            // removed at the same position to keep both in step.
            VectorRemoveAt(selected, idx);
            if (initialized)
            {
                lvSelected.Items.RemoveAt(idx);
                // The removed item may have to reappear in lvAll, and the whole view is rebuilt so
                // the search filter is applied as well.
                if (removeFromAll && !enableDuplicates)
                    RefreshAllView();
            }
            if (OnSelectionChanged != null)
                OnSelectionChanged(this);
        }

        private unsafe void OnAdd(object sender, EventArgs e)
        {
            int count = lvAll.SelectedIndices.Count;
            if (count == 0)
                return;
            // The list indices are collected before any add, because AddToSelection removes rows
            // from lvAll and would shift the selected row numbers.
            int[] items = new int[count];
            for (int i = 0; i < count; i++)
                items[i] = CurrentToReal(lvAll.SelectedIndices[i]);
            for (int i = 0; i < count; i++)
            {
                // Stops once the limit is reached: with a limit of 3, two selected and four rows
                // picked, only the first row is added.
                if (maxSelectCount >= 0 && VectorCount(selected) >= maxSelectCount)
                    break;
                // With duplicates off, an item already selected is skipped instead of added twice.
                if (!enableDuplicates && IsSelected(items[i]))
                    continue;
                AddToSelection(items[i]);
            }
        }

        private void OnRemove(object sender, EventArgs e)
        {
            int count = lvSelected.SelectedIndices.Count;
            if (count == 0)
                return;
            int[] rows = new int[count];
            lvSelected.SelectedIndices.CopyTo(rows, 0);
            // Rows are sorted and removed from the highest down, so each removal leaves the lower
            // positions still to be removed unchanged.
            Array.Sort(rows);
            for (int i = count - 1; i >= 0; i--)
                RemoveFromSelection(rows[i]);
            // Selects the row now at the first removed position, or the last row if removal
            // reached the end: removing rows 1 and 3 of 5 leaves 3 rows and selects row 1.
            int next = Math.Min(rows[0], lvSelected.Items.Count - 1);
            if (next >= 0)
                lvSelected.Items[next].Selected = true;
        }

        private unsafe void lvSelected_SelectedIndexChanged(object sender, EventArgs e)
        {
            tbSimpleInfo.Text = "";
            // Only a single selected row gets a description; lvSelected rows index selected
            // directly, and the bounds check guards against a row the vector lacks.
            if (lvSelected.SelectedIndices.Count == 1)
            {
                int pos = lvSelected.SelectedIndices[0];
                if (pos < VectorCount(selected))
                    ShowItemDescription(VectorAt(selected, pos));
            }
        }

        private void eSearch_KeyUp(object sender, KeyEventArgs e)
        {
            RefreshAllView();
        }
    }

    public partial class UnitSpellsSelectBox
    {
        /// <summary>
        /// Shows the spell info panel once FillSpells has built the controls.
        /// </summary>
        protected override void OnCreated()
        {
            SetInfoVisible(true);
        }

        private unsafe void InitItems()
        {
            // The unit's own spell list provides the names that start out selected.
            FillSpells(&unit->spells);
        }
    }

    public partial class SpellsSelectBox
    {
        /// <summary>
        /// Shows the spell info panel once FillSpells has built the controls.
        /// </summary>
        protected override void OnCreated()
        {
            SetInfoVisible(true);
        }

        private unsafe void InitItems()
        {
            // Uses the vector stored by the constructor, which may be null for an empty starting
            // selection.
            FillSpells(spells);
        }

        // Writes the selection back into the list given to the constructor.
        public unsafe void Apply()
        {
            // Writes the selection into the same vector that provided the starting names.
            Apply(spells);
        }
    }
}
