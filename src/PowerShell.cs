using System;
using System.IO;

namespace Midafen.Tmd {
	public class PowerShell : Shell {
		public PowerShell(string startDir, History history, string appDataDir) :
				base(startDir, history) {
			// Looked up on the PATH, as cmd is, wherever Windows installs it.
			this.fileName = "powershell";
			this.chdirCmds = new string[] { "cd", "chdir", "set-location" };
		}

		private event PathHandler directoryChange;
		public override event PathHandler DirectoryChange {
			add { directoryChange += value; }
			remove { directoryChange -= value; }
		}

		private event EventHandler exit;
		public override event EventHandler Exit {
			add { exit += value; }
			remove { exit -= value; }
		}

		private event PathHandler edit;
		public override event PathHandler Edit {
			add { edit += value; }
			remove { edit -= value; }
		}

		protected override void processArgs(string[] args) {
			// Makes the shell read its commands from standard input; the given arguments are
			// ignored.
			this.args = "-command -";
		}

		public override void ChangeDirectory(string path) {
			this.Execute(this.GetChdirString(path));
		}

		public override string GetChdirString(string path) {
			return string.Format("set-location \"{0}\"", path);
		}

		// Nimmt die Befehlsanalyse vor
		protected override string[] analyseCmd(Cmd cmd) {
			string[] cmdParts = base.analyseCmd(cmd);

			// Directory changes are followed from the typed command itself, so the tracked
			// directory stays in step with the shell.
			switch (cmdParts[0]) {
				// set-location (Wechseln des aktuellen Verzeichnisses)
				case "chdir":
				case "cd":
				case "set-location":
					if (cmdParts.Length > 1) {
						// Rejoins the remaining parts with single spaces, so a path with spaces
						// survives the split.
						string path = string.Join(" ", cmdParts, 1,
								cmdParts.Length-1);

						// Umgebungsvariablen expandieren
						path = Environment.ExpandEnvironmentVariables(path);

						// An invalid path throws in GetFullPath and is ignored; a missing
						// directory raises no event.
						try {
							string fullPath =
									System.IO.Path.GetFullPath(path);
							if (Directory.Exists(fullPath)) {
								if (directoryChange != null) {
									PathEventArgs e =
											new PathEventArgs(fullPath);
									directoryChange(this, e);
								}
								this.setCurrentDirectory(fullPath);
							}
						} catch {}
					}

					break;

				// edit (Datei mit Editor öffnen)
				case "edit":
					// Opens the file, resolved against the current folder, in the editor, and is
					// marked as not executable, so the command is never passed to the shell.
					string file = string.Join(" ", cmdParts, 1, cmdParts.Length-1);
					if (edit != null) {
						edit(this, new PathEventArgs(file == "" ? "" :
								System.IO.Path.GetFullPath(file)));
					}
					cmd.IsExecutable = false;
					break;

				// exit (Beenden der Software)
				case "exit":
					// Listeners are told before the command is blocked from running.
					if (exit != null) {
						exit(this, EventArgs.Empty);
					}
					cmd.IsExecutable = false;
					break;
			}

			return cmdParts;
		}

		public override void ShowContents(string path) {
			string cmd = string.Format("dir \"{0}\"", path);
			this.Execute(cmd);
		}
	}
}
