#region Using directives

using System;
using System.Windows.Forms;

#endregion

namespace Midafen.Tmd
{
	/// <summary>
	/// A class that represents a TreeView of directories.
	/// </summary>
	public class FolderView : System.Windows.Forms.TreeView, IShellUser
	{
		private bool isNodeSelected = false;
		private Shell shell;
		private System.Windows.Forms.TreeNode rightClickedNode;
		
		/// <summary>
		/// Expands this <see cref="FolderView"/> to directory specified by
		/// <paramref name="path"/>.
		/// </summary>
		/// <param name="path">the path to expand this FolderView to</param>
		public void ExpandDir(string path)
		{
			System.Windows.Forms.TreeNodeCollection nodes = this.Nodes;
			System.Windows.Forms.TreeNode selected = null;
			
			this.BeginUpdate();
			// Each path segment is matched against one tree level. Segments with no matching node
			// are skipped, and selected stays at the deepest match.
			string[] dirs = path.Split(System.IO.Path.DirectorySeparatorChar);
			foreach(string dir in dirs)
			{
				foreach(FileSystemNode node in nodes)
				{
					// Names are compared case-insensitively, as Windows paths are.
					if(node.FSInfo.Name.ToLower() == dir.ToLower())
					{
						selected = node;
						if(!node.IsExpanded) node.Expand();
						nodes = node.Nodes;
						break;
					}
				}				
			}

			// If no segment matches, selected is null and the tree selection is cleared.
			this.SelectedNode = selected;
			this.EndUpdate();
		}
		
		public Shell Shell
		{
			set
			{
				// The handler is detached from the previous shell so that a reassigned shell no
				// longer drives this view.
				if(shell != null) shell.DirectoryChange
					-= new PathHandler(this.shell_DirectoryChange);
				shell = value;
				shell.DirectoryChange += new PathHandler(this.shell_DirectoryChange);
			}
		}
		
        public bool IsNodeSelected
        {
        	get{return isNodeSelected;}
        	set{isNodeSelected = value;}
        }
        
		public System.Windows.Forms.TreeNode RightClickedNode
		{
			get{return this.rightClickedNode;}
		}
		
		/// <summary>
		/// Creates and initializes the subnodes of a <see cref="FileSystemNode"/>
		/// representing the local drives.
		/// </summary>
		public void GetDriveNodes()
		{
			MyComputerInfo mcInfo = new MyComputerInfo();
			MyComputerNode mcNode = new MyComputerNode(mcInfo,mcInfo.Name);
			mcNode.GetSubnodes();

			FileSystemNode[] drives = new FileSystemNode[mcNode.Nodes.Count];
			mcNode.Nodes.CopyTo(drives,0);
			foreach(FileSystemNode drive in drives)
			{		
				// don't retrieve subnodes of unreadable drives, e.g. removable media
				if(drive.FSInfo is DriveInfo)
				{
					DriveInfo dInfo = (DriveInfo)drive.FSInfo;
					if(dInfo.Type != DriveType.Removable)
					{
						drive.GetSubnodes();
					}
				}
				else
				{
					drive.GetSubnodes();
				}
			}

			this.Nodes.AddRange(drives);
		}

		/// <summary>
		/// Overrides method BeforeExpand.
		/// </summary>
		/// <param name="e">the EventHandler</param>
		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			base.OnBeforeExpand(e);
			FileSystemNode node = (FileSystemNode)e.Node;
			node.GetSubnodes();
			// Grandchildren are loaded as well, likely so that child nodes can show whether they
			// have subfolders.
			foreach(FileSystemNode innerNode in node.Nodes)
			{
				innerNode.GetSubnodes();
			}
		}

		/// <summary>
		/// Overrides method AfterSelect.
		/// </summary>
		/// <param name="e">the EventHandler</param>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			// Only user selections change the directory. Selections made by ExpandDir come back
			// through shell_DirectoryChange and would otherwise loop.
			if(e.Action == TreeViewAction.ByMouse)
			{
				this.isNodeSelected = true;
				FileSystemNode node = (FileSystemNode)e.Node;
				shell.ChangeDirectory(node.FSInfo.FullName);
			}
		}
		
		/// <summary>
		/// Overrides method OnMouseDown.
		/// </summary>
		/// <param name="e">the EventHandler</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if(e.Button == MouseButtons.Right) //Right-mouse click
			{
				this.rightClickedNode = this.GetNodeAt(e.X,e.Y);
			}
		}
		
		/// <summary>
		/// Overrides method OnKeyDown.
		/// </summary>
		/// <param name="e">the EventHandler</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if(e.KeyCode == Keys.Return && this.SelectedNode != null) //Key Return
			{
				this.isNodeSelected = true;
				FileSystemNode node = (FileSystemNode)this.SelectedNode;
				shell.ChangeDirectory(node.FSInfo.FullName);
			}
		}
		
		private void shell_DirectoryChange(object sender, PathEventArgs e)
		{
			this.ExpandDir(e.Path);
		}
	}
}
