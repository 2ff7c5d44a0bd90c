/*
 * Shows a right-aligned tool strip label with the number of due actions in the tree, and hides it
 * when there are none. The constructor scans the tree once through SetAlerts and writes the count
 * as the label text. Clicking opens one AlertDisplay window over that list, and later clicks focus
 * it until it is disposed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Aga.Controls.Tree;

namespace Todo
{
	public class AlertIcon : ToolStripLabel
	{
		#region Private Fields
		/// <summary>
		/// Used to access the TreeNodes to get the alert information.
		/// </summary>
		private TreeViewAdv _viewTree;

		/// <summary>
		/// Holds the list of alerts being displayed.
		/// </summary>
		private ArrayList _alerts;

		private AlertDisplay _alertDisplay;
		#endregion

		public AlertIcon(TreeViewAdv viewTree, System.Drawing.Image img)
		{
			InitializeComponent();

			_viewTree = viewTree;

			DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			Visible = false;
			Alignment = ToolStripItemAlignment.Right;
			Image = img;

			_alerts = new ArrayList();
			Click += new EventHandler(AlertIcon_Click);
			_alertDisplay = null;
			// The text must be set after SetAlerts, which replaces the list and sets Visible from
			// its count.
			SetAlerts();
			Text = " " + _alerts.Count.ToString();

			MouseEnter += new EventHandler(AlertIcon_MouseEnter);
			MouseLeave += new EventHandler(AlertIcon_MouseLeave);
		}

		private void AlertIcon_MouseLeave(object sender, System.EventArgs e)
		{
			Parent.FindForm().Cursor = Cursors.Default;
		}

		/// <summary>
		/// The cursor is changed on the form found through Parent, and MouseLeave sets it back to
		/// the default.
		/// </summary>
		private void AlertIcon_MouseEnter(object sender, System.EventArgs e)
		{
			Parent.FindForm().Cursor = Cursors.Hand;
		}

		/// <summary>
		/// Clearing the field lets the next click create a fresh window instead of focusing a
		/// disposed one.
		/// </summary>
		private void _alertDisplay_Disposed(object sender, EventArgs e)
		{
			_alertDisplay = null;
		}

		public void ForceClick()
		{
			// Does nothing while the label is hidden, that is, when no alerts were found.
			if (Visible)
				AlertIcon_Click(this, new EventArgs());
		}

		private void AlertIcon_Click(object sender, EventArgs e)
		{
			if (_alertDisplay == null)
			{
				_alertDisplay = new AlertDisplay(_alerts, (Todo)Parent.FindForm());
				_alertDisplay.Show();
				_alertDisplay.Disposed += new EventHandler(_alertDisplay_Disposed);
			}
			else
				_alertDisplay.Focus();
		}

		#region private void SetAlerts()
		private void SetAlerts()
		{
			_alerts = new ArrayList();

			foreach (TreeNodeAdv tnAdv in _viewTree.AllNodes)
			{
				Node tn = (Node)tnAdv.Tag;

				// A node qualifies if it has a due date on or before today (MinValue means no due
				// date), or if it begins today and AlertTodaysActions is on; for example, a
				// Started action due yesterday gives an alert.
				if (((tn.DueDate.Date <= DateTime.Today.Date)
					&& (tn.DueDate != DateTime.MinValue))
					|| ((tn.BeginDate.Date == DateTime.Today.Date)
					&& Utility.Settings.AlertTodaysActions))
				{
					// Waiting and Completed nodes count only when CreateExtraAlerts is set.
					if ((tn.Status == (int)NodeStatus.NotYetStarted)
						|| (tn.Status == (int)NodeStatus.Started)
						|| (Utility.Settings.CreateExtraAlerts && ((tn.Status == (int)NodeStatus.Waiting)
						|| (tn.Status == (int)NodeStatus.Completed))))
						_alerts.Add(new Alert(tnAdv));
				}
			}

			Visible = (_alerts.Count > 0);
		}
		#endregion

		#region Visual Studio Generated

		#region Component Designer Generated Code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// AlertIcon
			// 
			this.Margin = new System.Windows.Forms.Padding(0, 1, 5, 2);
		}
		#endregion

		#endregion
	}
}
