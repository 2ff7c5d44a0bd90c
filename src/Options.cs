/*
 * Mirrors seven options of Utility.Settings in controls. InitializeComponent creates the controls
 * and wires their change handlers first; the constructor then loads each value into its control,
 * and the handlers copy every later change back. One handler serves all six check boxes by
 * comparing the sender, and the numeric box has its own.
 */
using System;
using System.Windows.Forms;

namespace Todo
{
	/// <summary>
	/// The options window. Each control shows its setting and writes it to Settings as soon as it
	/// changes; Todo saves the settings when the window is disposed.
	/// </summary>
	public class Options : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox _confirmOnDeleteCheckBox;
		private System.Windows.Forms.CheckBox _showAlertsCheckBox;
		private System.Windows.Forms.CheckBox _alertTodaysActionsCheckBox;
		private System.Windows.Forms.CheckBox _extraAlertsCheckBox;
		internal System.Windows.Forms.CheckBox _hideActionsCheckBox;
		private System.Windows.Forms.CheckBox _minimizeToTrayCheckBox;
		private System.Windows.Forms.Label _deleteDoneLabel;
		private System.Windows.Forms.NumericUpDown _deleteDoneNumeric;

		public Options()
		{
			InitializeComponent();

			Icon = Utility.Settings.TodoIcon;
			// These assignments can fire the handlers already wired in InitializeComponent, but
			// those only write the same value back, so loading leaves Settings unchanged.
			_confirmOnDeleteCheckBox.Checked = Utility.Settings.ConfirmOnDelete;
			_showAlertsCheckBox.Checked = Utility.Settings.ShowAlertsOnStartup;
			_alertTodaysActionsCheckBox.Checked = Utility.Settings.AlertTodaysActions;
			_extraAlertsCheckBox.Checked = Utility.Settings.CreateExtraAlerts;
			_hideActionsCheckBox.Checked = Utility.Settings.HideActionsUntilStartDate;
			_minimizeToTrayCheckBox.Checked = Utility.Settings.MinimizeToSystemTray;
			// NumericUpDown throws ArgumentOutOfRangeException when Value is outside Minimum to
			// Maximum (0 to 3650 here). A stored value such as -1 or 4000 therefore stops the
			// window from opening.
			_deleteDoneNumeric.Value = Utility.Settings.DeleteDoneActions;
		}

		/// <summary>
		/// Writes the setting of the check box that changed.
		/// </summary>
		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			bool value = ((CheckBox)sender).Checked;
			// Any sender that is not one of the first five boxes falls through to the last branch
			// and sets MinimizeToSystemTray. A new check box wired to this handler needs a branch
			// of its own.
			if (sender == _confirmOnDeleteCheckBox)
				Utility.Settings.ConfirmOnDelete = value;
			else if (sender == _showAlertsCheckBox)
				Utility.Settings.ShowAlertsOnStartup = value;
			else if (sender == _alertTodaysActionsCheckBox)
				Utility.Settings.AlertTodaysActions = value;
			else if (sender == _extraAlertsCheckBox)
				Utility.Settings.CreateExtraAlerts = value;
			else if (sender == _hideActionsCheckBox)
				Utility.Settings.HideActionsUntilStartDate = value;
			else
				Utility.Settings.MinimizeToSystemTray = value;
		}

		private void _deleteDoneNumeric_ValueChanged(object sender, EventArgs e)
		{
			// Value is a decimal; the cast keeps the whole number of days.
			Utility.Settings.DeleteDoneActions = (int)_deleteDoneNumeric.Value;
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
			this._confirmOnDeleteCheckBox = new System.Windows.Forms.CheckBox();
			this._showAlertsCheckBox = new System.Windows.Forms.CheckBox();
			this._alertTodaysActionsCheckBox = new System.Windows.Forms.CheckBox();
			this._extraAlertsCheckBox = new System.Windows.Forms.CheckBox();
			this._hideActionsCheckBox = new System.Windows.Forms.CheckBox();
			this._minimizeToTrayCheckBox = new System.Windows.Forms.CheckBox();
			this._deleteDoneLabel = new System.Windows.Forms.Label();
			this._deleteDoneNumeric = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this._deleteDoneNumeric)).BeginInit();
			this.SuspendLayout();
			// 
			// _confirmOnDeleteCheckBox
			// 
			this._confirmOnDeleteCheckBox.AutoSize = true;
			this._confirmOnDeleteCheckBox.Location = new System.Drawing.Point(12, 12);
			this._confirmOnDeleteCheckBox.Name = "_confirmOnDeleteCheckBox";
			this._confirmOnDeleteCheckBox.TabIndex = 0;
			this._confirmOnDeleteCheckBox.Text = "Confirm before deleting actions";
			this._confirmOnDeleteCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// _showAlertsCheckBox
			// 
			this._showAlertsCheckBox.AutoSize = true;
			this._showAlertsCheckBox.Location = new System.Drawing.Point(12, 37);
			this._showAlertsCheckBox.Name = "_showAlertsCheckBox";
			this._showAlertsCheckBox.TabIndex = 1;
			this._showAlertsCheckBox.Text = "Show alerts on startup";
			this._showAlertsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// _alertTodaysActionsCheckBox
			// 
			this._alertTodaysActionsCheckBox.AutoSize = true;
			this._alertTodaysActionsCheckBox.Location = new System.Drawing.Point(12, 62);
			this._alertTodaysActionsCheckBox.Name = "_alertTodaysActionsCheckBox";
			this._alertTodaysActionsCheckBox.TabIndex = 2;
			this._alertTodaysActionsCheckBox.Text = "Alert for actions that start today";
			this._alertTodaysActionsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// _extraAlertsCheckBox
			// 
			this._extraAlertsCheckBox.AutoSize = true;
			this._extraAlertsCheckBox.Location = new System.Drawing.Point(12, 87);
			this._extraAlertsCheckBox.Name = "_extraAlertsCheckBox";
			this._extraAlertsCheckBox.TabIndex = 3;
			this._extraAlertsCheckBox.Text = "Alert for on hold and done actions too";
			this._extraAlertsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// _hideActionsCheckBox
			// 
			this._hideActionsCheckBox.AutoSize = true;
			this._hideActionsCheckBox.Location = new System.Drawing.Point(12, 112);
			this._hideActionsCheckBox.Name = "_hideActionsCheckBox";
			this._hideActionsCheckBox.TabIndex = 4;
			this._hideActionsCheckBox.Text = "Hide actions until their start date";
			this._hideActionsCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// _minimizeToTrayCheckBox
			// 
			this._minimizeToTrayCheckBox.AutoSize = true;
			this._minimizeToTrayCheckBox.Location = new System.Drawing.Point(12, 137);
			this._minimizeToTrayCheckBox.Name = "_minimizeToTrayCheckBox";
			this._minimizeToTrayCheckBox.TabIndex = 5;
			this._minimizeToTrayCheckBox.Text = "Minimize to the system tray";
			this._minimizeToTrayCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// _deleteDoneLabel
			// 
			this._deleteDoneLabel.AutoSize = true;
			this._deleteDoneLabel.Location = new System.Drawing.Point(12, 166);
			this._deleteDoneLabel.Name = "_deleteDoneLabel";
			this._deleteDoneLabel.TabIndex = 6;
			this._deleteDoneLabel.Text = "Delete done actions after days (0 = never):";
			// 
			// _deleteDoneNumeric
			// 
			this._deleteDoneNumeric.Location = new System.Drawing.Point(250, 164);
			this._deleteDoneNumeric.Maximum = new decimal(new int[] { 3650, 0, 0, 0 });
			this._deleteDoneNumeric.Name = "_deleteDoneNumeric";
			this._deleteDoneNumeric.Size = new System.Drawing.Size(60, 20);
			this._deleteDoneNumeric.TabIndex = 7;
			this._deleteDoneNumeric.ValueChanged += new System.EventHandler(this._deleteDoneNumeric_ValueChanged);
			// 
			// Options
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(324, 198);
			this.Controls.Add(this._confirmOnDeleteCheckBox);
			this.Controls.Add(this._showAlertsCheckBox);
			this.Controls.Add(this._alertTodaysActionsCheckBox);
			this.Controls.Add(this._extraAlertsCheckBox);
			this.Controls.Add(this._hideActionsCheckBox);
			this.Controls.Add(this._minimizeToTrayCheckBox);
			this.Controls.Add(this._deleteDoneLabel);
			this.Controls.Add(this._deleteDoneNumeric);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Options";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Todo Options";
			((System.ComponentModel.ISupportInitialize)(this._deleteDoneNumeric)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
