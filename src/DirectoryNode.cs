/*
 * A tree node for a folder that, when asked, fills its children with one node per subfolder. It
 * does nothing for folders with the System attribute, and a folder that cannot be listed ends up
 * with no children.
 */
using System.IO;

namespace Midafen.Tmd
{	
	public class DirectoryNode : FileSystemNode
	{
		public DirectoryNode(FileSystemInfo fsInfo, string text) : base(fsInfo, text)
		{
		
		}

		public override void GetSubnodes()
		{
			if( (fsInfo.Attributes & FileAttributes.System) != FileAttributes.System )
			{
				Nodes.Clear();

				try
				{
					string[] dirs = Directory.GetDirectories( fsInfo.FullName );
					foreach(string dir in dirs)
					{
						DirectoryInfo dirInfo = new DirectoryInfo(dir);
						DirectoryNode node = new DirectoryNode(dirInfo, dirInfo.Name);
						Nodes.Add( node );
					}
				}
				catch
				{
				}
			}
		}
	}
}
