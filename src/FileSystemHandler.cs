/*
 * Static helpers for the folder tree. One lists the drives through the Windows Script Host file
 * system object; the other reduces a path to its folder with a trailing separator.
 */
using System;
using System.IO;

namespace Midafen.Tmd
{	
	public class FileSystemHandler
	{
		public static DriveInfo[] GetDriveInfos()
		{
			DriveInfo[] result;
			IWshRuntimeLibrary.FileSystemObjectClass fso = new IWshRuntimeLibrary.FileSystemObjectClass();
			IWshRuntimeLibrary.Drives drives = fso.Drives;

			result = new DriveInfo[ drives.Count ];
			int count = 0;
			foreach(IWshRuntimeLibrary.DriveClass drive in drives)
			{
				result[ count++ ] = new DriveInfo( drive );
			}

			return result;
		}

		public static string GetDirectoryName(string path)
		{
			// Roots and existing folders are kept; anything else, such as a file or a missing
			// path, is cut back to its parent.
			if( path != Path.GetPathRoot(path) && !Directory.Exists(path) )
			{
				path = Path.GetDirectoryName(path);
			}
			
			// The result always has exactly one trailing separator: a missing "C:\dir\file.txt"
			// gives "C:\dir\".
			path = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			
			return path;
		}
	}
}
