/*
 * Acts as a virtual root listing the logical drives, fetched once at construction; it always
 * exists and ignores Delete.
 */
using System;
using System.IO;

namespace Midafen.Tmd {
	public class MyComputerInfo : FileSystemInfo {
		private DriveInfo[] logicalDrives;

		public MyComputerInfo() {
			this.logicalDrives = FileSystemHandler.GetDriveInfos();
		}

		public object[] GetContents() {
			object[] contents = new object[this.logicalDrives.Length];
			// Each call returns a new array, so changing it leaves the stored drives intact.
			this.logicalDrives.CopyTo(contents, 0);
			return contents;
		}

		public override void Delete() {
			// NICHT TUN, da Spezialordner!
		}

		public override bool Exists {
			get { return true; }
		}

		public override string Name {
			get { return "My Computer"; }
		}
	}
}
