/*
 * Shows a message in a modal error box with one OK button.
 */
using System.Windows.Forms;

namespace Midafen.Tmd
{	
	public class ErrorBox
	{
		public static void Show(string message)
		{
			MessageBox.Show( message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
		}
	}
}
