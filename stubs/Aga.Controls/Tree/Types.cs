// Stand-in for the small Aga.Controls tree-view types (columns, enums, event arguments, tool
// tips), written from this program's calls.
using System;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
	public enum VerticalAlignment { Top, Bottom, Center }

	public enum NodePosition { Inside, Before, After }

	public enum TreeSelectionMode { Single, Multi }

	public enum GridLineStyle { None, Horizontal }

	public class TreeColumn
	{
		private int _width = 50;
		internal TreeViewAdv _owner;

		public string Header { get; set; }

		public SortOrder SortOrder { get; set; }

		public string TooltipText { get; set; }

		/// <summary>
		/// A change lays the view out again.
		/// </summary>
		public int Width
		{
			get { return _width; }
			set
			{
				_width = value;
				if (_owner != null)
					_owner.OnViewChanged();
			}
		}
	}

	public class DropPosition
	{
		public TreeNodeAdv Node { get; set; }

		public NodePosition Position { get; set; }
	}

	public class TreeNodeAdvMouseEventArgs : MouseEventArgs
	{
		public TreeNodeAdvMouseEventArgs(MouseEventArgs e, TreeNodeAdv node)
			: base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			Node = node;
		}

		public TreeNodeAdv Node { get; private set; }
	}

	public class LabelChangedEventArgs : EventArgs
	{
		public LabelChangedEventArgs(TreeNodeAdv node, string oldLabel, string newLabel)
		{
			Node = node;
			OldLabel = oldLabel;
			NewLabel = newLabel;
		}

		public TreeNodeAdv Node { get; private set; }

		public string OldLabel { get; private set; }

		public string NewLabel { get; private set; }
	}

	public interface IToolTipProvider
	{
		string GetToolTip(TreeNodeAdv node, NodeControl nodeControl);
	}

	/// <summary>
	/// Gives the text the control shows for the node.
	/// </summary>
	public class NodeToolTip : IToolTipProvider
	{
		public string GetToolTip(TreeNodeAdv node, NodeControl nodeControl)
		{
			return Convert.ToString(nodeControl.GetValue(node));
		}
	}
}
