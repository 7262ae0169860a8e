/*
 * Modal crash dialog that names the application and offers to open the folder holding the error
 * reports. The constructor fills the product name into the window caption, the title and the
 * description. Both buttons carry a DialogResult, so either one closes the dialog when shown
 * modally. "Show Error Report" also opens the report directory first. The link shows reporting
 * steps in a message box and leaves the dialog open.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Firefly.CrashReporting
{
	public class ErrorDisplay : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label _title;
		private System.Windows.Forms.Label _description;
		private System.Windows.Forms.Button _showReport;
		private System.Windows.Forms.Button _close;
		private System.Windows.Forms.LinkLabel _whatToDo;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components stays null because the designer code adds nothing to it, so this
				// check guards the call.
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this._title = new System.Windows.Forms.Label();
			this._description = new System.Windows.Forms.Label();
			this._showReport = new System.Windows.Forms.Button();
			this._close = new System.Windows.Forms.Button();
			this._whatToDo = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// _title
			// 
			this._title.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this._title.Location = new System.Drawing.Point(13, 14);
			this._title.Margin = new System.Windows.Forms.Padding(6, 6, 6, 0);
			this._title.Name = "_title";
			this._title.Size = new System.Drawing.Size(274, 32);
			this._title.TabIndex = 0;
			this._title.Text = "{0} has encountered a problem and needs to close.  We are sorry for the inconveni" +
				"ence.";
			// 
			// _description
			// 
			this._description.Location = new System.Drawing.Point(13, 46);
			this._description.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this._description.Name = "_description";
			this._description.Size = new System.Drawing.Size(303, 49);
			this._description.TabIndex = 5;
			this._description.Text = "We have created an error reporting system that you can send to help us improve th" +
				"is Application.  We will treat this report as confidential and anonymous.";
			// 
			// _showReport
			// 
			this._showReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._showReport.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._showReport.Location = new System.Drawing.Point(274, 116);
			this._showReport.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this._showReport.Name = "_showReport";
			this._showReport.Size = new System.Drawing.Size(109, 20);
			this._showReport.TabIndex = 6;
			this._showReport.Text = "Show Error Report";
			this._showReport.UseVisualStyleBackColor = true;
			this._showReport.Click += new System.EventHandler(this.ShowErrorReport);
			// 
			// _close
			// 
			this._close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._close.Location = new System.Drawing.Point(214, 116);
			this._close.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this._close.Name = "_close";
			this._close.Size = new System.Drawing.Size(56, 20);
			this._close.TabIndex = 7;
			this._close.Text = "Close";
			this._close.UseVisualStyleBackColor = true;
			// 
			// _whatToDo
			// 
			this._whatToDo.AutoSize = true;
			this._whatToDo.Location = new System.Drawing.Point(13, 95);
			this._whatToDo.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this._whatToDo.Name = "_whatToDo";
			this._whatToDo.Size = new System.Drawing.Size(169, 13);
			this._whatToDo.TabIndex = 8;
			this._whatToDo.TabStop = true;
			this._whatToDo.Text = "What do I do with the error report?";
			this._whatToDo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ShowInstructions);
			// 
			// ErrorDisplay
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 146);
			this.Controls.Add(this._title);
			this.Controls.Add(this._whatToDo);
			this.Controls.Add(this._close);
			this.Controls.Add(this._showReport);
			this.Controls.Add(this._description);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorDisplay";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		public ErrorDisplay()
		{
			InitializeComponent();
			
			Text = Application.ProductName;
			// The designer title holds a {0} placeholder, e.g. a product named "Viewer" gives
			// "Viewer has encountered a problem...". Because the placeholder is consumed here,
			// formatting the title a second time would change nothing.
			_title.Text = string.Format( _title.Text,
				Application.ProductName );
			// Replaces the designer description entirely, so edits to that text in the designer
			// have no effect at run time.
			_description.Text = string.Format( "We have created an error reporting system that you can use to help us improve {0}.  We will treat this report as confidential and anonymous.",
				Application.ProductName );
		}
		
		private void ShowInstructions(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MessageBox.Show( "Press \"Show Error Report\", this will present the error report files.\n2. Copy all error report files to an email and send it to your Zalnono support representative.\n3. Delete the folder which contains the error reports.",
				"Reporting Instructions", MessageBoxButtons.OK, MessageBoxIcon.Information );
		}

		private void ShowErrorReport(object sender, EventArgs e)
		{
			// Starting a directory path hands it to the shell, which opens it in a file browser.
			// The button's OK DialogResult then closes the dialog.
			Process.Start( ErrorReport.ErrorDirectory.FullName );
		}
	}
}
