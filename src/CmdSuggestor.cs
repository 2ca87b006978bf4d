/*
 * Offers earlier batches from the shell's history in place of the input text. Empty input lists
 * them all; otherwise the text is used as a case-insensitive regular expression that each batch
 * must match. Repeated Suggest calls move through the matches in either direction.
 */
using System;
using System.Text.RegularExpressions;

namespace Midafen.Tmd
{	
	public class CmdSuggestor : Suggestor
	{
		private Shell shell;
		private string lastPattern = "";

		public CmdSuggestor(InputTextBox textbox) : base(textbox)
		{

		}

		public Shell Shell
		{
			set{ shell = value; }
		}
		
		public string LastPattern
		{
			get{ return lastPattern; }
		}

		public override void Suggest(bool previous)
		{
			if(suggestion==null)
			{
				string pattern = textbox.Text;

				// With no matches the text is left alone and suggestion stays null, so the next
				// call searches again.
				string[] suggestions = getCmdSuggestions(pattern);
				if(suggestions.Length > 0)
				{
					textbox.Clear();
					suggestion = LinkedList.CreateFromArray(suggestions, true);
				
					if(previous)
					{
						suggestion = suggestion.Previous;
					}
				}
			}
			else
			{
				textbox.Clear();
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

		private string[] getCmdSuggestions(string pattern)
		{
			System.Collections.ArrayList matches = new System.Collections.ArrayList();

			if(pattern=="")
			{
				foreach( HistoryEntry entry in shell.History )
				{
					matches.Add( entry.Batch.ToString() );
				}
			}
			else
			{
				// LastPattern records only non-empty patterns, including ones that fail to parse.
				lastPattern = pattern;
				try
				{
					Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
					foreach(HistoryEntry entry in shell.History)
					{
						string value = entry.Batch.ToString();
						if( regex.IsMatch(value) )
						{
							matches.Add( value );
						}
					}
				}
				catch(Exception e)
				{
					// An invalid pattern shows the parser's message and yields no matches.
					InfoBox.Show("Error parsing regular expression: "+e.Message);
				}
			}

			return matches.ToArray( typeof( string ) ) as string[];
		}
	}
}
