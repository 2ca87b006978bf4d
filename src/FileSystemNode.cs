/*
 * Base for the folder tree's nodes. Each node keeps the FileSystemInfo it shows, and subclasses
 * fill in their children only when GetSubnodes is called.
 */
using System.IO;
using System.Windows.Forms;

namespace Midafen.Tmd
{
	public abstract class FileSystemNode : TreeNode
	{
		protected FileSystemInfo fsInfo;

		public FileSystemNode(FileSystemInfo fsInfo, string text) : base(text)
		{
			this.fsInfo = fsInfo;
		}

		public FileSystemNode(FileSystemInfo fsInfo, string text, int imageIndex, int selectedImageIndex) : base(text, imageIndex, selectedImageIndex)
		{
			this.fsInfo = fsInfo;
		}

		public FileSystemInfo FSInfo
		{
			get{ return fsInfo; }
		}

		public abstract void GetSubnodes();
	}
}
