#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace Midafen.Tmd
{
	/// <summary>
	/// This class provides searching functionality.
	/// </summary>
	public class FindDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBoxBase textBox;
		private string searchedText;
		private int lastPos = 0;
		
		#region GUI components
		private System.Windows.Forms.TextBox tb_Find;
		private System.Windows.Forms.Button b_SearchUp;
		private System.Windows.Forms.Button b_SearchDown;
		private System.Windows.Forms.CheckBox cb_IgnoreCase;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.GroupBox gb_Find;
		private System.ComponentModel.Container components = null;
		#endregion
		
		#region Constructors
		public FindDialog()
		{
			InitializeComponent();
		}
		#endregion 
		
		#region Destructors
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		
		#region Windows Form Designer generated code
		/// <summary>
		/// This method initializes all GUI components of this class.
		/// </summary>
		private void InitializeComponent()
		{
			this.tb_Find = new System.Windows.Forms.TextBox();
			this.b_SearchUp = new System.Windows.Forms.Button();
			this.b_SearchDown = new System.Windows.Forms.Button();
			this.b_Close = new System.Windows.Forms.Button();
			this.cb_IgnoreCase = new System.Windows.Forms.CheckBox();
			this.gb_Find = new System.Windows.Forms.GroupBox();
			this.gb_Find.SuspendLayout();
			this.SuspendLayout();
			// 
			// tb_Find
			// 
			this.tb_Find.Location = new System.Drawing.Point(8, 16);
			this.tb_Find.Name = "tb_Find";
			this.tb_Find.Size = new System.Drawing.Size(176, 20);
			this.tb_Find.TabIndex = 0;
			this.tb_Find.Text = "";
			this.tb_Find.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tb_Find_KeyDown);
			// 
			// b_SearchUp
			// 
			this.b_SearchUp.Location = new System.Drawing.Point(192, 16);
			this.b_SearchUp.Name = "b_SearchUp";
			this.b_SearchUp.TabIndex = 2;
			this.b_SearchUp.Text = "Search Up";
			this.b_SearchUp.Click += new System.EventHandler(this.b_SearchUp_Click);
			// 
			// b_SearchDown
			// 
			this.b_SearchDown.Location = new System.Drawing.Point(192, 48);
			this.b_SearchDown.Name = "b_SearchDown";
			this.b_SearchDown.TabIndex = 1;
			this.b_SearchDown.Text = "Search Down";
			this.b_SearchDown.Click += new System.EventHandler(this.b_SearchDown_Click);
			// 
			// b_Close
			// 
			this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Close.Location = new System.Drawing.Point(200, 88);
			this.b_Close.Name = "b_Close";
			this.b_Close.TabIndex = 1;
			this.b_Close.Text = "Close";
			// 
			// cb_IgnoreCase
			// 
			this.cb_IgnoreCase.Checked = true;
			this.cb_IgnoreCase.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cb_IgnoreCase.Location = new System.Drawing.Point(8, 48);
			this.cb_IgnoreCase.Name = "cb_IgnoreCase";
			this.cb_IgnoreCase.Size = new System.Drawing.Size(88, 24);
			this.cb_IgnoreCase.TabIndex = 3;
			this.cb_IgnoreCase.Text = "Ignore case";
			this.cb_IgnoreCase.CheckedChanged += new System.EventHandler(this.cb_IgnoreCase_CheckedChanged);
			// 
			// gb_Find
			// 
			this.gb_Find.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.b_SearchUp,
																				  this.b_SearchDown,
																				  this.cb_IgnoreCase,
																				  this.tb_Find});
			this.gb_Find.Location = new System.Drawing.Point(8, 0);
			this.gb_Find.Name = "gb_Find";
			this.gb_Find.Size = new System.Drawing.Size(280, 80);
			this.gb_Find.TabIndex = 0;
			this.gb_Find.TabStop = false;
			this.gb_Find.Text = "Find";
			// 
			// FindDialog
			// 
			this.AcceptButton = this.b_SearchDown;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.b_Close;
			this.ClientSize = new System.Drawing.Size(296, 119);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gb_Find,
																		  this.b_Close});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find";
			this.gb_Find.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Sets the <see cref="System.Windows.Forms.TextBoxBase"/> instance, this
		/// <see cref="FindDialog"/> is searching in.
		/// </summary>
		public System.Windows.Forms.TextBoxBase TextBox
		{
			set{textBox = value;}
		}
		
		/// <summary>
		/// Overrides method <see cref="System.Windows.Forms.Form.OnActivated"/>.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// The text is captured again on each activation because the searched text box may have
			// changed while the dialog was inactive.
			setSearchedText();
			// Searching resumes from the caret or selection start in the searched text box.
			lastPos = textBox.SelectionStart;
			tb_Find.Focus();
			tb_Find.SelectAll();
		}
		
		/// <summary>
		/// Prepares the text to search in, depending on the ignoreCase state.
		/// </summary>
		private void setSearchedText()
		{
			// Lowercasing keeps positions aligned with textBox.Text only while ToLower leaves
			// every character's length unchanged.
			if(cb_IgnoreCase.Checked)
			{
				searchedText = textBox.Text.ToLower();
			}
			else
			{
				searchedText = textBox.Text;
			}
		}
		
		/// <summary>
		/// Searches down for the specified <paramref name="searchStr"/>. 
		/// </summary>
		/// <param name="searchStr"></param>
		public void SearchDown(string searchStr)
		{
			// Searching starts just past the current selection, so a match already selected is
			// skipped. With lastPos 10 and a selected match of length 4, the search begins at 14.
			int newPos = searchedText.IndexOf(searchStr,lastPos + textBox.SelectionLength);
			if(newPos > -1)
			{
				textBox.Select(newPos,searchStr.Length);
				textBox.ScrollToCaret();
				// lastPos holds the start of the current match, which is the anchor for the next
				// search in either direction.
				lastPos = newPos;
			}
			else
			{
				if(
					MessageBox.Show(
					this,
					"Search has reached the end of the text. Continue at the top?",
					"End of Text",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Information) == DialogResult.Yes)
				{
					// Wrapping resets the start to 0 and searches again. If the text holds no
					// match at all, the prompt comes back each time Yes is chosen.
					lastPos = 0;
					SearchDown(searchStr);
				}
			}
		}
		
		/// <summary>
		/// Searches up for the specified <paramref name="searchStr"/>. 
		/// </summary>
		/// <param name="searchStr"></param>
		public void SearchUp(string searchStr)
		{
			// Only matches that end before lastPos count, so the current match is not found again.
			int newPos = lastPos > 0 ? searchedText.LastIndexOf(searchStr,lastPos - 1) : -1;
			if(newPos > -1)
			{
				textBox.Select(newPos,searchStr.Length);
				textBox.ScrollToCaret();
				lastPos = newPos;
			}
			else
			{
				if(
					MessageBox.Show(
					this,
					"Search has reached the start of the text. Continue at the bottom?",
					"Start of Text",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Information) == DialogResult.Yes)
				{
					// Wrapping moves the start to the end of the text and searches backward again.
					lastPos = textBox.Text.Length;
					SearchUp(searchStr);
				}
			}
		}
		
		/// <summary>
		/// Called by Eventhandler if b_SearchUp has been clicked.
		/// </summary>
		private void b_SearchUp_Click(object sender, EventArgs e)
		{
			string searchStr = tb_Find.Text;
			// The search string is lowercased the same way as searchedText so that the two compare
			// case-insensitively.
			if(cb_IgnoreCase.Checked)
			{
				searchStr = searchStr.ToLower();
			}
					
			SearchUp(searchStr);
		}

		/// <summary>
		/// Called by Eventhandler if b_SearchDown has been clicked.
		/// </summary>
		private void b_SearchDown_Click(object sender, EventArgs e)
		{
			string searchStr = tb_Find.Text;
			if(cb_IgnoreCase.Checked)
			{
				searchStr = searchStr.ToLower();
			}
			
			SearchDown(searchStr);
		}

		/// <summary>
		/// Called by Eventhandler if the checkbox State of cb_IgnoreCase has 
		/// changed.
		/// </summary>
		private void cb_IgnoreCase_CheckedChanged(object sender, EventArgs e)
		{
			// searchedText is rebuilt so that its case handling matches the new checkbox state.
			setSearchedText();
		}

		/// <summary>
		/// Called by Eventhandler if key has been pressed in tb_Find.
		/// </summary>
		private void tb_Find_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.Control)
			{
				switch(e.KeyCode)
				{
					case Keys.A:	// Control-A
						tb_Find.SelectAll();
						e.Handled = true;
						break;
				}
			}
		}
		
	}
}
