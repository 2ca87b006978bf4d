/*
 * A text box that edits a script file, tracks whether its text differs from the last load or save,
 * and runs the script through a Shell. New, open and close ask to save pending changes first. A
 * cancelled or failed save leaves unsavedChanges true, and callers check that flag afterwards to
 * stop. Each successful load, save or clear raises FilePathChanged. Execute saves first and sends
 * the quoted file path to the shell, so a script only runs from disk. The shell's edit command
 * comes back in through shell_Edit.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Midafen.Tmd
{
	public class BatchEditor : TextBox, IExecutableTextBox, IShellUser
	{
		public event PathHandler FilePathChanged;
		
		private string filePath = "";
		/// <summary>
		/// Every text change sets this, including the change made by loading a file or clearing the
		/// box, so each load and clear resets it to false afterwards.
		/// </summary>
		private bool unsavedChanges = false;
		
		private OpenFileDialog openFileDialog = new OpenFileDialog();
		private SaveFileDialog saveFileDialog = new SaveFileDialog();
		
		private Shell shell;
		private FindDialog findDialog;

		private MenuItem mi_Copy, mi_Cut, mi_Paste, mi_SelectAll, mi_Find;


		public BatchEditor()
		{			
			string filter = "Batch files|*.bat;*.cmd|PowerShell scripts|*.ps1|All files|*.*";
			openFileDialog.DefaultExt = "bat";
			openFileDialog.Filter = filter;

			saveFileDialog.DefaultExt = "bat";
			saveFileDialog.Filter = filter;
			
			findDialog = new FindDialog();
			findDialog.TextBox = this;

			mi_Find = new MenuItem("Find...");
			mi_Find.Click += new EventHandler(mi_Find_Click);
			mi_Find.Shortcut = Shortcut.CtrlF;

			mi_SelectAll = new MenuItem("Select All");
			mi_SelectAll.Click += new EventHandler(mi_SelectAll_Click);
			mi_SelectAll.Shortcut = Shortcut.CtrlA;

			mi_Copy = new MenuItem("Copy");
			mi_Copy.Click += new EventHandler(mi_Copy_Click);
			mi_Copy.Shortcut = Shortcut.CtrlC;
			
			mi_Cut = new MenuItem("Cut");
			mi_Cut.Click += new EventHandler(mi_Cut_Click);
			mi_Cut.Shortcut = Shortcut.CtrlX;
			
			mi_Paste = new MenuItem("Paste");
			mi_Paste.Click += new EventHandler(mi_Paste_Click);
			mi_Paste.Shortcut = Shortcut.CtrlV;

			
			this.ContextMenu = new ContextMenu();
			ContextMenu.MenuItems.Add( mi_Copy );
			ContextMenu.MenuItems.Add( mi_Cut );
			ContextMenu.MenuItems.Add( mi_Paste );
			ContextMenu.MenuItems.Add( "-" );
			ContextMenu.MenuItems.Add( mi_SelectAll );
			ContextMenu.MenuItems.Add( mi_Find );
		}

		
		public string FilePath
		{
			get{ return filePath; }
		}

		public bool UnsavedChanges
		{
			get{ return unsavedChanges; }
		}

		public Shell Shell
		{
			set
			{
				// Only the active shell's edit command reaches the editor.
				if(shell != null) shell.Edit -= new PathHandler(shell_Edit);
				shell = value;
				shell.Edit += new PathHandler(shell_Edit);
			}
		}

		private void shell_Edit(object sender, PathEventArgs e)
		{
			// The shell passes "" when edit has no file, so an empty path starts a new script.
			if(e.Path == "")
			{
				StartNew();
			}
			else
			{
				OpenFile(e.Path);
			}
		}


		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			
			if(e.Control)
			{
				switch(e.KeyCode)
				{
					case Keys.F:
						findDialog.ShowDialog(this);
						e.Handled = true;
						break;
					case Keys.A:
						mi_SelectAll_Click(this, e);
						e.Handled = true;
						break;
				}
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// The flag is set before the base raises TextChanged, so handlers already see the text
			// as unsaved.
			unsavedChanges = true;
			base.OnTextChanged (e);
		}

		/// <summary>
		/// Ctrl+Enter arrives as '\n' (under Mono as '\r' with Control held) and runs the script,
		/// while plain Enter still inserts a line; Handled keeps the character out of the text.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

			if( e.KeyChar == '\n' || (e.KeyChar == '\r' && ModifierKeys == Keys.Control) )
			{
				Execute();
				e.Handled = true;
			}
		}
		

		/// <summary>
		/// Returns false when the user picks Cancel, or when the save chosen did not go through.
		/// </summary>
		public bool CloseFile()
		{
			// With no pending changes, or when the user answers No, this returns true without
			// saving.
			bool result = true;

			if(unsavedChanges)
			{
				DialogResult save = MessageBox.Show("You have an unsaved file. Would you like to save it before continuing?", "Unsaved File", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				
				if(save == DialogResult.Cancel)
				{
					result = false;
				}
				if(save == DialogResult.Yes)
				{
					SaveFile();
					// SaveFile leaves unsavedChanges true when its dialog is cancelled or the
					// write fails, so the flag tells whether the save happened.
					if(unsavedChanges)
					{
						result = false;
					}
				}
			}

			return result;
		}

		public void StartNew()
		{
			if(unsavedChanges)
			{
				DialogResult save = MessageBox.Show("You have an unsaved file. Would you like to save it before continuing?", "Unsaved File", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

				switch(save)
				{
					case DialogResult.Cancel:
						return;
					case DialogResult.Yes:
						SaveFile();

						if(unsavedChanges)
						{
							return;
						}
						
						// After a successful save, this reaches the same clearing as No.
						goto case DialogResult.No;
						
					case DialogResult.No:
						Clear();
						unsavedChanges = false;
						filePath = "";

						FilePathChanged( this, new PathEventArgs(filePath) );
						return;
				}
			}
			else
			{
				Clear();
				unsavedChanges = false;
				filePath = "";

				FilePathChanged( this, new PathEventArgs(filePath) );
			}
		}

		public void OpenFile()
		{
			OpenFile(null);
		}

		/// <summary>
		/// Opens path, or with null the file chosen in the dialog.
		/// </summary>
		public void OpenFile(string path)
		{
			bool openCancelled = false;

			if(unsavedChanges)
			{
				DialogResult save = MessageBox.Show("You have an unsaved file. Would you like to save it before continuing?", "Unsaved File", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

				if(save == DialogResult.Cancel)
				{
					openCancelled = true;
				}
				if(save == DialogResult.Yes)
				{
					SaveFile();
					if(unsavedChanges)
					{
						openCancelled = true;
					}
				}
			}

			if(openCancelled == false)
			{
				// A given path skips the dialog, so OK is assumed.
				DialogResult result = DialogResult.OK;
				if(path == null)
				{
					// The dialog is shown with an empty name rather than the last one chosen.
					openFileDialog.FileName = "";
					result = openFileDialog.ShowDialog();
					path = openFileDialog.FileName;
				}
				
				if(result == DialogResult.OK)
				{
					try
					{
						using( StreamReader reader = new StreamReader( path ) )
						{
							this.Text = reader.ReadToEnd();
							reader.Close();
						}
						
						// This is reset after Text is assigned, because that assignment's change
						// event set the flag.
						unsavedChanges = false;
						filePath = path;

						FilePathChanged( this, new PathEventArgs(filePath) );
					}
					catch(Exception e)
					{
						ErrorBox.Show("Error opening batch file: "+e.Message);
					}
				}
			}
		}
		
		public void SaveFile()
		{
			// A script that was never saved has an empty path, so its first save asks for a name.
			if(filePath == "")
			{
				SaveFileAs();
			}
			else
			{
				saveFile(filePath);
			}
		}

		public void SaveFileAs()
		{
			// If the dialog is cancelled, nothing is written and unsavedChanges keeps its value.
			saveFileDialog.FileName = filePath;
			DialogResult result = saveFileDialog.ShowDialog();
				
			if(result == DialogResult.OK)
			{
				saveFile(saveFileDialog.FileName);
			}
		}
		
		private void saveFile(string path)
		{
			try
			{
				using( StreamWriter writer = new StreamWriter( path, false ) )
				{
					// Each line gets the writer's own line ending, so the file ends with a line
					// break even when the text does not.
					foreach(string line in Lines)
					{
						writer.WriteLine(line);
					}
					writer.Close();
				}

				// This is only reached when every write succeeded; after an exception the path and
				// flag stay as they were.
				unsavedChanges = false;
				filePath = path;

				FilePathChanged( this, new PathEventArgs(filePath) );
			}
			catch(Exception e)
			{
				ErrorBox.Show("Error saving batch file: "+e.Message);
			}
		}


		public void Execute()
		{
			// The shell receives the file path, not the text, so unsaved edits would not run; a
			// cancelled or failed save stops the run.
			SaveFile();
			if(unsavedChanges==false)
			{
				// Quoting keeps a path with spaces as one word, e.g. C:\My Scripts\a.bat is sent
				// as "C:\My Scripts\a.bat".
				string batchStr = string.Format("\"{0}\"", filePath);
				shell.Execute( batchStr );
			}
		}
		


		private void mi_Find_Click(object sender, EventArgs e)
		{
			findDialog.ShowDialog( this );
		}

		private void mi_SelectAll_Click(object sender, EventArgs e)
		{
			// Mono's SelectAll selects nothing when the caret is at the end of text that ends with
			// a line break, as a saved file does.
			Select(0, Text.Length);
		}

		private void mi_Copy_Click(object sender, EventArgs e)
		{
			Copy();
		}

		private void mi_Cut_Click(object sender, EventArgs e)
		{
			Cut();
		}

		private void mi_Paste_Click(object sender, EventArgs e)
		{
			Paste();
		}

		/// <summary>
		/// Explicit interface implementation that routes IExecutableTextBox.Focus to the control's
		/// own Focus.
		/// </summary>
		bool IExecutableTextBox.Focus()
		{
			return Focus();
		}
	}
}
