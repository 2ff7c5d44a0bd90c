// Stand-in for the Aga.Controls view node, written from this program's calls. Each model node
// keeps one view node for the life of the view, so view nodes held by undo commands stay valid.
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
	public class TreeNodeAdv
	{
		#region Private Fields
		private TreeViewAdv _tree;
		private Node _node;
		private bool _isExpanded;
		private bool _isSelected;
		private int _height;
		#endregion

		internal TreeNodeAdv(TreeViewAdv tree, Node node, int height)
		{
			_tree = tree;
			_node = node;
			_height = height;
		}

		internal Node Node
		{
			get { return _node; }
		}

		private bool IsRoot
		{
			get { return _node._model != null; }
		}

		/// <summary>
		/// The model node shown by this row; null for the root.
		/// </summary>
		public object Tag
		{
			get { return IsRoot ? null : _node; }
		}

		public TreeNodeAdv Parent
		{
			get { return _node.Parent == null ? null : _tree.GetViewNode(_node.Parent); }
		}

		public int Index
		{
			get { return _node.Index; }
		}

		public ReadOnlyCollection<TreeNodeAdv> Children
		{
			get
			{
				TreeNodeAdv[] children = new TreeNodeAdv[_node.Nodes.Count];
				for (int i = 0; i < children.Length; i++)
					children[i] = _tree.GetViewNode(_node.Nodes[i]);
				return new ReadOnlyCollection<TreeNodeAdv>(children);
			}
		}

		/// <summary>
		/// 0 for the root, 1 for top-level rows.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 0;
				for (Node n = _node.Parent; n != null; n = n.Parent)
					level++;
				return level;
			}
		}

		public bool IsExpanded
		{
			get { return _isExpanded || IsRoot; }
			set { _isExpanded = value; _tree.OnViewChanged(); }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set { _isSelected = value; _tree.OnViewChanged(); }
		}

		public int Height
		{
			get { return _height; }
			set { _height = value; _tree.OnViewChanged(); }
		}

		public void Expand()
		{
			IsExpanded = true;
		}

		public void ExpandParents()
		{
			for (TreeNodeAdv n = Parent; n != null; n = n.Parent)
				n.IsExpanded = true;
		}

		public void ExpandThisAndParents()
		{
			IsExpanded = true;
			ExpandParents();
		}
	}
}
