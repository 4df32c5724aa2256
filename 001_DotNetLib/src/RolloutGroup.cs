/*
 * A collapsible group: a caption strip sits over a group box that holds an inner panel for child
 * controls. Clicking the caption toggles Collapsed, which hides the panel, shrinks the control to
 * 25 pixels and remembers the previous height so expanding can restore it. AddControl stacks
 * children top-down and grows the height by each child's height. ClearControls goes back to the
 * empty height of 35. The caption paints its own plus/minus box and text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DotNetLib
{
	public class RolloutGroup : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox grpPanel;
		private System.Windows.Forms.Panel pCaption;
		private System.Windows.Forms.Panel pControls;

		private System.ComponentModel.Container components = null;

		bool _Collapsed;

		public RolloutGroup(string caption)
		{
			bool CtorCompleted=false;

			try
			{
				// This call is required by the Windows.Forms Designer.
				InitializeComponent();

				_Collapsed=false;
				// 35 is the empty height that AddControl grows from and ClearControls returns to.
				Height=35;
				Caption=caption;
				CtorCompleted=true;
			}
			finally
			{
				if (!CtorCompleted)
					this.Dispose();
			}
		}

		public RolloutGroup()
		{
			bool CtorCompleted=false;

			try
			{
				// This call is required by the Windows.Forms Designer.
				InitializeComponent();

				_Collapsed=false;
				Height=35;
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
			this.grpPanel = new System.Windows.Forms.GroupBox();
			this.pCaption = new System.Windows.Forms.Panel();
			this.pControls = new System.Windows.Forms.Panel();
			this.grpPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpPanel
			// 

			this.grpPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grpPanel.Controls.Add(this.pControls);
			this.grpPanel.Location = new System.Drawing.Point(0, 3);
			this.grpPanel.Name = "grpPanel";
			this.grpPanel.Size = new System.Drawing.Size(257, 176);
			this.grpPanel.TabIndex = 1;
			this.grpPanel.TabStop = false;
			// 
			// pCaption
			// 
			this.pCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pCaption.BackColor = System.Drawing.Color.Silver;
			this.pCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pCaption.Location = new System.Drawing.Point(6, 0);
			this.pCaption.Name = "pCaption";
			this.pCaption.Size = new System.Drawing.Size(234, 17);
			this.pCaption.TabIndex = 0;
			this.pCaption.Click += new System.EventHandler(this.pCaption_Click);
			this.pCaption.Paint += new System.Windows.Forms.PaintEventHandler(this.pCaption_Paint);
			// 
			// pControls
			// 
			this.pControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pControls.Location = new System.Drawing.Point(6, 20);
			this.pControls.Name = "pControls";
			this.pControls.Size = new System.Drawing.Size(245, 150);
			this.pControls.TabIndex = 0;
			// 
			// RolloutGroup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pCaption);
			this.Controls.Add(this.grpPanel);
			this.Name = "RolloutGroup";
			this.Size = new System.Drawing.Size(257, 182);
			this.grpPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		public string Caption
		{
			get{return pCaption.Text;}
			set{pCaption.Text=value;}
		}

		public bool Collapsed
		{
			get{return _Collapsed;}

			// Setting the current value again does nothing, so the stored height is overwritten
			// only by a real collapse.
			set{if (_Collapsed!=value)
				{
					_Collapsed=value;
					if (value)
					{
						_StoredHeight=Height;
						pControls.Visible=false;
						Height=25;
					}
					else
					{
						Height=_StoredHeight;
						pControls.Visible=true;
					}
					// Repaints the caption so the box switches between minus and plus.
					pCaption.Invalidate();
				}
			}
		}

		private int _StoredHeight;

		public void AddControl(System.Windows.Forms.Control control)
		{
			pControls.SuspendLayout();
			control.Dock=DockStyle.Top;
			pControls.Controls.Add(control);
			// Docking lays out from the highest index down, so putting each new child at index 0
			// places it below the earlier ones. Adding A and then B shows A above B.
			pControls.Controls.SetChildIndex(control,0);
			// A 20-pixel child added to an empty 35-pixel group makes it 55 high.
			this.Height=control.Height+this.Height;
			pControls.ResumeLayout();
		}

		public void ClearControls()
		{
			Height=35;
			pControls.Controls.Clear();
		}

		private void pCaption_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Draws a 10×10 white box at (3,2) with a horizontal stroke. When collapsed, a
			// vertical stroke is added to make a plus. The caption text starts at x=18, to the
			// right of the box.
			Pen blackPen=new Pen(Color.Black);
			using (SolidBrush fill=new SolidBrush(Color.White))
				e.Graphics.FillRectangle(fill,3,2,10,10);
			e.Graphics.DrawRectangle(blackPen,3,2,10,10);
			e.Graphics.DrawLine(blackPen,5,7,11,7);
			if (_Collapsed)
				e.Graphics.DrawLine(blackPen,8,4,8,10);
			blackPen.Dispose();

			if (pCaption.Text.Length>0)
			{
				using (SolidBrush text=new SolidBrush(pCaption.ForeColor))
					e.Graphics.DrawString(pCaption.Text,
						pCaption.Font,
						text,
						18,1);
			}
		}

		private void pCaption_Click(object sender, System.EventArgs e)
		{
			Collapsed=!Collapsed;
		}
	}
}
