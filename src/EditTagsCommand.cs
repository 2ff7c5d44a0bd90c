/*
 * Holds the old and new tag strings for several nodes, matched by position, and applies one set or
 * the other on undo and redo.
 */
using System;
using Aga.Controls.Tree;

namespace Todo
{
	public class EditTagsCommand : Command
	{
		#region Private Fields
		private TreeNodeAdv[] _nodes;
		private string[] _previousTags;
		private string[] _newTags;
		private Todo _todo;
		#endregion

		#region constructor
		public EditTagsCommand(Todo todo, TreeNodeAdv[] nodes, string[] previousTags, string[] newTags)
		{
			// The three arrays must have the same length, because index i in each refers to the
			// same node; otherwise construction throws.
			if ((nodes.Length != previousTags.Length) || (nodes.Length != newTags.Length))
				throw(new Exception());

			_nodes = nodes;
			_previousTags = previousTags;
			_newTags = newTags;
			_todo = todo;
		}
		#endregion

		public override void Undo()
		{
			// Only the first node is brought into view.
			_nodes[0].ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_nodes[0].Tag));

			for(int i=0; i<_nodes.Length; i++)
			{
				((Node)_nodes[i].Tag).Tags = _previousTags[i];
			}
		}

		public override void Redo()
		{
			_nodes[0].ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_nodes[0].Tag));

			for(int i=0; i<_nodes.Length; i++)
			{
				((Node)_nodes[i].Tag).Tags = _newTags[i];
			}
		}
	}
}
