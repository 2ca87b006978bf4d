/*
 * Process-wide folder paths, null until assigned, read when shells are created.
 */
namespace Midafen.Tmd {
	public class EnvVars {
		public static string AppDataDir;
		public static string MyDocsDir;
		public static string StartDir;
	}
}
