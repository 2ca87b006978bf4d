/*
 * Holds one command line and its tokens, split on spaces outside double quotes; setting CmdStr
 * parses again. IsExecutable lets a shell keep a command from being sent.
 */
using System;
using System.Collections;

namespace Midafen.Tmd
{
	public class Cmd
	{
		private string[] tokens;
		private string cmdStr = string.Empty;
		private bool isExecutable = true;
		private bool echoOff = false;

		public Cmd(string cmdStr)
		{
			this.cmdStr = cmdStr;
			tokens = parse(cmdStr);
		}

		public bool IsExecutable
		{
			get{ return isExecutable; }
			set{ isExecutable = value; }
		}

		public string CmdStr
		{
			get{ return cmdStr; }
			set{ cmdStr = value; tokens = parse(value); }
		}

		public string[] Tokens
		{
			get{ return tokens; }
		}

		public override string ToString()
		{
			return cmdStr;
		}

		public string ToXml()
		{
			return "<cmd>" + System.Security.SecurityElement.Escape(cmdStr) + "</cmd>";
		}

		private string[] parse(string line)
		{
			ArrayList toks = new ArrayList();

			// A leading @ is left out of the tokens and sets echoOff, while cmdStr still keeps it.
			if( line.StartsWith("@") )
			{
				line = line.Substring(1);
				echoOff = true;
			}

			// The added space closes the last token. Example: a "b c" gives the tokens a and b c.
			// Two spaces in a row give an empty token, and an empty line gives one empty token.
			line += " ";
			int start = 0, end = 0;
			bool inQuote = false;

			foreach(char c in line)
			{
				if( c == '"' )
				{
					inQuote = !inQuote;
				}
				if( c == ' ' && !inQuote )
				{
					string tok = line.Substring(start, end-start);

					// Quotes are stripped only when a token both starts and ends with one.
					if( tok.StartsWith("\"") && tok.EndsWith("\"") )
						tok = tok.Trim('"');

					toks.Add(tok);
					start = end+1;
				}

				end++;
			}

			return toks.ToArray( typeof( string ) ) as string[];
		}
	}
}
