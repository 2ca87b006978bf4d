/*
 * Base for the input box's suggestion cyclers. suggestion is null until a cycle starts, and Reset
 * returns it to null so the next Suggest starts fresh.
 */
namespace Midafen.Tmd
{
	public abstract class Suggestor
	{
		protected InputTextBox textbox;
		protected Link suggestion = null;

		public abstract void Suggest(bool previous);
	
		public Suggestor(InputTextBox textbox)
		{
			this.textbox = textbox;
		}
		public virtual void Reset()
		{
			suggestion=null;
		}
	}
}
