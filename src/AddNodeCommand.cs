using System;
using System.Collections.ObjectModel;
using Aga.Controls.Tree;

namespace Todo
{
	public class AddNodeCommand : Command
	{
		#region Private Variables
		/// <summary>
		/// Reference to the Todo List, for undo and redo purposes.
		/// </summary>
		private Todo _todo;

		/// <summary>
		/// The addedNodes, for purposes of undo and redo.
		/// </summary>
		private TreeNodeAdv[] _addedNodes;

		/// <summary>
		/// Indicates whether nodes have already been added.
		/// </summary>
		bool _done;

		/// <summary>
		/// The type of insertion: 0=default add, 1=sibling, 2=child
		/// </summary>
		private int _option;

		private Collection<TreeNodeAdv> _selectedNodes;
		#endregion

		/// <summary>
		/// Option 1 adds a sibling of each selected node, 2 a child; with nothing selected, or with
		/// option 0, a top-level action is added. The selection is copied now so redo uses the same
		/// targets.
		/// </summary>
		public AddNodeCommand(Todo todo, int option)
		{
			_option = option;
			_done = false;
			_todo = todo;

			_selectedNodes = new Collection<TreeNodeAdv>();

			foreach (TreeNodeAdv tn in todo.viewTree.SelectedNodes)
			{
				_selectedNodes.Add(tn);
			}
		}

		/// <summary>
		/// Goes through process of undoing any adds.
		/// </summary>
		public override void Undo()
		{
			// Undo and redo must alternate; calling either twice in a row throws.
			if (!_done)
				throw new Exception();

			_todo.viewTree.ScrollTo(_addedNodes[0]);

			foreach (TreeNodeAdv node in _addedNodes)
				((Node)node.Tag).Parent = null;

			_done = false;
		}

		/// <summary>
		/// Goes through process of redoing any adds. Do puts back the nodes that undo took away,
		/// so later commands that hold them still apply.
		/// </summary>
		public override void Redo()
		{
			if (_done)
				throw new Exception();

			Do();
		}

		public void Do()
		{
			if (_done)
				throw new Exception();

			_done = true;

			if (_selectedNodes.Count > 0 && _option != 0)
			{
				int i = 0;
				TreeNodeAdv[] undoneNodes = _addedNodes;
				_addedNodes = new TreeNodeAdv[_selectedNodes.Count];
				TreeNodeAdv tnaTemp = null;

				foreach (TreeNodeAdv tnAdv in _selectedNodes)
				{
					Node tn = (Node)tnAdv.Tag;
					Node tnNew = undoneNodes == null ? new Node(Todo.DEFAULT_NEW_ACTION_TEXT, (int)NodeStatus.NotYetStarted) : (Node)undoneNodes[i].Tag;
					_todo.SetImage(tnNew);

					switch (_option) 
					{
						case 1:
							// Sibling insertion needs the selected node to have a parent.
							tn.Parent.Nodes.Add(tnNew);
							break;
						case 2:
							tn.Nodes.Add(tnNew);
							break;
					}

					tnaTemp = _todo.viewTree.FindNodeByTag(tnNew);

					// Scrolling and starting an edit only make sense for a single new action; with
					// several, the selection is left alone.
					if(_selectedNodes.Count == 1)
					{
						_todo.viewTree.ScrollTo(tnaTemp);
					}

					_todo.SetHeight(tnNew, tnaTemp);
					tnAdv.Expand();
					tnaTemp.Expand();
					_addedNodes[i] = tnaTemp;
					i++;
				}

				if(_selectedNodes.Count == 1)
				{
					// Clears the selection one node at a time so only the new action is selected
					// before editing starts.
					while (_todo.viewTree.SelectedNodes.Count > 0)
					{
						_todo.viewTree.SelectedNodes[0].IsSelected = false;
					}

					tnaTemp.IsSelected = true;
					// Editing opens on the new action's label straight away.
					_todo._nodeTextBox.BeginEdit();
				}
			}
			else
			{
				Node tn = _addedNodes == null ? new Node(Todo.DEFAULT_NEW_ACTION_TEXT, (int)NodeStatus.NotYetStarted) : (Node)_addedNodes[0].Tag;
				_todo.SetImage(tn);
				_todo._model.Nodes.Add(tn);

				TreeNodeAdv tnAdv = _todo.viewTree.FindNodeByTag(tn);
				_todo.SetHeight(tn, tnAdv);
				while (_todo.viewTree.SelectedNodes.Count > 0)
				{
					_todo.viewTree.SelectedNodes[0].IsSelected = false;
				}

				tnAdv.IsSelected = true;
				_todo.viewTree.ScrollTo(tnAdv);
				_todo._nodeTextBox.BeginEdit();

				_addedNodes = new TreeNodeAdv[1];
				_addedNodes[0] = tnAdv;
			}
		}
	}
}
