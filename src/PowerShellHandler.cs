/*
 * Creates the PowerShell shell for ShellHandler, with the PowerShell history kept under the
 * application data folder.
 */
namespace Midafen.Tmd {
	public class PowerShellHandler : ShellHandler {
		protected override void instantiateShell() {
			History history = PowerShellHistory.GetInstance(EnvVars.AppDataDir);

			this.shell = new PowerShell(EnvVars.StartDir, history,
					EnvVars.AppDataDir);
		}
	}
}
