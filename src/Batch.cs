/*
 * Splits multi-line command text into one trimmed Cmd per line and joins the commands back with
 * CRLF for display. Enumerating a batch walks its commands in order.
 */
using System;
using System.Collections;

namespace Midafen.Tmd
{
	public class Batch : IEnumerable
	{
		private Cmd[] cmds;

		public Batch(string cmdStr)
		{
			string[] lines = cmdStr.Split('\n');
			cmds = new Cmd[ lines.Length ];

			for(int i=0; i < lines.Length; i++)
			{
				lines[i] = lines[i].TrimEnd('\r');
				cmds[i] = new Cmd( lines[i].Trim() );
			}
		}

		public Cmd[] Cmds
		{
			get{ return cmds; }
		}

		public override string ToString()
		{
			string result = string.Empty;

			foreach(Cmd cmd in cmds)
			{
				result += cmd.ToString()+"\r\n";
			}
			
			// Split always returns at least one line, so the string ends with at least one CRLF to
			// remove.
			return result.Remove(result.Length-2,2);
		}

		public IEnumerator GetEnumerator()
		{
			return cmds.GetEnumerator();
		}
	}
}
