#region Using directives

using System.Windows.Forms;

#endregion

namespace Midafen.Tmd
{
	/// <summary>
	/// A class representing a MessageBox to show infos.
	/// </summary>
	public class InfoBox
	{
		/// <summary>
		/// Shows a new InfoBox.
		/// </summary>
		/// <param name="message">the message</param>
		public static void Show(string message)
		{
			// This box has no owner window, so it is not tied to any form.
			MessageBox.Show(message,"Info",MessageBoxButtons.OK,MessageBoxIcon.Information);
		}
		
	}
}
