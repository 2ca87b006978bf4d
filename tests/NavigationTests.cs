/*
 * Checks moving between folders: back and forward with their drop-down lists, the folder tree and
 * its menu, history recall by pattern, name completion, suggestions of earlier folders and dropped
 * files. Each test types commands or keys into the input of a window started in a fresh folder,
 * then reads the shell's Location and the tree's selection.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Midafen.Tmd;
using Xunit;

public class NavigationTests
{
	static string Sub(string dir, string name)
	{
		string path = Path.Combine(dir, name);
		Directory.CreateDirectory(path);
		return path;
	}

	[Fact]
	public void BackForwardTheirListsAndAltArrowsChangeTheFolder()
	{
		string dir = Gui.NewFolder();
		string[] subs = new string[12];
		for (int i = 0; i < subs.Length; i++) subs[i] = Sub(dir, "f" + i);
		Gui.Run(gui => {
			foreach (string sub in subs) gui.Type("cd \"" + sub + "\"", '\r');
			// After cd into f0 to f11, Back returns to f10, selects it in the tree and runs cd /d
			// there.
			gui.Toolbar("tbb_Back");
			Assert.Equal(subs[10], gui.Shell.Location.Data);
			Assert.Equal(subs[10], gui.Selected);
			gui.WaitForOutput(">cd /d \"" + subs[10] + "\"");
			gui.Toolbar("tbb_Forward");
			Assert.Equal(subs[11], gui.Shell.Location.Data);
			Assert.True((bool)Gui.Call(gui.Input, "IsInputKey", Keys.Alt | Keys.Left));
			gui.Key(gui.Input, Keys.Alt | Keys.Left);
			Assert.Equal(subs[10], gui.Shell.Location.Data);
			gui.Key(gui.Input, Keys.Alt | Keys.Right);
			Assert.Equal(subs[11], gui.Shell.Location.Data);
			// From f11 the back list shows at most 10 places, newest first: f10 is item 0, so item
			// 2 is f8.
			ContextMenu back = gui.Get<ContextMenu>("cm_Back");
			Gui.Call(gui.Form, "cm_Back_Popup", back, EventArgs.Empty);
			Assert.Equal(10, back.MenuItems.Count);
			Assert.Equal(subs[10], back.MenuItems[0].Text);
			back.MenuItems[2].PerformClick();
			Assert.Equal(subs[8], gui.Shell.Location.Data);
			ContextMenu forward = gui.Get<ContextMenu>("cm_Forward");
			// From f8 the forward list holds f9, f10 and f11, so item 2 goes to f11.
			Gui.Call(gui.Form, "cm_Forward_Popup", forward, EventArgs.Empty);
			Assert.Equal(3, forward.MenuItems.Count);
			forward.MenuItems[2].PerformClick();
			Assert.Equal(subs[11], gui.Selected);
		}, dir);
	}

	[Fact]
	public void TreeLoadsFoldersChangesThereAndRunsItsMenu()
	{
		string dir = Gui.NewFolder();
		string sub = Sub(dir, "a b");
		Sub(sub, "inner");
		Gui.Run(gui => {
			// Collapsing and expanding the start folder loads its subfolders, together with the
			// inner folder one level below "a b".
			TreeNode node = gui.Tree.SelectedNode;
			node.Collapse();
			node.Expand();
			FileSystemNode subNode = (FileSystemNode)node.Nodes[0];
			Assert.Equal("a b", subNode.Text);
			Assert.Equal("inner", subNode.Nodes[0].Text);
			Gui.Call(gui.Tree, "OnAfterSelect", new TreeViewEventArgs(subNode, TreeViewAction.ByMouse));
			Assert.Equal(sub, gui.Shell.Location.Data);
			gui.Tree.SelectedNode = node;
			gui.Key(gui.Tree, Keys.Return);
			Assert.Equal(dir, gui.Shell.Location.Data);
			// Return with no node selected leaves the folder as it was.
			gui.Tree.SelectedNode = null;
			gui.Key(gui.Tree, Keys.Return);
			Assert.Equal(dir, gui.Shell.Location.Data);
			subNode.EnsureVisible();
			// A right-click two pixels inside the node makes it the node the menu acts on; every
			// menu item then uses its quoted path.
			Gui.Call(gui.Tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, subNode.Bounds.X + 2, subNode.Bounds.Y + 2, 0));
			Assert.Same(subNode, gui.Tree.RightClickedNode);
			gui.Input.Clear();
			gui.Get<MenuItem>("mi_InsertPath").PerformClick();
			Assert.Equal("\"" + sub + "\"", gui.Input.Text);
			gui.Get<MenuItem>("mi_CopyPath").PerformClick();
			Assert.Equal("\"" + sub + "\"", Clipboard.GetText());
			gui.Get<MenuItem>("mi_ShowContents").PerformClick();
			gui.WaitForOutput(">dir \"" + sub + "\"");
			gui.WaitForOutput(" inner\n");
			gui.Get<MenuItem>("mi_OpenExplorer").PerformClick();
			gui.WaitForOutput(">explorer \"" + sub + "\"\ntotal");
		}, dir);
	}

	[Fact]
	public void HistoryComesBackByPatternAndAfterClosing()
	{
		string id = Guid.NewGuid().ToString("N");
		Gui.Run(gui => {
			gui.Type("echo one-" + id, '\r');
			gui.Type("echo two-" + id, '\r');
			gui.Type("echo other", '\r');
			// The pattern is a case-insensitive regular expression where "..." matches "one" or
			// "two", so Ctrl+Up steps to older matches, newest first, skipping "echo other"; F3
			// brings the typed pattern back.
			gui.Input.Text = "ECHO ...-" + id;
			gui.Key(gui.Input, Keys.Control | Keys.Up);
			Assert.Equal("echo two-" + id, gui.Input.Text);
			gui.Key(gui.Input, Keys.Control | Keys.Up);
			Assert.Equal("echo one-" + id, gui.Input.Text);
			gui.Key(gui.Input, Keys.Control | Keys.Down);
			Assert.Equal("echo two-" + id, gui.Input.Text);
			gui.Key(gui.Input, Keys.F3);
			Assert.Equal("ECHO ...-" + id, gui.Input.Text);
			// "[" is not a valid expression, so the search reports it and keeps the input.
			gui.Input.Text = "[";
			gui.Key(gui.Input, Keys.OemOpenBrackets);
			gui.Answer("OK");
			gui.Key(gui.Input, Keys.Control | Keys.Up);
			Assert.Contains("regular expression", gui.Message);
			Assert.Equal("[", gui.Input.Text);
			gui.Form.Close();
		}, Gui.NewFolder());
		// Closing the form writes the history, which a fresh History reads back in order.
		History saved = new History(Gui.AppData, "history_cmd.xml");
		saved.Load();
		string found = "";
		foreach (HistoryEntry entry in saved) found += entry.Batch + "\n";
		Assert.Contains("echo one-" + id + "\necho two-" + id + "\n", found);
	}

	[Fact]
	public void AltUpDownCompleteNamesOfTheCurrentFolder()
	{
		string dir = Gui.NewFolder();
		File.WriteAllText(Path.Combine(dir, "alpha.txt"), "");
		Sub(dir, "alpine dir");
		File.WriteAllText(Path.Combine(dir, "beta"), "");
		Gui.Run(gui => {
			Assert.True((bool)Gui.Call(gui.Input, "IsInputKey", Keys.Alt | Keys.Down));
			// Alt+Down cycles through names in the folder that start with the last word, quoting
			// the one with a space; their order is not fixed, so the two results are sorted.
			gui.Type("type al", 'l');
			gui.Key(gui.Input, Keys.Alt | Keys.Down);
			string first = gui.Input.Text;
			gui.Key(gui.Input, Keys.Alt | Keys.Down);
			Assert.Equal(new string[] { "type \"alpine dir\"", "type alpha.txt" }, new string[] { first, gui.Input.Text }.OrderBy(s => s));
			gui.Key(gui.Input, Keys.Alt | Keys.Up);
			Assert.Equal(first, gui.Input.Text);
			gui.Type("cd al", 'l');
			gui.Key(gui.Input, Keys.Alt | Keys.Down);
			gui.Key(gui.Input, Keys.Alt | Keys.Down);
			Assert.Equal("cd \"alpine dir\"", gui.Input.Text);
		}, dir);
	}

	[Fact]
	public void AltPageUpDownSuggestCdToEarlierPlaces()
	{
		string dir = Gui.NewFolder();
		string a = Sub(dir, "a"), b = Sub(dir, "b");
		Gui.Run(gui => {
			gui.Type("cd " + a, '\r');
			gui.Type("cd " + b, '\r');
			// Alt+PageUp offers cd /d to earlier places, newest first; the start folder is held
			// with a trailing slash.
			gui.Key(gui.Input, Keys.Alt | Keys.PageUp);
			Assert.Equal("cd /d \"" + a + "\"", gui.Input.Text);
			gui.Key(gui.Input, Keys.Alt | Keys.PageUp);
			Assert.Equal("cd /d \"" + dir + "/\"", gui.Input.Text);
			gui.Key(gui.Input, Keys.Alt | Keys.PageDown);
			Assert.Equal("cd /d \"" + a + "\"", gui.Input.Text);
		}, dir);
	}

	[Fact]
	public void DroppedFileGoesToTheInputOrWithCtrlChangesThere()
	{
		string dir = Gui.NewFolder();
		string sub = Sub(dir, "s");
		string file = Path.Combine(sub, "run.bat");
		Gui.Run(gui => {
			// As Mono's drop hands it over: the paths under FileDrop, the first alone under FileNameW.
			DataObject data = new DataObject(DataFormats.FileDrop, new string[] { file });
			data.SetData("FileNameW", file);
			// Key state 0 puts the quoted path in the input; key state 8, the Ctrl bit, changes to
			// the file's folder and leaves only its name.
			Gui.Call(gui.Form, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
			Assert.Equal("\"" + file + "\"", gui.Input.Text);
			Gui.Call(gui.Form, "OnDragDrop", new DragEventArgs(data, 8, 0, 0, DragDropEffects.All, DragDropEffects.Link));
			Assert.Equal("run.bat", gui.Input.Text);
			Assert.Equal(sub, gui.Selected);
		}, dir);
	}
}
