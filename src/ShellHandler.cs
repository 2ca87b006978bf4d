/*
 * Owns one shell, its output box and the users it serves; ActivateShell creates the shell and box
 * on first call, passes the shell to each registered user, then starts it.
 */
using System.Collections;

namespace Midafen.Tmd {
	public delegate void PathHandler(object sender, PathEventArgs e);

	public interface IShellUser {
		Shell Shell { set; }
	}

	public abstract class ShellHandler {
		protected Shell shell;
		private OutputTextBox tb_Output;
		private ArrayList shellUsers = new ArrayList();
		protected abstract void instantiateShell();

		public OutputTextBox Tb_Output {
			get { return this.tb_Output; }
		}

		public void AddShellUser(IShellUser shellUser) {
			this.shellUsers.Add(shellUser);
		}

		public void ActivateShell() {
			if (this.shell == null) {
				this.instantiateShell();
				this.shell.History.Load();
			}

			if (this.tb_Output == null) {
				this.tb_Output = new OutputTextBox();
				this.tb_Output.Shell = this.shell;
			}

			// Users added after activation get the shell only on the next ActivateShell call.
			foreach (IShellUser shellUser in this.shellUsers) {
				shellUser.Shell = this.shell;
			}

			this.shell.Start(new string[0]);
		}
	}
}
