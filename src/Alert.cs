using System;
using Aga.Controls.Tree;

namespace Todo
{
	/// <summary>
	/// One action that needs attention, and why: overdue, due today or starting today.
	/// </summary>
	public class Alert
	{
		#region Private Fields
		private TreeNodeAdv _node;
		private string _reason;
		#endregion

		public Alert(TreeNodeAdv node)
		{
			_node = node;
			Node n = (Node)node.Tag;

			if (n.Overdue)
				_reason = "Overdue, due " + n.DueDateFormatted;
			else if (n.DueDate != DateTime.MinValue && n.DueDate.Date == DateTime.Today)
				_reason = "Due today, " + n.DueDateFormatted;
			else
				_reason = "Starts today, " + n.BeginDateFormatted;
		}

		public TreeNodeAdv Node
		{
			get
			{
				return _node;
			}
		}

		public string Reason
		{
			get
			{
				return _reason;
			}
		}
	}
}
