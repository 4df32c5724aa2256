using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DotNetLib
{
	[ToolboxItem(true)]
	public class FolderSelect : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox edText;
		private System.Windows.Forms.Button btSelect;
		private System.Windows.Forms.FolderBrowserDialog folderBrowser;

		private System.ComponentModel.Container components = null;

		string _DialogDescription;

		[Category("Folder Selection"), Description("заголовок окна выбора папки")]
		public string DialogDescription
		{
			get{return _DialogDescription;}
			set{_DialogDescription=value;}
		}

		FolderPathMode _FolderPathMode;
		[Category("Folder Selection"), Description("используется относительный или абсолютный путь для файла.")]
		public FolderPathMode FolderPathMode
		{
			get{return _FolderPathMode;}
			set{_FolderPathMode=value;}
		}

        private string _Path;
		[Category("Folder Selection"), Description("абсолютный путь")]
		public string AbsolutePath
		{
			get{return _Path;}
			set
			{
				string v="";
                if (value.Length>0)
					v=Path.GetFullPath(value);
				if (v!=_Path)
				{
					_Path=v;
					UpdateFileName();
					OnPathChanged(new PathChangedEventArgs(_Path));
				}
			}
		}

		[Category("Folder Selection"), Description("относительный путь")]
		public string RelativePath
		{
			get
			{
				// A path equal to the root gives "", e.g. with root "C:\Data", "C:\Data" gives ""
				// and "C:\Data\x" gives "x"; with root "C:\", "C:\x" gives "x".
				int root=RelativeBaseFolder.TrimEnd(Path.DirectorySeparatorChar).Length;
				if (AcceptPath(_Path ))
					if (_Path.Length-root-1>0)
						return _Path.Substring(root+1,_Path.Length-root-1);
					else
						return "";
				else
					return "";
			}
			set
			{
				try
				{
					AbsolutePath=Path.Combine(RelativeBaseFolder,value);
				}
				catch (System.ArgumentException)
				{
					AbsolutePath="";
				}
			}
		}

		string _RelativeBaseFolder;
		[Category("Folder Selection"), Description("корневой каталог в случае использования относительного пути")]
		public string RelativeBaseFolder
		{
			get{return _RelativeBaseFolder;}
			set
			{
				// Stored as a full path without a trailing backslash, so RelativePath's +1 skips
				// exactly one separator: "C:\Data\" becomes "C:\Data". A root such as "C:\" keeps
				// it, as "C:" alone names the drive's current folder.
				_RelativeBaseFolder=value;
				if (value.Length>0)
					_RelativeBaseFolder=Path.GetFullPath(value);
				
				if (_RelativeBaseFolder.Length>0)
					if (_RelativeBaseFolder[_RelativeBaseFolder.Length-1]==Path.DirectorySeparatorChar && _RelativeBaseFolder!=Path.GetPathRoot(_RelativeBaseFolder))
						_RelativeBaseFolder=_RelativeBaseFolder.Substring(0,_RelativeBaseFolder.Length-1);

			}
		}

		void UpdateFileName()
		{
			if (FolderPathMode==FolderPathMode.UseAbsolutePath)
				edText.Text=AbsolutePath;
			else
				edText.Text=RelativePath;
			// Clear any selection and put the caret at the end so the tail of a long path is
			// visible.
			edText.SelectionLength=0;
			edText.SelectionStart=edText.Text.Length;
		}
	
		/// <summary>
		/// For a folder, Path.GetDirectoryName yields its parent, so the parent must exist; the
		/// path must also begin with the full root and a separator (the root itself counts),
		/// compared ignoring case, so "C:\Data2" is not under "C:\Data".
		/// </summary>
		bool AcceptPath(string path)
		{
			if (path.Length==0)
				return false;

			string BaseFolder=Path.GetFullPath(RelativeBaseFolder);
			if (BaseFolder.Length==0)
				return false;

			if (!Directory.Exists(Path.GetDirectoryName(path)))
				return false;

			BaseFolder=BaseFolder.TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
			path+=Path.DirectorySeparatorChar;
			if (BaseFolder.Length<=path.Length)
				if (String.Compare(BaseFolder,0,path,0,BaseFolder.Length,true)==0)
					return true;
			return false;
		}

		void btSelect_Click(object sender, System.EventArgs e)
		{
			folderBrowser.Description=DialogDescription;

			string path;
			while(true)
			{
                // Each pass reseeds the dialog from the stored value, or from the root when that
                // value lies outside it, so after a rejection it reopens there and not at the
                // rejected folder.
                if (FolderPathMode==FolderPathMode.UseAbsolutePath)
						folderBrowser.SelectedPath=AbsolutePath;
				else
				{
					if (!AcceptPath(AbsolutePath))
						folderBrowser.SelectedPath=Path.GetFullPath(RelativeBaseFolder);
					else
						folderBrowser.SelectedPath=AbsolutePath;
				}

				// Cancel, or OK with no folder chosen, leaves AbsolutePath unchanged, also after a rejection.
				if (folderBrowser.ShowDialog() != DialogResult.OK || folderBrowser.SelectedPath.Length==0)
					return;

				path=Path.GetFullPath(folderBrowser.SelectedPath);

				if (FolderPathMode==FolderPathMode.UseAbsolutePath)
					break;

				string relbase=Path.GetFullPath(RelativeBaseFolder);
				if (AcceptPath(path))
					break;

				MessageBox.Show("You must select the root folder '" + relbase + "' or one of it's subfolders!", "Error");
			}

			// Through the property so the path is normalized and PathChanged fires on change.
			AbsolutePath=path;
		}

		public FolderSelect()
		{
			bool CtorCompleted=false;

			try
			{
				// This call is required by the Windows.Forms Designer.
				InitializeComponent();

				DialogDescription="Choose a folder:";
				FolderPathMode=FolderPathMode.UseAbsolutePath;
				RelativeBaseFolder="";

				// _Path starts null, so this always counts as a change and leaves it "" for later
				// checks. An empty root is allowed because the setter skips GetFullPath on "".
				AbsolutePath="";
				CtorCompleted=true;
			}
			finally
			{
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderSelect));
			this.edText = new System.Windows.Forms.TextBox();
			this.btSelect = new System.Windows.Forms.Button();
			this.folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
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
			// FolderSelect
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.edText);
			this.Controls.Add(this.btSelect);
			this.Name = "FolderSelect";
			this.Size = new System.Drawing.Size(291, 22);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		[Category("Folder Selection"), Description("выбранный путь изменен")]
		public event PathChangedEvent PathChanged;

		protected void OnPathChanged(PathChangedEventArgs e)
		{
			PathChangedEvent handler=PathChanged;
			if (handler!=null)
				handler(this,e);
		}
	}

	public class PathChangedEventArgs : EventArgs
	{
		private string _Path;

		public PathChangedEventArgs(string _path)
		{
			_Path=_path;
		}
		public string Path
		{
			get
			{
				return _Path;
			}
		}
	}
}
