/*
 * Records a start-date or due-date change on one or more actions so it can be undone and redone.
 * The constructor takes the nodes, their old dates in the same order, and one new date. Undo
 * restores each node's own old date and Redo gives every node the new one. Both first expand and
 * scroll to the first node, so an empty array throws at _nodes[0].
 */
using System;
using Aga.Controls.Tree;

namespace Todo
{
	public class EditDateCommand : Command
	{
		#region Private Fields
		private TreeNodeAdv[] _nodes;
		private DateTime[] _oldDates;
		private DateTime _newDate;
		private bool _isBeginDate;
		private Todo _todo;
		#endregion

		#region Constructor
		public EditDateCommand(Todo todo, TreeNodeAdv[] nodes, DateTime[] oldDates, DateTime newDate, bool isBeginDate)
		{
			_todo = todo;
			_nodes = nodes;
			_oldDates = oldDates;
			_newDate = newDate;
			_isBeginDate = isBeginDate;
		}
		#endregion

		public TreeNodeAdv[] Nodes
		{
			get
			{
				return _nodes;
			}
		}

		/// <summary>
		/// True for the start date, false for the due date.
		/// </summary>
		public bool IsBeginDate
		{
			get
			{
				return _isBeginDate;
			}
		}

		public override void Undo()
		{
			_nodes[0].ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_nodes[0].Tag));

			for (int i = 0; i < _nodes.Length; i++)
			{
				SetDate((Node)_nodes[i].Tag, _oldDates[i]);
			}
		}

		public override void Redo()
		{
			_nodes[0].ExpandParents();
			_todo.viewTree.ScrollTo(_todo.viewTree.FindNodeByTag(_nodes[0].Tag));

			foreach (TreeNodeAdv node in _nodes)
			{
				SetDate((Node)node.Tag, _newDate);
			}
		}

		private void SetDate(Node node, DateTime date)
		{
			if (_isBeginDate)
				node.BeginDate = date;
			else
				node.DueDate = date;
		}
	}
}
