using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Midafen.Tmd {
	public class OutputTextBox : TextBox {
		private Shell shell;
		private FindDialog findDialog;
		private MenuItem mi_Copy;
		private MenuItem mi_Find;
		private MenuItem mi_SelectAll;
		private Thread outputReaderThread;
		private Thread errorReaderThread;
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern int SendMessage(IntPtr hwnd, uint msg, int wParam, uint
				lParam);
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern int SendMessageString(IntPtr hwnd, uint msg, int wParam,
				string lParam);
		private bool readOutput = true;

		public OutputTextBox() {
			this.BackColor = SystemColors.WindowText;
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Lucida Console", 9F,
					System.Drawing.FontStyle.Bold,
					System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ForeColor = SystemColors.ScrollBar;
			this.HideSelection = false;
			this.Location = new System.Drawing.Point(0, 0);
			this.MaxLength = 0;
			this.Multiline = true;
			this.Name = "tb_Output";
			this.ReadOnly = true;
			this.ScrollBars = ScrollBars.Vertical;
			this.TabIndex = 0;
			this.Text = "";

			this.mi_Find = new MenuItem("Find...");
			this.mi_Find.Click += new EventHandler(this.mi_Find_Click);
			this.mi_Find.Shortcut = Shortcut.CtrlF;

			this.mi_SelectAll = new MenuItem("Select All");
			this.mi_SelectAll.Click += new EventHandler(this.mi_SelectAll_Click);
			this.mi_SelectAll.Shortcut = Shortcut.CtrlA;

			this.mi_Copy = new MenuItem("Copy");
			this.mi_Copy.Click += new EventHandler(this.mi_Copy_Click);
			this.mi_Copy.Shortcut = Shortcut.CtrlC;

			this.ContextMenu = new ContextMenu();
			this.ContextMenu.MenuItems.Add(this.mi_Copy);
			this.ContextMenu.MenuItems.Add("-");
			this.ContextMenu.MenuItems.Add(this.mi_Find);
			this.ContextMenu.MenuItems.Add(this.mi_SelectAll);

			this.findDialog = new FindDialog();
			this.findDialog.TextBox = this;
		}

		/// <summary>
		/// Setting a shell stops any running reader threads first, then starts one reader each for
		/// standard and error output.
		/// </summary>
		public Shell Shell {
			set {
				if (this.outputReaderThread != null) {
					this.StopReading();
				}
				this.shell = value;

				this.outputReaderThread = new Thread(new
						ThreadStart(this.outputReader));
				this.outputReaderThread.Name = "OutputReader";
				// Background threads, so an open shell stream never keeps the process alive on
				// exit.
				this.outputReaderThread.IsBackground = true;
				this.outputReaderThread.Start();
				
				this.errorReaderThread = new Thread(new
						ThreadStart(this.errorReader));
				this.errorReaderThread.Name = "ErrorReader";
				this.errorReaderThread.IsBackground = true;
				this.errorReaderThread.Start();
			}
		}

		/// <summary>
		/// Clears the flag, waits for both readers, then sets it again so the next pair of threads
		/// can run.
		/// </summary>
		public void StopReading() {
			this.readOutput = false;
			// Only a thread seen as Running is joined; a reader blocked in Read or asleep is in
			// another state and is not waited for, but ends when it wakes, as it is no longer the
			// current reader.
			if (this.outputReaderThread.ThreadState == ThreadState.Running) {
				this.outputReaderThread.Join();
			}
			if (this.errorReaderThread.ThreadState == ThreadState.Running) {
				this.errorReaderThread.Join();
			}

			this.readOutput = true;
		}

		// Liest kontinuierlich vom Standardausgabestrom
		private void outputReader() {
			while (this.readOutput && Thread.CurrentThread == this.outputReaderThread) {
				if (shell != null && shell.StdOut != null) {
					char[] buffer = new char[4096];
					// Asks for more than the reader buffers (1 KB), so each pass takes all that has
					// come: under Mono, characters left in its buffer wait for the next output.
					// The two readers append in whatever order data arrives, so output and error
					// text may interleave.
					int read = shell.StdOut.Read(buffer, 0, buffer.Length);
					if (read > 0) {	// Es wurde etwas gelesen
						string readString = string.Empty;
						for (int i = 0; i < read; i++) {
							readString += buffer[i];
						}

						this.appendOutput(readString);
					} else {			// Ausgabestrom vorübergehend leer
						// Waits 50 milliseconds before polling again, to avoid a busy loop.
						Thread.Sleep(50);
					}
				} else {	// Shell noch gar nicht gestartet
					Thread.Sleep(50);
				}
			}
		}

		// Liest kontinuierlich vom Fehlerausgabestrom
		private void errorReader() {
			while (this.readOutput && Thread.CurrentThread == this.errorReaderThread) {
				if (shell != null && shell.StdErr != null) {
					char[] buffer = new char[4096];
					int read = shell.StdErr.Read(buffer, 0, buffer.Length);
					if (read > 0) {	// Es wurde etwas gelesen
						string readString = string.Empty;
						for (int i = 0; i < read; i++) {
							readString += buffer[i];
						}

						this.appendOutput(readString);
					} else {			// Ausgabestrom vorübergehend leer
						Thread.Sleep(50);
					}
				} else {	// Shell noch gar nicht gestartet
					Thread.Sleep(50);
				}
			}
		}

		private delegate void AppendTextHandler(string text);

		/// <summary>
		/// Called from the reader threads: the text is handed to the UI thread once the window
		/// handle exists, since the text box may only be changed there.
		/// </summary>
		private void appendOutput(string text) {
			while (!this.IsHandleCreated) {
				Thread.Sleep(50);
			}
			this.BeginInvoke(new AppendTextHandler(this.AppendText), new object[] { text });
		}

		public override string SelectedText {
			get {
				return base.SelectedText;
			}
			set {
				// Without a window handle the message cannot be sent, so the base setter is used.
				if (this.IsHandleCreated) {
					if (value == null) {
						// A null value is sent as an empty string, which deletes the selection.
						SendMessageString(this.Handle, 0xC2, -1, "");
					} else {
						SendMessageString(this.Handle, 0xC2, -1, value);
					}

					// EM_SCROLLCARET
					SendMessage(this.Handle, 0xB9, 0, 0);
				} else {
					base.SelectedText = value;
				}
			}
		}

		/// <summary>
		/// Every text change moves the caret to the end and scrolls there, so new output stays in
		/// view.
		/// </summary>
		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);

			this.SelectionStart = this.Text.Length;
			this.ScrollToCaret();
		}

		private void mi_Find_Click(object sender, EventArgs e) {
			// The dialog is created once in the constructor and reused on each call.
			findDialog.ShowDialog(this);
		}

		private void mi_SelectAll_Click(object sender, EventArgs e) {
			// Mono's SelectAll selects nothing once the text ends with a line break, as output does.
			this.Select(0, this.Text.Length);
		}

		private void mi_Copy_Click(object sender, EventArgs e) {
			this.Copy();
		}
	}
}
