/*
 * A WinForms user control that shows a chosen file in a read-only text box beside a button that
 * opens an open or save dialog. The choice is held in one field as a full path. The
 * AbsoluteFileName setter normalises it, refreshes the text box and raises FileNameChanged only
 * when the value differs. RelativeFileName reads and writes the same field by cutting or joining
 * RelativeBaseFolder. In relative mode the dialog keeps reopening until the chosen file lies under
 * that folder or the user cancels.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DotNetLib
{
	[ToolboxItem(true)]
	public class FileSelect : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox edText;
		private System.Windows.Forms.Button btSelect;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;

		private System.ComponentModel.Container components = null;

		FileSelectMode _FileSelectMode;

		[Category("File Selection"), Description("режим показа диалога для выбора файла")]
		public FileSelectMode FileSelectMode
		{
			get{return _FileSelectMode;}
			set{_FileSelectMode=value;}
		}

        private string _FileName;

		[Category("File Selection"), Description("выбранное имя файла - абсолютный путь")]
		public string AbsoluteFileName
		{
			get{return _FileName;}
			set
			{
				string v="";
                // An empty value stays "" and skips GetFullPath, which rejects empty strings. Any
                // other value is made full against the current directory, e.g. "a.txt" becomes
                // "<current dir>\a.txt".
                if (value.Length>0)
					v=Path.GetFullPath(value);
				// The compare is case-sensitive, so "C:\A.txt" replacing "c:\a.txt" counts as a
				// change and raises the event.
				if (v!=_FileName)
				{
					_FileName=v;
					// The text box is updated before the event, so handlers already see the new
					// display.
					UpdateFileName();
					OnFileNameChanged(new FileNameChangedEventArgs(_FileName));
				}
			}
		}

		[Category("File Selection"), Description("выбранное имя файла - относительный путь")]
		public string RelativeFileName
		{
			get
			{
				// Cuts the root and one separator off the front, e.g. root "C:\Data" and file
				// "C:\Data\a\b.txt" give "a\b.txt", root "C:\" and "C:\b.txt" give "b.txt"; a file
				// outside the root gives "".
				if (AcceptPath(_FileName ))
					return _FileName.Substring(RelativeBaseFolder.TrimEnd(Path.DirectorySeparatorChar).Length+1);
				else
					return "";
			}
			set
			{
				try
				{
					// Path.Combine returns a rooted value unchanged, so an absolute path passes
					// straight through. An empty root leaves the value relative to the current
					// directory. A path that Combine rejects clears the selection instead of
					// throwing.
					AbsoluteFileName=Path.Combine(RelativeBaseFolder,value);
				}
				catch (System.ArgumentException)
				{
					AbsoluteFileName="";
				}
			}
		}

		string _Filter;
		[Category("File Selection"), Description("фильтр для файлов вида Text files(*.txt)|*.txt|All files(*.*)|*.*")]
		public string Filter
		{
			get{return _Filter;}
			set{_Filter=value;}
		}

		string _DialogTitle;
		[Category("File Selection"), Description("заголовок окна выбора файла")]
		public string DialogTitle
		{
			get{return _DialogTitle;}
			set{_DialogTitle=value;}
		}

		FilePathMode _FilePathMode;
		[Category("File Selection"), Description("используется относительный или абсолютный путь для файла.")]
		public FilePathMode FilePathMode
		{
			get{return _FilePathMode;}
			set{_FilePathMode=value;}
		}

		string _RelativeBaseFolder;
		[Category("File Selection"), Description("корневой каталог в случае использования относительного пути")]
		public string RelativeBaseFolder
		{
			get{return _RelativeBaseFolder;}
			// Stored as FolderSelect stores it: a full path without a trailing separator, but a
			// root such as "C:\" keeps it, as "C:" alone names the drive's current folder.
			set
			{
				_RelativeBaseFolder=value.Length>0?Path.GetFullPath(value):value;
				if (_RelativeBaseFolder.Length>0 && _RelativeBaseFolder!=Path.GetPathRoot(_RelativeBaseFolder))
					_RelativeBaseFolder=_RelativeBaseFolder.TrimEnd(Path.DirectorySeparatorChar);
			}
		}

		[Category("File Selection"), Description("режим только для чтения")]
		public bool ReadOnly
		{
			// The text box is always read-only, so disabling the button is what stops the user
			// from changing the file; code can still set names.
			get{return !btSelect.Enabled;}
			set{btSelect.Enabled=!value;}
		}

		[Category("File Selection"), Description("выставляемый номер фильтра при показе диалога")]
		public int FilterIndex
		{
			get
			{
				// The index lives on whichever dialog matches the current mode, so a value set
				// before FileSelectMode is switched is not seen afterwards.
				if (FileSelectMode==FileSelectMode.FileSelectOpen)
					return openFileDialog.FilterIndex;
				else
					return saveFileDialog.FilterIndex;
			}
			set
			{
				if (FileSelectMode==FileSelectMode.FileSelectOpen)
					openFileDialog.FilterIndex=value;
				else
					saveFileDialog.FilterIndex=value;
			}
		}

		bool _FileNameOnly;
		[Category("Behavior"), Description("режим отображения только имени файла без пути")]
		public bool FileNameOnly
		{
			get{return _FileNameOnly;}
			set{_FileNameOnly=value;}
		}

		/// <summary>
		/// The text is rebuilt only when AbsoluteFileName changes; changing FilePathMode,
		/// FileNameOnly or RelativeBaseFolder alone leaves the old text shown. In relative mode a
		/// file outside the root shows an empty box.
		/// </summary>
		void UpdateFileName()
		{
			if (FilePathMode==FilePathMode.UseAbsolutePath)
			{
				// An empty name would make FileInfo throw; it is shown as it is.
				if (FileNameOnly && AbsoluteFileName.Length>0)
				{
					FileInfo info=new FileInfo(AbsoluteFileName);
					// Name is the last path segment, e.g. "C:\Data\a\b.txt" shows "b.txt".
					edText.Text=info.Name;
				}
				else
					edText.Text=AbsoluteFileName;
			}
			else
			{
				if (FileNameOnly && RelativeFileName.Length>0)
				{
					FileInfo info=new FileInfo(RelativeFileName);
					edText.Text=info.Name;
				}
				else
					edText.Text=RelativeFileName;
			}
			// Puts the caret at the end so that, in a narrow box, the end of a long path is what
			// stays in view.
			edText.SelectionStart=edText.Text.Length;
		}
	
		/// <summary>
		/// Accepts a path whose folder exists and which begins with the full root path and a
		/// separator, compared ignoring case, so "C:\Data2\a.txt" is not under "C:\Data".
		/// </summary>
		bool AcceptPath(string path)
		{
			if (path.Length==0)
				return false;

			string BaseFolder=Path.GetFullPath(RelativeBaseFolder);
			if (BaseFolder.Length==0)
				return false;

			// For "C:\Data\a\b.txt" the folder "C:\Data\a" must exist on disk; otherwise the file
			// counts as outside the root.
			if (!Directory.Exists(Path.GetDirectoryName(path)))
				return false;

			BaseFolder=BaseFolder.TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
			if (BaseFolder.Length<=path.Length)
				if (String.Compare(BaseFolder,0,path,0,BaseFolder.Length,true)==0)
					return true;
			return false;
		}

		void btSelect_Click(object sender, System.EventArgs e)
		{
			FileDialog dialog;

            if (FileSelectMode==FileSelectMode.FileSelectOpen)
				dialog=openFileDialog;
			else
				dialog=saveFileDialog;

			dialog.Title  = DialogTitle;
			dialog.Filter = Filter;
			if (FilePathMode==FilePathMode.UseAbsolutePath)
			{
				// A stored name with no file part, such as "" or a path ending in a separator,
				// serves as the starting folder. Otherwise the full name is pre-filled and the
				// dialog starts in the process's current directory.
				if (Path.GetFileName(AbsoluteFileName).Length==0)
				{
					dialog.FileName="";
					dialog.InitialDirectory=AbsoluteFileName;
				}
				else
				{
					dialog.FileName = AbsoluteFileName;
					dialog.InitialDirectory=Environment.CurrentDirectory;
				}
			}
			else
			{
				// Relative mode always starts in the root and pre-fills the current file only when
				// it lies under that root.
				dialog.InitialDirectory=Path.GetFullPath(RelativeBaseFolder);
				if (!AcceptPath(AbsoluteFileName))
					dialog.FileName="";
				else
					dialog.FileName = AbsoluteFileName;
			}

			if (dialog.ShowDialog() == DialogResult.OK)
			{
				string path;
				// Absolute mode takes the first OK. Relative mode reopens the dialog after each
				// rejected pick until an accepted path or a cancel.
				while(true)
				{
					path=Path.GetFullPath(dialog.FileName);
					if (FilePathMode==FilePathMode.UseAbsolutePath)
						break;

					string relbase=Path.GetFullPath(RelativeBaseFolder);
					if (AcceptPath(path))
						break;

					MessageBox.Show("You must select file from the root folder '" + relbase + "' or one of it's subfolders!", DialogTitle);
					// The rejected name is cleared so the reopened dialog does not offer it again.
					dialog.FileName="";
					if (dialog.ShowDialog() != DialogResult.OK)
						return;
				}

				// Goes through the setter, so picking the same file again raises no event.
				AbsoluteFileName=path;
			}
		}

		public FileSelect()
		{
			bool CtorCompleted=false;

			try
			{
				// This call is required by the Windows.Forms Designer.
				InitializeComponent();

				FileSelectMode=FileSelectMode.FileSelectOpen;
				Filter="All files(*.*)|*.*";
				DialogTitle="Select file";
				FilePathMode=FilePathMode.UseAbsolutePath;
				RelativeBaseFolder="";

				// _FileName starts as null; assigning "" makes it a string before any Length check
				// runs. This assignment comes after FilePathMode is set, so UpdateFileName takes
				// the absolute branch.
				AbsoluteFileName="";
				CtorCompleted=true;
			}
			finally
			{
				// If any step threw, the half-built control is disposed, and the exception still
				// propagates.
				if (!CtorCompleted)
					this.Dispose();
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The try/finally lets base.Dispose run even when disposing the components throws.
				try
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
				base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileSelect));
			this.edText = new System.Windows.Forms.TextBox();
			this.btSelect = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// edText
			// 
			this.edText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edText.Location = new System.Drawing.Point(0, 1);
			this.edText.Name = "edText";
			this.edText.ReadOnly = true;
			this.edText.Size = new System.Drawing.Size(266, 20);
			this.edText.TabIndex = 0;
			this.edText.WordWrap = false;
			this.edText.SizeChanged += new System.EventHandler(this.edText_SizeChanged);
			// 
			// btSelect
			// 
			this.btSelect.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btSelect.Image = ((System.Drawing.Image)(resources.GetObject("btSelect.Image")));
			this.btSelect.Location = new System.Drawing.Point(268, 0);
			this.btSelect.Name = "btSelect";
			this.btSelect.Size = new System.Drawing.Size(23, 23);
			this.btSelect.TabIndex = 1;
			this.btSelect.UseVisualStyleBackColor = true;
			this.btSelect.Click += new System.EventHandler(this.btSelect_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog_FileOk);
			// 
			// FileSelect
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.edText);
			this.Controls.Add(this.btSelect);
			this.Name = "FileSelect";
			this.Size = new System.Drawing.Size(291, 22);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Moves the caret to the start and then to the end, so after a resize the box scrolls back
		/// to show the end of the path.
		/// </summary>
		private void edText_SizeChanged(object sender, EventArgs e)
		{
			edText.SelectionStart=0;
			edText.SelectionStart=edText.Text.Length;
		}

		private void openFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Every pick is accepted here; the relative-root check runs only after the dialog
			// closes, in btSelect_Click.
			e.Cancel=false;
		}

		[Category("File Selection"), Description("выбранный файл изменен")]
		public event FileNameChangedEvent FileNameChanged;

		protected void OnFileNameChanged(FileNameChangedEventArgs e)
		{
			// The delegate is copied first, so a handler removed between the null check and the
			// call cannot leave a null to invoke.
			FileNameChangedEvent handler=FileNameChanged;
			if (handler!=null)
				handler(this,e);
		}
	}

	/// <summary>
	/// Carries the new full path to FileNameChanged handlers, or "" when the selection was cleared.
	/// </summary>
	public class FileNameChangedEventArgs : EventArgs
	{
		private string _FileName;

		public FileNameChangedEventArgs(string _filename)
		{
			_FileName=_filename;
		}
		public string FileName
		{
			get
			{
				return _FileName;
			}
		}
	}
}
