/*
 * Starts the window with a file argument and a startup batch, runs lines through the shell and
 * ends its process. It also swaps the shell under an output box, follows cd forms, and switches to
 * PowerShell and back.
 */
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Midafen.Tmd;
using Xunit;

public class ShellTests
{
	[Fact]
	public void StartShowsTreeHeaderAndShellInTheArgumentsFolder()
	{
		string dir = Gui.NewFolder();
		string startup = Path.Combine(Gui.AppData, "startup.bat");
		Directory.CreateDirectory(Gui.AppData);
		// The startup batch in AppData runs when the shell starts and is deleted once the window
		// is up; the argument's name goes to the input and its folder is selected.
		File.WriteAllText(startup, "echo from startup\r\n");
		string header = new ResourceManager("Midafen.Tmd.Resources", typeof(MainForm).Assembly).GetString("ShellHeader");
		Gui.Run(gui => {
			File.Delete(startup);
			Assert.Equal("run me.bat", gui.Input.Text);
			Assert.Equal(dir, gui.Selected);
			Assert.StartsWith(header, gui.Output.Text);
			gui.WaitForOutput("from startup");
			gui.Shell.Execute("echo here");
			gui.WaitForOutput(dir + ">echo here");
		}, Path.Combine(dir, "run me.bat"));
	}

	[Fact]
	public void InputLinesRunAndTheirOutputAndErrorsShow()
	{
		Gui.Run(gui => {
			// Each line of the input runs in turn and error output shows too; Escape clears the
			// input without running it.
			gui.Type("echo first\r\nls /no-such-folder", '\r');
			Assert.Equal("", gui.Input.Text);
			gui.WaitForOutput("first");
			gui.WaitForOutput("No such file or directory");
			gui.Input.Text = "echo by toolbar";
			gui.Toolbar("tbb_Execute");
			gui.WaitForOutput(">echo by toolbar");
			gui.Type("echo never", '\u001B');
			Assert.Equal("", gui.Input.Text);
			// A shell that has ended by itself takes no more lines, and the program goes on.
			Process process = (Process)Gui.Field(gui.Shell, "process");
			Thread starter = (Thread)Gui.Field(gui.Shell, "executorThread");
			// Killing the process ends the executor thread; later lines still clear the input.
			process.Kill();
			Assert.True(starter.Join(5000));
			gui.Type("echo after the end", '\r');
			Assert.Equal("", gui.Input.Text);
		}, Gui.NewFolder());
	}

	[Fact]
	public void ANewShellForTheOutputEndsTheReadersOfTheOldOne()
	{
		string dir = Gui.NewFolder();
		OutputTextBox output = new OutputTextBox();
		output.Shell = new CmdShell(dir, new History(dir, "h.xml"), dir);
		Thread reader = (Thread)Gui.Field(output, "outputReaderThread");
		// Assigning a second shell ends the reader thread started for the first one.
		output.Shell = new CmdShell(dir, new History(dir, "h.xml"), dir);
		Assert.True(reader.Join(5000));
	}

	[Fact]
	public void CdFormsMoveTheTreeAndTheHistory()
	{
		string dir = Gui.NewFolder();
		string sub = Path.Combine(dir, "sub dir");
		Directory.CreateDirectory(sub);
		Gui.Run(gui => {
			gui.Type("cd sub dir", '\r');
			Assert.Equal(sub, gui.Selected);
			Assert.Equal(sub, gui.Shell.Location.Data);
			// The start folder is held with a trailing slash.
			Assert.Equal(dir + "/", gui.Shell.Location.Previous.Data);
			gui.Type("cd..", '\r');
			Assert.Equal(dir, gui.Selected);
			gui.Type("chdir \"sub dir\"", '\r');
			Assert.Equal(sub, gui.Selected);
			gui.Type("cd\\", '\r');
			Assert.Equal("/", gui.Shell.Location.Data);
			gui.Type("echo at the root", '\r');
			gui.WaitForOutput("/>echo at the root");
		}, dir);
	}

	[Fact]
	public void PowerShellRunsBesideCmdWithItsOwnOutput()
	{
		string dir = Gui.NewFolder();
		Gui.Run(gui => {
			gui.Type("echo in cmd", '\r');
			gui.WaitForOutput(">echo in cmd");
			ComboBox selector = gui.Get<ComboBox>("cb_ShellSelector");
			// Index 1 selects PowerShell, whose StdIn stays null until it has started.
			selector.SelectedIndex = 1;
			Assert.IsType<PowerShell>(gui.Shell);
			gui.WaitFor(() => gui.Shell.StdIn != null, "PowerShell started");
			gui.Type("Get-Location", '\r');
			gui.WaitForOutput(dir);
			gui.Type("set-location /tmp", '\r');
			Assert.Equal("/tmp", gui.Selected);
			gui.Type("Write-Output (Get-Location).Path", '\r');
			gui.WaitForOutput("/tmp\n");
			// Each shell keeps its own output, and switching back shows cmd's again.
			Assert.DoesNotContain("in cmd", gui.Output.Text);
			selector.SelectedIndex = 0;
			Assert.IsType<CmdShell>(gui.Shell);
			Assert.Contains(">echo in cmd", gui.Output.Text);
		}, dir);
	}
}
