/*
 * Records a filter change so that undo and redo can replay it, and then calls Refilter on the
 * list.
 */
using System;
using System.Windows.Forms;

namespace Todo
{
	public class FilterCommand : Command
	{
		#region Private Fields
		private Todo _todo;
		private object _actor;
		private object _newValue;
		private object _oldValue;
		private FilterType _type;
		#endregion

		#region Constructor
		public FilterCommand(Todo todo, object actor, object newValue, object oldValue, FilterType type)
		{
			_todo = todo;
			_actor = actor;
			_newValue = newValue;
			_oldValue = oldValue;
			_type = type;
		}
		#endregion

		public enum FilterType { Find, Tag, Date, Action };

		public override void Redo()
		{
			// Only Tag filters restore any state here: the actor is treated as a toolbar button
			// whose Checked flag takes the old or new value. The other types just refilter.
			switch (_type)
			{
				case FilterType.Tag:
					((ToolStripButton)_actor).Checked = (bool)_newValue;
					break;
			}

			_todo.Refilter(false);
		}

		public override void Undo()
		{
			switch (_type)
			{
				case FilterType.Tag:
					((ToolStripButton)_actor).Checked = (bool)_oldValue;
					break;
			}

			_todo.Refilter(false);
		}
	}
}
