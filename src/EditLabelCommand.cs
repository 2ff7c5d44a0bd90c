/*
 * Records a node's label text before and after an edit so that undo and redo can restore either
 * one. Each of them first expands the node's ancestors and scrolls to it, then sets the text on
 * the Node held in its Tag.
 */
using Aga.Controls.Tree;

namespace Todo
{
	public class EditLabelCommand : Command
	{
		#region Private Fields
		private TreeNodeAdv _node;
		private string _previousText;
		private string _currentText;
		private Todo _todo;
		#endregion

		#region Constructor
		public EditLabelCommand(Todo todo, TreeNodeAdv node, string previousText, string currentText)
		{
			_todo = todo;
			_node = node;
			_previousText = previousText;
			_currentText = currentText;
		}
		#endregion

		public override void Redo()
		{
			_node.ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_node.Tag));
			((Node)_node.Tag).Text = _currentText;
		}

		public override void Undo()
		{
			_node.ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_node.Tag));
			((Node)_node.Tag).Text = _previousText;
		}
	}
}
