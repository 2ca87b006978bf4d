/*
 * Drives the editor tab, its find dialog, the output box's menu, the edit and exit commands and
 * the shell thread, each test inside one Gui.Run call. A dialog's answer is queued with gui.Answer
 * before the action that raises it, and gui.Message then holds the text that dialog showed.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Midafen.Tmd;
using Xunit;

public class EditorTests
{
	/// <summary>
	/// Sends a key combination as the form itself sees it; the assert matters because form
	/// shortcuts only reach OnKeyDown while the form previews keys ahead of its controls.
	/// </summary>
	static void Press(Gui gui, Keys keys)
	{
		Assert.True(gui.Form.KeyPreview);
		Gui.Call(gui.Form, "OnKeyDown", new KeyEventArgs(keys));
	}

	[Fact]
	public void EditorOpensSavesAsksAndRunsFiles()
	{
		string dir = Gui.NewFolder();
		string a = Path.Combine(dir, "a.bat"), b = Path.Combine(dir, "b.bat");
		File.WriteAllText(a, "echo from a\n");
		Gui.Run(gui => {
			gui.Editor.Text = "echo new";
			Assert.EndsWith("[New Batch File] *UNSAVED CHANGES*", gui.Form.Text);
			// Ctrl+Shift+S is Save As, so the queued path b answers the save dialog; the file
			// gains a closing line break and the title loses the unsaved mark.
			gui.Answer("Save", b);
			Press(gui, Keys.Control | Keys.Shift | Keys.S);
			Assert.Equal("echo new\n", File.ReadAllText(b));
			Assert.Equal("Tmd - " + b, gui.Form.Text);
			gui.Answer("Open", a);
			Press(gui, Keys.Control | Keys.O);
			Assert.Equal("echo from a\n", gui.Editor.Text);
			Assert.Equal(a, gui.Editor.FilePath);
			Assert.Same(gui.Get<TabPage>("tp_Editor"), gui.Get<TabControl>("tabControl").SelectedTab);
			gui.Editor.AppendText("echo more");
			Assert.True(gui.Get<ToolBarButton>("tbb_Save").Enabled);
			// Ctrl+S writes back to a with no dialog: "echo from a\n" plus "echo more" plus the
			// closing break gives the expected text.
			Press(gui, Keys.Control | Keys.S);
			Assert.Equal("echo from a\necho more\n", File.ReadAllText(a));
			Assert.Equal("Tmd - " + a, gui.Form.Text);
			Gui.Call(gui.Form, "tb_Editor_Enter", gui.Editor, EventArgs.Empty);
			gui.Toolbar("tbb_Execute");
			gui.WaitForOutput(">\"" + a + "\"");
			gui.WaitForOutput("\nmore\n");
			gui.Editor.AppendText("\necho by keys");
			// An Enter keypress in the editor also runs its text, so the new last line prints "by
			// keys".
			Gui.Call(gui.Editor, "OnKeyPress", new KeyPressEventArgs('\n'));
			gui.WaitForOutput("\nby keys\n");
			gui.Editor.AppendText("echo unsaved");
			// Cancel on the question about unsaved changes keeps the text; No then discards it and
			// leaves an empty new file.
			gui.Answer("Cancel");
			Press(gui, Keys.Control | Keys.N);
			Assert.Contains("unsaved file", gui.Message);
			Assert.EndsWith("echo unsaved", gui.Editor.Text);
			gui.Answer("No");
			gui.Toolbar("tbb_New");
			Assert.Equal("", gui.Editor.Text);
			Assert.Equal("Tmd - [New Batch File]", gui.Form.Text);
			// A saved file ends with a line break.
			gui.Type("edit a.bat", '\r');
			string saved = File.ReadAllText(a);
			// Where a click below the text puts the caret.
			gui.Editor.Select(saved.Length, 0);
			ContextMenu menu = gui.Editor.ContextMenu;
			// Item 4 selects everything, item 1 cuts it to the clipboard and item 2 pastes, so two
			// pastes double the text.
			menu.MenuItems[4].PerformClick();
			Assert.Equal(saved, gui.Editor.SelectedText);
			menu.MenuItems[1].PerformClick();
			Assert.Equal("", gui.Editor.Text);
			Assert.Equal(saved, Clipboard.GetText());
			menu.MenuItems[2].PerformClick();
			menu.MenuItems[2].PerformClick();
			Assert.Equal(saved + saved, gui.Editor.Text);
		}, dir);
	}

	[Fact]
	public void FindSearchesBothWaysWithOrWithoutCaseAndWraps()
	{
		Gui.Run(gui => {
			// In "one Two two", "Two" starts at 4, "two" at 8 and "o" sits at 0, 6 and 10; the
			// dialog starts out ignoring case, so searching down from 0 stops at 4.
			gui.Editor.Text = "one Two two";
			gui.Editor.Select(0, 0);
			FindDialog find = (FindDialog)Gui.Field(gui.Editor, "findDialog");
			gui.OnDialog(f => {
				if (f != find) return false;
				// What activating the dialog does; bare Xvfb has no window manager to activate it.
				Gui.Call(find, "OnActivated", EventArgs.Empty);
				((TextBox)Gui.Field(find, "tb_Find")).Text = "two";
				Button down = (Button)Gui.Field(find, "b_SearchDown");
				Button up = (Button)Gui.Field(find, "b_SearchUp");
				down.PerformClick();
				Assert.Equal(4, gui.Editor.SelectionStart);
				down.PerformClick();
				Assert.Equal(8, gui.Editor.SelectionStart);
				up.PerformClick();
				Assert.Equal(4, gui.Editor.SelectionStart);
				((CheckBox)Gui.Field(find, "cb_IgnoreCase")).Checked = false;
				// Matching case, no "two" lies before 4, so searching up asks whether to go on
				// from the other end; No leaves the selection at 4.
				gui.Answer("No");
				up.PerformClick();
				Assert.Contains("start of the text", gui.Message);
				Assert.Equal(4, gui.Editor.SelectionStart);
				down.PerformClick();
				Assert.Equal(8, gui.Editor.SelectionStart);
				// Yes wraps from the end, but the only lowercase "two" is the one already
				// selected, so the selection stays at 8.
				gui.Answer("Yes");
				down.PerformClick();
				Assert.Contains("end of the text", gui.Message);
				Assert.Equal(8, gui.Editor.SelectionStart);
				((TextBox)Gui.Field(find, "tb_Find")).Text = "o";
				// Upward from 8 the nearest "o" is the one in "Two" at 6, then the one at 0.
				up.PerformClick();
				Assert.Equal(6, gui.Editor.SelectionStart);
				up.PerformClick();
				Assert.Equal(0, gui.Editor.SelectionStart);
				((Button)Gui.Field(find, "b_Close")).PerformClick();
				return true;
			});
			gui.Key(gui.Editor, Keys.Control | Keys.F);
			Assert.Equal(0, gui.Editor.SelectionStart);
		});
	}

	[Fact]
	public void OutputMenuCopiesFindsAndSelectsAll()
	{
		Gui.Run(gui => {
			gui.Type("echo listed", '\r');
			gui.WaitForOutput("\nlisted\n");
			TextBox output = gui.Output;
			ContextMenu menu = output.ContextMenu;
			// The output box's menu uses the same find dialog, which ignores case, so "LISTED"
			// searched down from 0 stops at the first "listed", the echoed command.
			Assert.Equal(new string[] { "Copy", "-", "Find...", "Select All" }, Array.ConvertAll(new MenuItem[] { menu.MenuItems[0], menu.MenuItems[1], menu.MenuItems[2], menu.MenuItems[3] }, m => m.Text));
			menu.MenuItems[3].PerformClick();
			Assert.Equal(output.Text, output.SelectedText);
			menu.MenuItems[0].PerformClick();
			Assert.Equal(output.Text, Clipboard.GetText());
			output.Select(0, 0);
			gui.OnDialog(f => {
				if (!(f is FindDialog)) return false;
				Gui.Call(f, "OnActivated", EventArgs.Empty);
				((TextBox)Gui.Field(f, "tb_Find")).Text = "LISTED";
				((Button)Gui.Field(f, "b_SearchDown")).PerformClick();
				((Button)Gui.Field(f, "b_Close")).PerformClick();
				return true;
			});
			menu.MenuItems[2].PerformClick();
			Assert.Equal(output.Text.IndexOf("listed"), output.SelectionStart);
		});
	}

	[Fact]
	public void EditOpensTheFileAndExitClosesAfterTheQuestion()
	{
		string dir = Gui.NewFolder();
		File.WriteAllText(Path.Combine(dir, "Run Me.bat"), "echo hi\n");
		string id = Guid.NewGuid().ToString("N");
		Gui.Run(gui => {
			gui.Type("edit Run Me.bat", '\r');
			Assert.Equal(Path.Combine(dir, "Run Me.bat"), gui.Editor.FilePath);
			Assert.Equal("echo hi\n", gui.Editor.Text);
			gui.Answer("OK");
			gui.Type("edit missing.bat", '\r');
			Assert.Contains("Error opening batch file", gui.Message);
			gui.Type("edit", '\r');
			Assert.Equal("", gui.Editor.FilePath);
			gui.Editor.Text = "echo unsaved";
			gui.Type("echo before exit " + id, '\r');
			gui.Answer("Cancel");
			gui.Type("exit", '\r');
			Assert.True(gui.Form.Visible);
			// Yes, then Cancel in the save dialog that follows.
			gui.OnDialog(f => { gui.Answer("Cancel"); f.DialogResult = DialogResult.Yes; return true; });
			// Yes on the unsaved question leads to the save dialog, whose title becomes the
			// message; cancelling it keeps the program open, while No lets it close.
			gui.Type("exit", '\r');
			Assert.Equal("Save As", gui.Message);
			Assert.True(gui.Form.Visible);
			gui.Answer("No");
			gui.Type("exit", '\r');
			Assert.True(gui.Form.IsDisposed);
		}, dir);
		// The command typed before exit is in the saved history, so closing writes it out.
		Assert.Contains("echo before exit " + id, File.ReadAllText(Path.Combine(Gui.AppData, "history_cmd.xml")));
	}

	[Fact]
	public void EndingTheShellThreadAsTheRuntimeDoesAtExitShowsNoBox()
	{
		Gui.Run(gui => {
			Thread shell = (Thread)Gui.Field(gui.Shell, "executorThread");
			// What the runtime does to a background thread when the program ends; a box would
			// keep the thread waiting for its OK.
			shell.Abort();
			Assert.True(shell.Join(5000), "the shell's thread ended without a box");
		});
	}
}
