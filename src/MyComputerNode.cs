/*
 * The tree's top node, which adds a DriveNode for each drive among its MyComputerInfo contents and
 * ignores any other entries.
 */
using System;

namespace Midafen.Tmd
{	
	public class MyComputerNode : FileSystemNode
	{
		public MyComputerNode(System.IO.FileSystemInfo fsInfo, string text) : base(fsInfo, text)
		{
		
		}

		public override void GetSubnodes()
		{
			Nodes.Clear();

			MyComputerInfo computerInfo = (MyComputerInfo)fsInfo;
			object[] contents = computerInfo.GetContents();
			foreach(object content in contents)
			{
				if(content is DriveInfo)
				{
					DriveInfo driveInfo = (DriveInfo)content;
					// Drive types not listed below keep image 0.
					int imageIndex = 0;
					switch( driveInfo.Type )
					{
						case DriveType.Removable:
							imageIndex = 2;
							break;
						case DriveType.Fixed:
							imageIndex = 3;
							break;
						case DriveType.CDRom:
							imageIndex = 4;
							break;
					}

					DriveNode node = new DriveNode(driveInfo, driveInfo.Name, imageIndex, imageIndex);
					Nodes.Add( node );
				}
			}
		}
	}
}
