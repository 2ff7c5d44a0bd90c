/*
 * Moves nodes between parents in the model and can reverse the move. The lists are matched by
 * position, so entry i of the old parents, old indexes and new indexes belongs to node i.
 */
using System.Collections;
using System.Windows.Forms;
using Aga.Controls.Tree;

namespace Todo
{
	public class MoveCommand : Command
	{
		#region Private Fields
		private Todo _todo;
		private TreeNodeAdv _newParent;

		ArrayList _oldParents;
		ArrayList _oldIndexes;
		ArrayList _newIndexes;
		ArrayList _nodes;
		#endregion

		#region constructor
		public MoveCommand(Todo todo, ArrayList nodes, TreeNodeAdv newParent, ArrayList oldParents, ArrayList oldIndexes, ArrayList newIndexes)
		{
			_todo = todo;
			_newParent = newParent;
			_oldParents = oldParents;
			_oldIndexes = oldIndexes;
			_newIndexes = newIndexes;
			_nodes = nodes;
		}
		#endregion

		public override void Redo()
		{
			int i = 0;
			Node parent = (Node)_newParent.Tag;

			foreach (TreeNodeAdv tn in _nodes)
			{
				Node node = (Node)tn.Tag;
				// Setting Parent to null detaches the node before it is inserted at its target
				// index.
				node.Parent = null;

				// A null Tag on the parent stands for the tree root, so the node goes into the
				// model's top-level list.
				if (parent == null)
					_todo._model.Nodes.Insert((int)_newIndexes[i], node);
				else
					parent.Nodes.Insert((int)_newIndexes[i], node);

				// The row height is recalculated after each insert.
				_todo.SetHeight(node, tn);
				i++;
			}

			((TreeNodeAdv)_nodes[0]).ExpandParents();
            _todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(((TreeNodeAdv)_nodes[0]).Tag));
		}

		public override void Undo()
		{
			int i = 0;

			foreach (TreeNodeAdv tn in _nodes)
			{
				Node node = (Node)tn.Tag;
				node.Parent = null;
				Node parent = (Node)((TreeNodeAdv)_oldParents[i]).Tag;

				if (parent == null)
					_todo._model.Nodes.Insert((int)_oldIndexes[i], node);
				else
					parent.Nodes.Insert((int)_oldIndexes[i], node);

				_todo.SetHeight(node, tn);
				i++;
			}

			((TreeNodeAdv)_nodes[0]).ExpandParents();
            _todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(((TreeNodeAdv)_nodes[0]).Tag));
		}
	}
}
