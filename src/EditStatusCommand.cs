/*
 * Records a status change on one or more actions for undo and redo: the nodes, their old statuses
 * at the same indexes, and one new status. Both directions first reveal the first node, so an
 * empty array throws there. Each status is then applied through SetStatus, which also sets or
 * clears the completed date.
 */
using System;
using Aga.Controls.Tree;

namespace Todo
{
	public class EditStatusCommand : Command
	{
		#region Private Fields
		private TreeNodeAdv[] _nodes;
		private int[] _oldStatuses;
		private int _newStatus;
		private Todo _todo;
		#endregion

		#region Constructor
		public EditStatusCommand(Todo todo, TreeNodeAdv[] nodes, int[] oldStatuses, int newStatus)
		{
			_todo = todo;
			_nodes = nodes;
			_oldStatuses = oldStatuses;
			_newStatus = newStatus;
		}
		#endregion

		public TreeNodeAdv[] Nodes
		{
			get
			{
				return _nodes;
			}
		}

		public override void Undo()
		{
			_nodes[0].ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_nodes[0].Tag));

			for (int i = 0; i < _nodes.Length; i++)
			{
				SetStatus((Node)_nodes[i].Tag, _oldStatuses[i]);
			}
		}

		public override void Redo()
		{
			_nodes[0].ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_nodes[0].Tag));

			foreach (TreeNodeAdv node in _nodes)
			{
				SetStatus((Node)node.Tag, _newStatus);
			}
		}

		/// <summary>
		/// Done stamps today as the completed date; any other status clears it.
		/// </summary>
		private void SetStatus(Node node, int status)
		{
			node.Status = status;
			// Only statuses are recorded, so undoing back to Done stamps today, not the completed
			// date the action had before.
			if (status == (int)NodeStatus.Completed)
				node.CompletedDate = DateTime.Today;
			else
				node.CompletedDate = DateTime.MinValue;
		}
	}
}
