/*
 * A small tool window holding a month calendar and a "None" link. Both are exposed through
 * properties so that callers can read the chosen date or react to the link; the form itself
 * handles no events.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Todo
{
	public class NodeDateTimePicker : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MonthCalendar monthCalendar1;
		private System.Windows.Forms.LinkLabel linkLabel1;

		public NodeDateTimePicker(string title)
		{
			InitializeComponent();

			Text = title;
			// A fixed tool-window border with no maximize or minimize box keeps the picker at its
			// designed size.
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;

			/*MonthCalendar does not display correctly under XP so this is a hack fix*/
			if (Utility.Settings.IsXP)
			{
				// Under XP the form is sized from the calendar plus a margin, and the link moves
				// up and to the right to stay inside it.
				Size s = monthCalendar1.Size;
				s.Width += 4;
				s.Height += 25;
				Size = s;

				Point t = linkLabel1.Location;
				t.Y -= 7;
				t.X += 120;
				linkLabel1.Location = t;
			}
		}

		public MonthCalendar Calendar
		{
			get
			{
				return monthCalendar1;
			}
		}

		public LinkLabel NoDate
		{
			get
			{
				return linkLabel1;
			}
		}

		#region Visual Studio Generated

		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		private void InitializeComponent()
		{
			this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// monthCalendar1
			// 
			this.monthCalendar1.Location = new System.Drawing.Point(-1, -1);
			this.monthCalendar1.Margin = new System.Windows.Forms.Padding(0);
			this.monthCalendar1.MaxSelectionCount = 1;
			this.monthCalendar1.Name = "monthCalendar1";
			this.monthCalendar1.TabIndex = 1;
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.BackColor = System.Drawing.SystemColors.Window;
			this.linkLabel1.Location = new System.Drawing.Point(16, 144);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(33, 13);
			this.linkLabel1.TabIndex = 2;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "None";
			// 
			// NodeDateTimePicker
			// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(225, 159);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.monthCalendar1);
			this.Name = "NodeDateTimePicker";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "NodeDateTimePicker";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
