/*
 * Points MONO_HELP_VIEWER at a script that logs its arguments, then checks that F1 and the Help
 * button each open tmd.chm from the program's folder. The previous value is restored in the
 * finally block whatever the test does.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class HelpTests
{
	[Fact]
	public void F1AndTheHelpButtonOpenTmdChmInTheViewer()
	{
		string dir = Gui.NewFolder();
		string viewer = Path.Combine(dir, "viewer"), opened = Path.Combine(dir, "opened");
		// The script appends one line per launch, so two launches give two lines, each the path it
		// was handed.
		File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" >> '" + opened + "'\n");
		System.Diagnostics.Process.Start("chmod", "+x '" + viewer + "'").WaitForExit();
		string previous = Environment.GetEnvironmentVariable("MONO_HELP_VIEWER");
		Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
		try {
			Gui.Run(gui => {
				Assert.True(gui.Form.KeyPreview);
				Gui.Call(gui.Form, "OnKeyDown", new KeyEventArgs(Keys.F1));
				gui.Toolbar("tbb_Help");
				gui.WaitFor(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 2, "the viewer opened twice");
			});
		}
		finally {
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", previous);
		}
		// The help file beside the program: under the test host that is the host's folder.
		string chm = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tmd.chm");
		Assert.Equal(new string[] { chm, chm }, File.ReadAllLines(opened));
		string built = Path.Combine(Path.GetDirectoryName(typeof(Midafen.Tmd.MainForm).Assembly.Location), "tmd.chm");
		// Compiled HTML Help files begin with the ITSF signature.
		Assert.Equal("ITSF", File.ReadAllText(built).Substring(0, 4));
	}
}
