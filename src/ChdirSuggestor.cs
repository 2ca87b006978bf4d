/*
 * Steps through the shell's location history on each Suggest call and writes a change-directory
 * command for the chosen folder into the input box. Reset starts the walk again from the current
 * location.
 */
namespace Midafen.Tmd
{	
	public class ChdirSuggestor : Suggestor
	{
		private Link currentLoc = null;
		private Shell shell = null;

		public ChdirSuggestor(InputTextBox textbox) : base(textbox)
		{

		}

		public Shell Shell
		{
			set{ shell = value; }
		}


		public override void Reset()
		{
			base.Reset ();
			currentLoc = null;
		}

		public override void Suggest(bool previous)
		{
			if(suggestion==null)
			{
				suggestion = LinkedList.CreateFromLinkedList( shell.Location );
				currentLoc = suggestion;
				LinkedList.Remove( suggestion );
			}

			if(previous)
			{
				if(suggestion.Previous!=null)
				{
					suggestion = suggestion.Previous;
				}
			}
			else
			{
				if( suggestion.Next != null )
				{
					suggestion = suggestion.Next;
				}
			}
			
			// Nothing is written while the suggestion is the current location itself.
			if( suggestion != currentLoc )
			{
				string chdirStr = shell.GetChdirString( (string)suggestion.Data );
				textbox.Clear();
				textbox.AppendText( chdirStr );
			}
		}
	}
}
