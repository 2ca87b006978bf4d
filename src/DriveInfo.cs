/*
 * Presents a drive from the Windows Script Host runtime library as a FileSystemInfo, so drive
 * nodes can share the file system node base. It keeps the drive's path, type and readiness, and
 * its full name is the path with a backslash added.
 */
using System;
using System.IO;

namespace Midafen.Tmd
{	
	//-- wrapper for IWshRuntimeLibrary.DriveClass --//
	public class DriveInfo : FileSystemInfo
	{
		private string name;
		private DirectoryInfo dirInf;
		private IWshRuntimeLibrary.DriveClass drive;
		private DriveType type;

		public DriveInfo( IWshRuntimeLibrary.DriveClass drive )
		{
			name = drive.Path;
			dirInf = new DirectoryInfo( name + @"\" );
			this.drive = drive;
			type = drive.DriveType;
		}

		public override string FullName
		{
			get{ return dirInf.FullName; }
		}
		
		public override void Delete()
		{
			
		}

		public override bool Exists
		{
			get{ return false; }
		}

		public override string Name
		{
			get{ return name; }
		}

		public DriveType Type
		{
			get{ return type; }
		}
		
		public bool IsReady
		{
			get{ return drive.IsReady; }
		}
	}
}
