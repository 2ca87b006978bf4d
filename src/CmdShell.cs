/*
 * Runs cmd as the shell and inspects each command before it is sent. Directory commands are
 * followed, so the program's own current directory and location history track cmd's. The edit and
 * exit commands become events and are not passed to cmd. A startup.bat in the application data
 * folder runs at launch if it exists.
 */
using System;
using System.IO;

namespace Midafen.Tmd
{
	public class CmdShell : Shell
	{
		private string appDataDir;
		
		public override event PathHandler DirectoryChange;
		public override event EventHandler Exit;
		public override event PathHandler Edit;

		public CmdShell(string startDir, History history, string appDataDir) : base( startDir, history )
		{
			fileName = "cmd";
			this.appDataDir = appDataDir;
			this.chdirCmds = new string[]{ "cd", "chdir" };
		}

		public override void ChangeDirectory(string path)
		{
			string chdirStr = GetChdirString(path);
			Execute(chdirStr);
		}

		public override void ShowContents(string path)
		{
			string chdirStr = string.Format("dir \"{0}\"", path);
			Execute(chdirStr);
		}

		public override string GetChdirString(string path)
		{
			return string.Format("cd /d \"{0}\"", path);
		}


		protected override void processArgs(string[] args)
		{
			// /a makes cmd write ANSI output; when a startup script exists, /k replaces it,
			// running the script and keeping cmd open.
			this.args = "/a";
			string startup = Path.Combine(appDataDir, "startup.bat");
			
			if( File.Exists(startup) )
			{
				this.args = string.Format(" /k \"{0}\"", startup);
			}
		}

		protected override string[] analyseCmd(Cmd cmd)
		{
			string[] tokens = base.analyseCmd (cmd);
			
			//-- chdir fix! --//
			string firstArg = tokens[0].ToLower();
			// Splits forms typed without a space, such as cd.. or cd\dir, into the command and its
			// argument: cd.. becomes cd and ..
			if( firstArg.StartsWith ("cd.") || firstArg.StartsWith ("cd\\") )
			{
				string[] newTokens = new string[tokens.Length+1];
				newTokens[0] = firstArg.Substring(0,2);
				newTokens[1] = firstArg.Substring(2);
				Array.Copy( tokens, 1, newTokens, 2, tokens.Length-1 );
				
				tokens = newTokens;
			}
			else if( firstArg.StartsWith ("chdir.") || firstArg.StartsWith ("chdir\\") )
			{
				string[] newTokens = new string[tokens.Length+1];
				newTokens[0] = firstArg.Substring(0,5);
				newTokens[1] = firstArg.Substring(5);
				Array.Copy( tokens, 1, newTokens, 2, tokens.Length-1 );
				
				tokens = newTokens;
			}

			
			switch(tokens[0])
			{
				case "chdir":
				case "cd":
					if(tokens.Length > 1)
					{
						// Skips the /d switch and joins the remaining tokens with single spaces,
						// so cd /d "C:\a b" yields C:\a b.
						int start = tokens[1].ToLower() == "/d" ? 2 : 1;
						string path = string.Join(" ", tokens, start, tokens.Length-start);
						path = Environment.ExpandEnvironmentVariables(path);
						
						try
						{
							// The path is resolved against the current directory, which follows
							// cmd's. A missing or unresolvable path changes nothing here, but the
							// command is still sent to cmd.
							path = Path.GetFullPath(path);
						
							if( Directory.Exists(path) )
							{
								if( DirectoryChange != null )
								{
									PathEventArgs args = new PathEventArgs(path);
									DirectoryChange( this, args );
								}

								setCurrentDirectory(path);
							}
						}
						catch
						{
						}
					}
					break;
				case "edit":
				{
					// edit and exit are handled here and never written to cmd. edit's file is
					// resolved against the current folder.
					string file = string.Join(" ", tokens, 1, tokens.Length-1);
					if( Edit != null )
						Edit(this, new PathEventArgs(file == "" ? "" : Path.GetFullPath(file)));

					cmd.IsExecutable = false;
					break;
				}
				case "exit":
				{
					if( Exit != null )
						Exit(this, EventArgs.Empty);

					cmd.IsExecutable = false;
					break;
				}
			}
			
			return tokens;
		}
	}
}
