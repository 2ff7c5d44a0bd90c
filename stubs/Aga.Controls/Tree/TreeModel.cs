// Stand-in for the Aga.Controls tree model, written from this program's calls.
using System;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
	/// <summary>
	/// Holds the top-level nodes as children of a hidden root node whose Parent is null.
	/// </summary>
	public class TreeModel
	{
		private Node _root;

		public TreeModel()
		{
			_root = new Node();
			_root._model = this;
		}

		public Collection<Node> Nodes
		{
			get { return _root.Nodes; }
		}

		internal Node Root
		{
			get { return _root; }
		}

		/// <summary>
		/// Raised after any node under the root is added, removed or edited.
		/// </summary>
		internal event EventHandler Changed;

		internal void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
