// Stand-in for the Windows Script Host runtime library (IWshRuntimeLibrary), a COM library that
// is not to be had here: only the members the program calls, built on System.IO.DriveInfo.
using System.Collections;

namespace IWshRuntimeLibrary
{
	public class FileSystemObjectClass
	{
		public Drives Drives
		{
			get{ return new Drives(); }
		}
	}

	/// <summary>
	/// The machine's file-system roots: "C:\" and the like on Windows, "/" alone on Linux, not
	/// every mount point.
	/// </summary>
	public class Drives : IEnumerable
	{
		private ArrayList drives = new ArrayList();

		public Drives()
		{
			foreach(System.IO.DriveInfo info in System.IO.DriveInfo.GetDrives())
			{
				if( info.Name == System.IO.Path.GetPathRoot(info.Name) )
				{
					drives.Add( new DriveClass(info) );
				}
			}
		}

		public int Count
		{
			get{ return drives.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return drives.GetEnumerator();
		}
	}

	public class DriveClass
	{
		private System.IO.DriveInfo info;

		public DriveClass(System.IO.DriveInfo info)
		{
			this.info = info;
		}

		/// <summary>
		/// The root without its trailing separator: "C:" for "C:\", "" for "/".
		/// </summary>
		public string Path
		{
			get{ return info.Name.TrimEnd(System.IO.Path.DirectorySeparatorChar); }
		}

		public Midafen.Tmd.DriveType DriveType
		{
			get
			{
				switch(info.DriveType)
				{
					case System.IO.DriveType.Network:
						return Midafen.Tmd.DriveType.Remote;
					case System.IO.DriveType.Removable:
						return Midafen.Tmd.DriveType.Removable;
					case System.IO.DriveType.Fixed:
						return Midafen.Tmd.DriveType.Fixed;
					case System.IO.DriveType.Ram:
						return Midafen.Tmd.DriveType.RamDisk;
					case System.IO.DriveType.CDRom:
						return Midafen.Tmd.DriveType.CDRom;
					default:
						return Midafen.Tmd.DriveType.UnkownType;
				}
			}
		}

		public bool IsReady
		{
			get{ return info.IsReady; }
		}
	}
}
