using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;

namespace Todo
{
	/// <summary>
	/// Lists the alerts, each with a link that shows its action in the main window.
	/// </summary>
	public class AlertDisplay : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel _alertPanel;
		private Todo _todo;

		public AlertDisplay(ArrayList alerts, Todo todo)
		{
			InitializeComponent();

			_todo = todo;
			Icon = Utility.Settings.TodoIcon;

			// Rows are 24 pixels apart, starting at y 8. The third alert, for example, sits at y
			// 56, with its link at x 8 and its label at x 90.
			int y = 8;
			foreach (Alert alert in alerts)
			{
				Label label = new Label();
				label.AutoSize = true;
				label.Location = new Point(90, y);
				label.Text = alert.Reason + ": " + ((Node)alert.Node.Tag).Text;
				_alertPanel.Controls.Add(label);

				LinkLabel link = new LinkLabel();
				link.AutoSize = true;
				link.Location = new Point(8, y);
				link.Text = "View Action";
				link.Tag = alert;
				link.LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);
				_alertPanel.Controls.Add(link);

				y += 24;
			}
		}

		/// <summary>
		/// Expands the action's parents, selects only it, scrolls to it and brings the main window
		/// forward.
		/// </summary>
		private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			TreeNodeAdv node = ((Alert)((LinkLabel)sender).Tag).Node;

			node.ExpandParents();
			_todo.viewTree.SelectedNode = node;
			_todo.viewTree.ScrollTo(node);

			// A minimized main window is put back in the taskbar and restored to normal size
			// before Activate is called.
			if (_todo.WindowState == FormWindowState.Minimized)
			{
				_todo.ShowInTaskbar = true;
				_todo.WindowState = FormWindowState.Normal;
			}
			_todo.Activate();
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
			this._alertPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// _alertPanel
			// 
			this._alertPanel.AutoScroll = true;
			this._alertPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._alertPanel.Name = "_alertPanel";
			this._alertPanel.TabIndex = 0;
			// 
			// AlertDisplay
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(500, 250);
			this.Controls.Add(this._alertPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "AlertDisplay";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Todo Alerts";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
