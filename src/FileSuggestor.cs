/*
 * Completes the last word of the input's last line with names from the current directory and
 * cycles through the matches on repeated calls. After cd or chdir with an argument, only folders
 * are offered, and names containing spaces are quoted. Each step deletes the previously inserted
 * text before the caret and appends the next match.
 */
using System;
using System.IO;

namespace Midafen.Tmd
{	
	public class FileSuggestor : Suggestor
	{
		private Shell shell;

		public FileSuggestor(InputTextBox textbox) : base(textbox)
		{

		}

		public Shell Shell
		{
			set{ shell = value; }
		}

		public override void Suggest(bool previous)
		{
			if(suggestion==null)
			{
				bool onlyDirs = false;
				string pattern = "";

				Cmd lastCmd = new Cmd("");
				if( textbox.Lines.Length > 0)
				{
					int lastIndex = textbox.Lines.Length-1;
					lastCmd = new Cmd( textbox.Lines[lastIndex] );

					int patternIndex = lastCmd.Tokens.Length-1;
					// Tokens always has at least one element because the parser closes a final
					// token, so an empty line gives the pattern "".
					pattern = lastCmd.Tokens[patternIndex];
	
					// A lone cd with no argument still offers files as well as folders.
					onlyDirs = Array.IndexOf( shell.ChdirCmds, lastCmd.Tokens[0].ToLower() ) != -1 && !(lastCmd.Tokens.Length==1);
				}

				string[] suggestions = getFileSuggestions(pattern, onlyDirs);
				if(suggestions.Length > 0)
				{
					int partLength = pattern.Length;
					// The typed pattern is removed from just before the caret, and the match is
					// then appended at the end of the text.
					int start = textbox.SelectionStart - partLength;
					textbox.Delete( start, partLength );

					suggestion = LinkedList.CreateFromArray(suggestions, true);
				
					if(previous)
					{
						suggestion = suggestion.Previous;
					}
				}
			}
			else
			{
				// Removes the previous suggestion, using its length as the number of characters to
				// delete.
				int partLength = ((string)suggestion.Data).Length;
				int start = textbox.SelectionStart - partLength;
				textbox.Delete( start, partLength );

				if(previous)
				{
					suggestion = suggestion.Previous;
				}
				else
				{
					suggestion = suggestion.Next;
				}
			}

			if(suggestion!=null)
			{
				textbox.AppendText( (string)suggestion.Data );
			}
		}

		private string[] getFileSuggestions(string searchPattern, bool onlyDirs)
		{
			string[] dirs = new string[0];
			DirectoryInfo currDir = new DirectoryInfo( Environment.CurrentDirectory );
			
			// Example: the pattern do becomes do*, which matches names starting with do.
			searchPattern += "*";
			
			// A bad pattern or an unreadable folder gives no suggestions.
			try
			{
				if(onlyDirs)
				{
					DirectoryInfo[] dirInfs = currDir.GetDirectories(searchPattern);
					dirs = new string[ dirInfs.Length ];
				
					for(int i=0; i<dirs.Length; i++)
					{
						dirs[i] = dirInfs[i].Name;

						if( dirs[i].IndexOf(" ") != -1 )
						{
							dirs[i] = string.Format("\"{0}\"", dirs[i]);
						}
					}
				}
				else
				{
					FileSystemInfo[] fsInfs = currDir.GetFileSystemInfos(searchPattern);
					dirs = new string[ fsInfs.Length ];
				
					for(int i=0; i<dirs.Length; i++)
					{
						dirs[i] = fsInfs[i].Name;

						if( dirs[i].IndexOf(" ") != -1 )
						{
							dirs[i] = string.Format("\"{0}\"", dirs[i]);
						}
					}
				}
			}
			catch
			{
			}

			return dirs;
		}
	}
}
