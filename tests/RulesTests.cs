/*
 * Tests parsing and data rules without the window: Cmd tokens, Batch lines, the linked list that
 * holds locations, how each shell follows its change-directory commands, and saving history.
 */
using System;
using System.Collections;
using System.IO;
using Midafen.Tmd;
using Xunit;

public class RulesTests
{
	[Fact]
	public void CmdSplitsOnSpacesOutsideQuotes()
	{
		// Spaces inside quotes stay in the token and the quotes go; a leading @ is dropped; every
		// space splits, so two spaces give an empty token.
		Assert.Equal(new string[] { "copy", "a b", "c" }, new Cmd("copy \"a b\" c").Tokens);
		Assert.Equal(new string[] { "echo", "off" }, new Cmd("@echo off").Tokens);
		Assert.Equal(new string[] { "" }, new Cmd("").Tokens);
		Assert.Equal(new string[] { "x", "", "y" }, new Cmd("x  y").Tokens);
	}

	[Fact]
	public void BatchHasOneTrimmedCmdPerLine()
	{
		// Three lines, the last one empty; each is trimmed and ToString puts \r\n between them, so
		// the empty line adds nothing after the final break.
		Batch batch = new Batch("a\r\n b \n");
		Assert.Equal(3, batch.Cmds.Length);
		Assert.Equal("b", batch.Cmds[1].CmdStr);
		Assert.Equal("a\r\nb\r\n", batch.ToString());
	}

	[Fact]
	public void LinkedListsCopyCircleAndRemove()
	{
		Link circle = LinkedList.CreateFromArray(new object[] { 1, 2, 3 }, true);
		Assert.Equal(3, circle.Previous.Data);
		Assert.Same(circle, circle.Previous.Next);
		Link a = new Link(null, "a");
		Link b = new Link(a, "b");
		new Link(b, "c");
		// The copy takes the whole chain on both sides of b; Remove unlinks it from its neighbours
		// but leaves its own Previous in place.
		Link copy = LinkedList.CreateFromLinkedList(b);
		Assert.NotSame(b, copy);
		Assert.Equal("b", copy.Data);
		Assert.Equal("a", copy.Previous.Data);
		Assert.Null(copy.Previous.Previous);
		Assert.Equal("c", copy.Next.Data);
		Assert.Same(copy, copy.Next.Previous);
		LinkedList.Remove(copy);
		Assert.Equal("c", copy.Previous.Next.Data);
	}

	/// <summary>
	/// Feeds each line to the shell's analyseCmd and collects the paths of the changes it reports.
	/// </summary>
	static ArrayList Follow(Shell shell, params string[] lines)
	{
		ArrayList changes = new ArrayList();
		shell.DirectoryChange += (s, e) => changes.Add(e.Path);
		foreach (string line in lines) Gui.Call(shell, "analyseCmd", new Cmd(line));
		return changes;
	}

	[Fact]
	public void CmdShellFollowsItsCdForms()
	{
		string dir = Gui.NewFolder();
		string sub = Path.Combine(dir, "a b");
		Directory.CreateDirectory(sub);
		Environment.SetEnvironmentVariable("tmd_test_dir", dir);
		CmdShell shell = new CmdShell(dir, new History(dir, "h.xml"), dir);
		// Unquoted spaces, cd.. with no space, upper case and %variables% all change folder; a
		// missing folder and a bare cd report nothing, and cd\ goes to the root.
		ArrayList changes = Follow(shell, "cd a b", "cd..", "CHDIR \"a b\"", "chdir..", "cd /d %tmd_test_dir%/a b", "cd missing", "cd", "cd\\");
		Assert.Equal(new object[] { sub, dir, sub, dir, sub, "/" }, changes.ToArray());
		Assert.Equal("/", shell.Location.Data);
		Assert.Equal(sub, shell.Location.Previous.Data);
	}

	[Fact]
	public void PowerShellFollowsItsCdForms()
	{
		string dir = Gui.NewFolder();
		string sub = Path.Combine(dir, "s");
		Directory.CreateDirectory(sub);
		PowerShell shell = new PowerShell(dir, new History(dir, "h.xml"), dir);
		ArrayList changes = Follow(shell, "Set-Location s", "cd ..", "chdir s", "set-location missing", "cd");
		Assert.Equal(new object[] { sub, dir, sub }, changes.ToArray());
		Assert.Equal("set-location \"" + dir + "\"", shell.GetChdirString(dir));
	}

	[Fact]
	public void HistorySavesOnlyNewEntriesAndLoadsThemBack()
	{
		string dir = Gui.NewFolder();
		History history = new History(dir, "h.xml");
		history.Add(new Batch("echo one\r\necho two"));
		history.Add(new Batch("dir"));
		// Saving twice adds nothing, and after a load only the new entry is appended; every entry
		// carries today's date.
		history.Save();
		history.Save();
		History loaded = new History(dir, "h.xml");
		loaded.Load();
		loaded.Add(new Batch("cd .."));
		loaded.Save();
		History again = new History(dir, "h.xml");
		again.Load();
		ArrayList batches = new ArrayList();
		foreach (HistoryEntry entry in again) {
			batches.Add(entry.Batch.ToString());
			Assert.Equal(DateTime.Today, entry.Date);
		}
		Assert.Equal(new object[] { "echo one\r\necho two", "dir", "cd .." }, batches.ToArray());
	}
}
