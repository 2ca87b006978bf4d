#region Using directives

using System.Windows.Forms;

#endregion

namespace Midafen.Tmd
{
	/// <summary>
	/// A text box for entering and executing command lines.
	/// </summary>
	public class InputTextBox : System.Windows.Forms.TextBox, IExecutableTextBox, IShellUser
	{	
		#region Member fields
		private FileSuggestor fileSuggestor;
		private CmdSuggestor cmdSuggestor;
		private ChdirSuggestor chdirSuggestor;

		private Shell shell = null;
		#endregion

		#region Constructors
		
		public InputTextBox() {}
		
		#endregion
		
		#region Methods

		public Shell Shell
		{
			set
			{
				// The handler is detached from the previous shell before switching. All three
				// suggestors must already be set, or this setter throws.
				if(shell != null) shell.DirectoryChange
					-= new PathHandler(this.shell_DirectoryChange);
				shell = value;
				cmdSuggestor.Shell = value;
				chdirSuggestor.Shell = value;
				fileSuggestor.Shell = value;
				shell.DirectoryChange += new PathHandler(this.shell_DirectoryChange);
			}
		}
		
		/// <summary>
		/// Gets or sets the <see cref="FileSuggestor"/> to use by this
		/// <see cref="InputTextBox"/>.
		/// </summary>
		public FileSuggestor FileSuggestor
		{
			get{return this.fileSuggestor;}
			set{this.fileSuggestor = value;}
		}
		
		/// <summary>
		/// Gets or sets the <see cref="CmdSuggestor"/> to use by this
		/// <see cref="InputTextBox"/>.
		/// </summary>
		public CmdSuggestor CmdSuggestor
		{
			get{return this.cmdSuggestor;}
			set{this.cmdSuggestor = value;}
		}

		/// <summary>
		/// Gets or sets the <see cref="ChdirSuggestor"/> to use by this
		/// <see cref="InputTextBox"/>.
		/// </summary>
		public ChdirSuggestor ChdirSuggestor
		{
			get{return this.chdirSuggestor;}
			set{this.chdirSuggestor = value;}
		}

		/// <summary>
		/// Executes command line.
		/// </summary>
		public void Execute()
		{
			shell.Execute(this.Text);
			this.Clear();
		}
		
		/// <summary>
		/// Deletes the current selection.
		/// </summary>
		public void Delete()
		{
			this.SelectedText = string.Empty;
		}

		/// <summary>
		/// Deletes characters from the start position till the end position.
		/// </summary>
		/// <param name="selectionStart">The start position.</param>
		/// <param name="selectionLength">The length.</param>
		public void Delete(int selectionStart, int selectionLength)
		{
			this.Select(selectionStart, selectionLength);
			this.Delete();
		}		
		
		/// <summary>
		/// Resets the suggestors.
		/// </summary>
		public void ResetSuggestions()
		{
			if(fileSuggestor != null)
			{
				fileSuggestor.Reset();
			}
			if(cmdSuggestor != null)
			{
				cmdSuggestor.Reset();
			}
			if(chdirSuggestor != null)
			{
				chdirSuggestor.Reset();	
			}
		}
		#endregion
	
		#region Eventhandlers
		
		/// <summary>
		/// Overrides method <see cref="System.Windows.Forms.Control.OnKeyPress"/>.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			switch(e.KeyChar)
			{
				case '\r': //Key Return
					// Return runs the whole line the same way Execute does, and ResetSuggestions
					// still runs afterwards.
					shell.Execute(this.Text);
					this.Clear();
					e.Handled = true;
					break;
				case '\u001B': // ESC
					this.Clear();
					e.Handled = true;
					break;
			}
			
			// Any key press ends the current suggestion cycle.
			this.ResetSuggestions();
		}
				
		/// <summary>
		/// Alt with an arrow key would be taken as a dialog key under Mono and never reach
		/// OnKeyDown.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch(keyData)
			{
				case Keys.Alt | Keys.Up:
				case Keys.Alt | Keys.Down:
				case Keys.Alt | Keys.Left:
				case Keys.Alt | Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Overrides method <see cref="System.Windows.Forms.Control.OnKeyDown"/>.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			
			if(e.Control)
			{
				switch(e.KeyCode)
				{
					case Keys.Up: // Ctrl-Upper
						cmdSuggestor.Suggest(true);
						e.Handled = true;
						break;
					case Keys.Down: // Ctrl-Lower
						cmdSuggestor.Suggest(false);
						e.Handled = true;
						break;
					case Keys.A: // Ctrl-A
						this.SelectAll();
						e.Handled = true;
						break;
				}
			}
			else if(e.Alt)
			{
				// Alt+Shift combinations are left unhandled.
				if(e.Shift) return;
				switch(e.KeyCode)
				{
					case Keys.Up: // Alt-Upper
						fileSuggestor.Suggest(true);
						e.Handled = true;
						break;
					case Keys.Down: // Alt-Lower
						fileSuggestor.Suggest(false);
						e.Handled = true;
						break;
					case Keys.Left: // Alt-Left
						shell.GoBack();
						e.Handled = true;
						break;
					case Keys.Right: // Alt-Right
						shell.GoForward();
						e.Handled = true;
						break;
					case Keys.PageUp: // Alt-PageUp
						chdirSuggestor.Suggest(true);
						e.Handled = true;
						break;
					case Keys.PageDown: // Alt-PageDown
						chdirSuggestor.Suggest(false);
						e.Handled = true;
						break;
				}
			}
			else
			{
				switch(e.KeyCode)
				{
					case Keys.F3: // F3
						this.Clear();
						// F3 restores the last pattern used by the command suggestor.
						this.AppendText(cmdSuggestor.LastPattern);
						break;
					default:
						// Any other plain key ends the current suggestion cycle.
						this.ResetSuggestions();
						break;
				}
			}		
		}


		private void shell_DirectoryChange(object sender, PathEventArgs e)
		{
			this.ResetSuggestions();
		}

		#endregion

		#region IExecutableTextBox Members
		bool IExecutableTextBox.Focus()
		{
			return base.Focus();
		}
		#endregion
	}
}
