/*
 * Mirrors the Windows shell's file info structure for interop; both strings are marshalled inline
 * as fixed buffers of 260 and 80 characters.
 */
using System;
using System.Runtime.InteropServices;

namespace Midafen.Tmd {
	public struct SHFILEINFO {
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szDisplayName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	};
}
