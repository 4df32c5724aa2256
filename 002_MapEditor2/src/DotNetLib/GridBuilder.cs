/*
 * Fills a SourceGrid2 grid cell by cell, left to right within a row and top to bottom across rows.
 * BeginBuild binds the grid, sets its starting size, supplies default header models and behaviour
 * where none were set, and suspends layout. Each Add call places one cell at the cursor and moves
 * one column right. NewRow only flags that the next Add starts a new row, and the grid gains rows
 * on demand. Calls must go BeginBuild, then Adds and NewRow, then EndBuild, which sizes the
 * columns and resumes layout.
 */
namespace DotNetLib
{
    using System;
    using System.Drawing;
    using SourceGrid2;



    class GridBuilder
    {
        public SourceGrid2.VisualModels.IVisualModel columnHeaderModel;
        public SourceGrid2.VisualModels.IVisualModel fixedCellModel;
        public SourceGrid2.VisualModels.IVisualModel normalCellModel;
		public SourceGrid2.BehaviorModels.IBehaviorModel columnHeaderBehaviour;
		public SourceGrid2.EditableMode			editMode;

        SourceGrid2.Grid grid;
        /// <summary>
        /// Cursor of the next cell; currentCol is reset to 0 on every row change.
        /// </summary>
        int currentRow;
        int currentCol;
        /// <summary>
        /// Deferred row advance, so that a NewRow call with no Add after it adds no empty row.
        /// </summary>
        bool nextNewRow;

        /// <summary>
        /// Shared by every text cell; its EditableMode is fixed here, so later changes to editMode
        /// reach only the numeric and combo cells.
        /// </summary>
        SourceGrid2.DataModels.IDataModel textEditor;



        public GridBuilder()
        {
            grid = null;
            currentRow = 0;
			columnHeaderModel = null;
			fixedCellModel = null;
			normalCellModel = null;
            columnHeaderBehaviour = null;
			editMode = EditableMode.Focus | EditableMode.SingleClick | EditableMode.AnyKey;


			textEditor = SourceGrid2.Utility.CreateDataModel( typeof(string ) );
			textEditor.EditableMode = editMode;
		}



		public void BeginBuild( SourceGrid2.Grid _grid, int num_rows, int num_cols )
		{
			grid = _grid;
			currentCol = 0;
			// Starting at -1 with nextNewRow set makes the first Add move the cursor to row 0.
			currentRow = -1;
			nextNewRow = true;


        // colors
		if( columnHeaderModel == null )
		{
		    // Defaults are made only where the caller left a model null, and once made they stay
		    // on this builder for later builds.
		    columnHeaderModel = new SourceGrid2.VisualModels.Common( false );
 			columnHeaderModel.BackColor = System.Drawing.Color.SteelBlue;
 			columnHeaderModel.ForeColor = System.Drawing.Color.White;
 			columnHeaderModel.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
		}

		if( fixedCellModel == null )
		{
 			fixedCellModel = new SourceGrid2.VisualModels.Common( false );
			fixedCellModel.BackColor = grid.BackColor;
		}

		if( columnHeaderBehaviour == null )
		{
			columnHeaderBehaviour = new SourceGrid2.BehaviorModels.Unselectable();
		}


		// Only the starting size; CheckNewRow adds rows one at a time as the cursor passes the
		// last one.
		grid.Redim( num_rows, num_cols );

		// temporary suspend ui updates
		grid.SuspendLayout();
	}



        public SourceGrid2.Cells.Real.Cell AddHeader( string text )
        {
            CheckNewRow();
            // When the row is already full, no cell is placed, the cursor stays put and the caller
            // gets null.
            if( currentCol >= grid.Columns.Count )
                return null;

            SourceGrid2.Cells.Real.Cell col = new SourceGrid2.Cells.Real.Header(
                text.Translate(), columnHeaderModel, columnHeaderBehaviour );
            grid[currentRow, currentCol++] = col;
            return col;
        }

        public SourceGrid2.Cells.Real.Cell AddFixedCell( string text )
        {
            CheckNewRow();
            if( currentCol >= grid.Columns.Count )
                return null;

            // Fixed cells are built as headers too, differing only in the visual model, and they
            // share the unselectable behaviour.
            SourceGrid2.Cells.Real.Cell col = new SourceGrid2.Cells.Real.Header(
                text.Translate(), fixedCellModel, columnHeaderBehaviour );
            grid[currentRow, currentCol++] = col;
            return col;
        }

		public SourceGrid2.Cells.Real.Cell AddTextEdit( string init_text )
		{
			CheckNewRow();
			if( currentCol >= grid.Columns.Count )
				return null;

			SourceGrid2.Cells.Real.Cell cell = new SourceGrid2.Cells.Real.Cell(
				init_text, textEditor, normalCellModel );
			grid[currentRow, currentCol++] = cell;
            return cell;
		}

		public SourceGrid2.Cells.Real.Cell AddNumEdit( int val, int min_val, int max_val )
		{
			CheckNewRow();
			if( currentCol >= grid.Columns.Count )
				return null;

			// Clamps the start value into range, e.g. 15 with range 0..10 becomes 10, and -3
			// becomes 0.
			if( val < min_val )
				val = min_val;
			if( val > max_val )
				val = max_val;

			// A fresh editor per cell, since each numeric cell may have its own limits; the local
			// name hides the shared textEditor field.
			SourceGrid2.DataModels.EditorTextBoxNumeric  textEditor = new SourceGrid2.DataModels.EditorTextBoxNumeric( typeof( int ) );
			textEditor.NumericCharStyle = SourceLibrary.Windows.Forms.NumericCharStyle.NegativeToLeft;
			textEditor.MinimumValue = min_val;
			textEditor.MaximumValue = max_val;
			textEditor.AllowNull = false;
			textEditor.EditableMode = editMode;

			SourceGrid2.Cells.Real.Cell cell = new SourceGrid2.Cells.Real.Cell(
				val, textEditor, normalCellModel );
			grid[currentRow, currentCol++] = cell;
			return cell;
		}

		/// <summary>
		/// Same as the ranged overload, but without minimum or maximum.
		/// </summary>
		public SourceGrid2.Cells.Real.Cell AddNumEdit( int val )
		{
			CheckNewRow();
			if( currentCol >= grid.Columns.Count )
				return null;

			SourceGrid2.DataModels.EditorTextBoxNumeric  textEditor = new SourceGrid2.DataModels.EditorTextBoxNumeric( typeof( int ) );
			textEditor.NumericCharStyle = SourceLibrary.Windows.Forms.NumericCharStyle.NegativeToLeft;
			textEditor.AllowNull = false;
			textEditor.EditableMode = editMode;

			SourceGrid2.Cells.Real.Cell cell = new SourceGrid2.Cells.Real.Cell(
				val, textEditor, normalCellModel );
			grid[currentRow, currentCol++] = cell;
			return cell;
		}

        public SourceGrid2.Cells.Real.Cell AddComboBox( string value, string[] items )
        {
            CheckNewRow();
            if( currentCol >= grid.Columns.Count )
                return null;

            SourceGrid2.Cells.Real.ComboBox cmb = new SourceGrid2.Cells.Real.ComboBox(
                value, typeof( string ), items, false );
            ((SourceLibrary.ComponentModel.Validator.IValidator)cmb.DataModel).AllowStringConversion = false;
            cmb.DataModel.EditableMode = editMode;
            grid[currentRow, currentCol++] = cmb;
            return cmb;
        }

		/// <summary>
		/// The start value is items[itemIndex], so the index must lie within items or the array
		/// access throws.
		/// </summary>
		public SourceGrid2.Cells.Real.Cell AddComboBox( int itemIndex, string[] items )
		{
			CheckNewRow();
			if( currentCol >= grid.Columns.Count )
				return null;

			SourceGrid2.Cells.Real.ComboBox cmb = new SourceGrid2.Cells.Real.ComboBox(
				items[itemIndex], typeof( string ), items, true );
			((SourceLibrary.ComponentModel.Validator.IValidator)cmb.DataModel).AllowStringConversion = false;
			cmb.DataModel.EditableMode = editMode;
			grid[currentRow, currentCol++] = cmb;
			return cmb;
		}

        /// <summary>
        /// Only sets the flag; repeated calls before the next Add still advance a single row.
        /// </summary>
        public void NewRow()
        {
            nextNewRow = true;
        }

        public void EndBuild()
        {
            grid.AutoSizeAll();
            grid.AutoStretchColumnsToFitWidth = true;
            grid.StretchColumnsToFitWidth();

			// resume ui updates
			grid.ResumeLayout( true );
        }

        /// <summary>
        /// Advances the row once per flagged NewRow and grows the grid when the cursor reaches the
        /// row count. Example: BeginBuild with 1 row, four Adds fill row 0; after NewRow the next
        /// Add sets currentRow to 1, which equals Rows.Count 1, so the grid is redimensioned to 2
        /// rows.
        /// </summary>
        void CheckNewRow()
        {
            if( nextNewRow )
            {
                nextNewRow = false;
                ++currentRow;
                currentCol = 0;
                if( currentRow == grid.Rows.Count )
                    grid.Redim( currentRow + 1, grid.Columns.Count );
            }
        }
    }
}
