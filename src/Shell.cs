using System;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace Midafen.Tmd
{
	/// <summary>
	/// Runs a shell as a child process with redirected streams. Commands go in through stdin, and
	/// the directory history is kept as a chain of Links for back and forward.
	/// </summary>
	public abstract class Shell
	{
		private TextReader stdOut;
		private TextReader stdErr;
		private StreamWriter stdIn;
		private int exitCode;
		private Thread executorThread;
		private History history;
		private string startDir;
		private Process process;
		private Link location;
		private string output = "";
		private bool isStarted = false;

		protected string args = "";
		protected string fileName = "";
		/// <summary>
		/// Subclasses replace this with the names of their change-directory commands.
		/// </summary>
		protected string[] chdirCmds = new string[]{ "" };

		public abstract event PathHandler DirectoryChange;
		public abstract event EventHandler Exit;
		/// <summary>
		/// Raised by the edit command with the full path of its file, or "" for a new file.
		/// </summary>
		public abstract event PathHandler Edit;

		public abstract void ChangeDirectory(string path);
		public abstract void ShowContents(string path);
		public abstract string GetChdirString(string path);

		public Shell(string startDir, History history)
		{
			this.startDir = startDir;
			this.history = history;
			location = new Link( null, startDir );
			// Also sets this process's current directory, which file suggestions and relative cd
			// paths resolve against.
			Directory.SetCurrentDirectory(startDir);
		}


		protected virtual string[] analyseCmd(Cmd cmd)
		{
			string[] tokens = new string[ cmd.Tokens.Length ];

			// Only the command word is lowered: the arguments keep their case, which paths need
			// where the file system tells cases apart.
			cmd.Tokens.CopyTo(tokens, 0);
			tokens[0] = tokens[0].ToLower();

			return tokens;
		}

		protected virtual void processArgs(string[] args)
		{
			this.args = string.Join(" ", args);
		}


		public string[] ChdirCmds
		{
			get{ return chdirCmds; }
		}

		public string Output
		{
			get{ return output; }
			set{ output = value; }
		}

		public TextReader StdOut
		{
			get{ return stdOut; }
		}

		public TextReader StdErr
		{
			get{ return stdErr; }
		}

		public StreamWriter StdIn
		{
			get{ return stdIn; }
		}

		public int ExitCode
		{
			get{ return exitCode; }
		}

		public History History
		{
			get{ return history; }
		}

		public Link Location
		{
			get{ return location; }
			set{ location = value; }
		}


		/// <summary>
		/// Runs on the executor thread and blocks in WaitForExit until the shell ends. stdIn is null
		/// until the start succeeds and again once the shell has ended, so Execute ignores input
		/// then.
		/// </summary>
		private void starter()
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = fileName;
			startInfo.Arguments = args;
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			startInfo.RedirectStandardInput = true;
			startInfo.CreateNoWindow = true;
			startInfo.WorkingDirectory = startDir;

			process = new Process();
			process.StartInfo = startInfo;

			try
			{
				process.Start();

				stdIn = process.StandardInput;
				// Synchronized wrappers, because readers on other threads may share these streams.
				stdOut = TextReader.Synchronized( process.StandardOutput );
				stdErr = TextReader.Synchronized( process.StandardError );

				process.WaitForExit();
				exitCode = process.ExitCode;
				stdIn = null;
			}
			catch(ThreadAbortException)
			{
				// The runtime ends this background thread when the program ends: no error.
			}
			catch(Exception e)
			{
				ErrorBox.Show("Error starting process: "+e.Message);
			}
			finally
			{
				process.Close();
			}
		}

		public void Start(params string[] args)
		{
			// Only the first call starts a process; later calls are ignored, even after it has
			// exited.
			if(!isStarted)
			{
				isStarted = true;
				processArgs(args);

				executorThread = new Thread( new ThreadStart(starter) );
				executorThread.Name = "Shell";
				executorThread.IsBackground = true;
				executorThread.Start();
			}
		}

		public void Execute(string batchStr)
		{
			if(stdIn != null)
			{
				Batch batch = new Batch(batchStr);

				foreach(Cmd cmd in batch)
				{
					// Called for its side effects: it may mark the command non-executable or move
					// the location. The returned tokens are not used.
					analyseCmd(cmd);

					if(cmd.IsExecutable)
					{
						stdIn.WriteLine( cmd.CmdStr );
					}
				}

				// Input consisting only of CRLF pairs is not added to history.
				if( batchStr.Replace("\r\n", "") != string.Empty )
				{
					history.Add( batch );
				}
			}
		}

		/// <summary>
		/// A new Link is recorded only when the path differs, so repeating a cd adds no entry.
		/// </summary>
		protected void setCurrentDirectory(string path)
		{
			string currentPath = (string)location.Data;

			if(path != currentPath)
			{
				location = new Link( location, path );
				Directory.SetCurrentDirectory(path);
			}
		}

		/// <summary>
		/// A null link means there is no earlier or later entry, and nothing happens. Location is
		/// set before the cd, so the cd's path matches it and no new entry is created.
		/// </summary>
		public void GoTo(Link location)
		{
			if(location != null)
			{
				this.location = location;
				ChangeDirectory( (string)location.Data );
			}
		}

		public void GoBack()
		{
			GoTo( location.Previous );
		}

		public void GoForward()
		{
			GoTo( location.Next );
		}
	}
}
