/*
 * A tree node for a drive that lists the drive's top-level folders as DirectoryNodes when asked,
 * but only if the drive is ready. Its fsInfo must be a DriveInfo, and a listing error leaves it
 * with no children.
 */
namespace Midafen.Tmd
{	
	public class DriveNode : FileSystemNode
	{
		public DriveNode(System.IO.FileSystemInfo fsInfo, string text, int index, int selectedIndex) : base(fsInfo, text, index, selectedIndex)
		{
		
		}

		public override void GetSubnodes()
		{
			Nodes.Clear();

			DriveInfo info = (DriveInfo)fsInfo;
			if( info.IsReady )
			{
				try
				{
					string[] dirs = System.IO.Directory.GetDirectories( info.FullName );
					foreach(string dir in dirs)
					{
						System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(dir);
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
