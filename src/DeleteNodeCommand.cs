using System;
using Aga.Controls.Tree;

namespace Todo
{
	/// <summary>
	/// Used to take care of deletions. Just provide a list of nodes to delete, 
	/// or have it calculate on the fly. The latter option will not work correctly
	/// if called twice in a row without the tree view being refreshed with the
	/// current status. The first option is preferred for future performance improvements.
	/// </summary>
	public class DeleteNodeCommand : Command
	{
		#region Private Fields
		/// <summary>
		/// The nodes being deleted.
		/// </summary>
		private TreeNodeAdv[] _deletedNodes;

		/// <summary>
		/// The parents of the nodes being deleted; for undo purposes.
		/// </summary>
		private TreeNodeAdv[] _deletedNodeParents;

		/// <summary>
		/// The indicies of each node so that when they are inserted they retain their correct place.
		/// </summary>
		private int[] _indexs;

		/// <summary>
		/// A reference to the todo list.
		/// </summary>
		private Todo _todo;
		#endregion

		public DeleteNodeCommand(Todo todo)
			: this(todo, null, true)
		{ }

		public DeleteNodeCommand(Todo todo, TreeNodeAdv[] deletedNodes)
			: this(todo, deletedNodes, false)
		{ }

		/// <summary>
		/// Captures each node with its parent and index at creation, so undo restores it to the
		/// same place.
		/// </summary>
		private DeleteNodeCommand(Todo todo, TreeNodeAdv[] deletedNodes, bool useSelectedNodes)
		{
			_todo = todo;

			if (useSelectedNodes)
			{
				_deletedNodes = new TreeNodeAdv[todo.viewTree.SelectedNodes.Count];
				_deletedNodeParents = new TreeNodeAdv[todo.viewTree.SelectedNodes.Count];
				_indexs = new int[todo.viewTree.SelectedNodes.Count];

				for (int i = 0; i < todo.viewTree.SelectedNodes.Count; i++)
				{
					_deletedNodes[i] = todo.viewTree.SelectedNodes[i];
					_deletedNodeParents[i] = todo.viewTree.SelectedNodes[i].Parent;
					_indexs[i] = todo.viewTree.SelectedNodes[i].Index;
				}
			}
			else
			{
				_deletedNodes = new TreeNodeAdv[deletedNodes.Length];
				_deletedNodeParents = new TreeNodeAdv[deletedNodes.Length];
				_indexs = new int[deletedNodes.Length];

				for(int i=0; i<deletedNodes.Length; i++)
				{
					_deletedNodes[i] = deletedNodes[i];
					_deletedNodeParents[i] = deletedNodes[i].Parent;
					_indexs[i] = deletedNodes[i].Index;
				}
			}
		}

		public override void Redo()
		{
			// Expands the first parent and scrolls before detaching, so the removed spot stays in
			// view; assumes at least one node.
			_deletedNodeParents[0].ExpandThisAndParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_deletedNodes[0].Tag));

			// Setting Parent to null detaches a node from the model, taking its subtree with it.
			foreach (TreeNodeAdv tA in _deletedNodes)
				((Node)tA.Tag).Parent = null;
		}

        /// <summary>
        /// Inserts the deletedNodes into the todo list.
        /// Expands the parents and scrolls to deleted nodes.
        /// </summary>
        public override void Undo()
        {
            // Indexes were taken before any removal, so siblings are reinserted from the lowest
            // index up, whatever order they were selected in; each then lands at its old index.
            int[] order = new int[_indexs.Length];
            for (int j = 0; j < order.Length; j++)
                order[j] = j;
            Array.Sort((int[])_indexs.Clone(), order);

            foreach (int i in order)
            {
                // A parent with no tag is the root, whose children live in the model's top-level
                // list.
                if (_deletedNodeParents[i].Tag == null)
                    _todo._model.Nodes.Insert(_indexs[i], (Node)_deletedNodes[i].Tag);
                else
                    ((Node)_deletedNodeParents[i].Tag).Nodes.Insert(_indexs[i], (Node)_deletedNodes[i].Tag);
            }

            _deletedNodeParents[0].ExpandThisAndParents();
            _todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_deletedNodes[0].Tag));
        }
	}
}
