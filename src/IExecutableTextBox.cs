/*
 * Text boxes that can run their content and expose focus and selection.
 */
namespace Midafen.Tmd {
	public interface IExecutableTextBox {
		void Execute();
		bool Focus();
		string SelectedText { get; set; }
	}
}
