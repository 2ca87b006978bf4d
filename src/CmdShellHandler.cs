/*
 * Creates the cmd shell for ShellHandler, with the cmd history kept under the application data
 * folder.
 */
namespace Midafen.Tmd {
	public class CmdShellHandler : ShellHandler {
		protected override void instantiateShell() {
			History history = CmdShellHistory.GetInstance(EnvVars.AppDataDir);

			this.shell = new CmdShell(EnvVars.StartDir, history,
					EnvVars.AppDataDir);
		}
	}
}
