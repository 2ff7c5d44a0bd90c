// Stand-in for the Aga.Controls tree model node, written from this program's calls. It also
// carries the to-do data (status, dates, tags) that the program reads and writes on each node.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Aga.Controls.Tree
{
	public class Node
	{
		#region Private Fields
		private Node _parent;
		private NodeCollection _nodes;
		private string _text;
		private Image _image;
		private int _status;
		private DateTime _beginDate = DateTime.MinValue;
		private DateTime _dueDate = DateTime.MinValue;
		private string _tags = "";
		internal TreeModel _model;
		#endregion

		public Node()
			: this("")
		{ }

		public Node(string text)
		{
			_text = text;
			_nodes = new NodeCollection(this);
			Height = -1;
		}

		public Node(string text, int status)
			: this(text)
		{
			_status = status;
		}

		#region Tree
		/// <summary>
		/// Setting null detaches the node with its subtree; setting a node moves it to the end of
		/// that node's children.
		/// </summary>
		public Node Parent
		{
			get { return _parent; }
			set
			{
				if (value != null)
					value.Nodes.Add(this);
				else if (_parent != null)
					_parent.Nodes.Remove(this);
			}
		}

		public Collection<Node> Nodes
		{
			get { return _nodes; }
		}

		public int Index
		{
			get { return _parent == null ? -1 : _parent.Nodes.IndexOf(this); }
		}

		public Node NextNode
		{
			get
			{
				int i = Index;
				return (i < 0 || i + 1 >= _parent.Nodes.Count) ? null : _parent.Nodes[i + 1];
			}
		}

		/// <summary>
		/// True when the given node is a descendant of this one.
		/// </summary>
		public bool Contains(Node node)
		{
			for (Node n = node == null ? null : node._parent; n != null; n = n._parent)
				if (n == this)
					return true;
			return false;
		}

		/// <summary>
		/// The model root above this node, or null when the node is detached.
		/// </summary>
		internal TreeModel Model
		{
			get
			{
				Node n = this;
				while (n._parent != null)
					n = n._parent;
				return n._model;
			}
		}

		internal void NotifyChanged()
		{
			TreeModel model = Model;
			if (model != null)
				model.OnChanged();
		}
		#endregion

		#region Data
		public string Text
		{
			get { return _text; }
			set { _text = value; NotifyChanged(); }
		}

		public Image Image
		{
			get { return _image; }
			set { _image = value; NotifyChanged(); }
		}

		public int Status
		{
			get { return _status; }
			set { _status = value; NotifyChanged(); }
		}

		/// <summary>
		/// DateTime.MinValue means no date.
		/// </summary>
		public DateTime BeginDate
		{
			get { return _beginDate; }
			set { _beginDate = value; NotifyChanged(); }
		}

		public DateTime DueDate
		{
			get { return _dueDate; }
			set { _dueDate = value; NotifyChanged(); }
		}

		public DateTime CompletedDate { get; set; } = DateTime.MinValue;

		/// <summary>
		/// Tag names in the ",a,b," form, or "" for none.
		/// </summary>
		public string Tags
		{
			get { return _tags; }
			set { _tags = value ?? ""; NotifyChanged(); }
		}

		public string TagsDisplay
		{
			get { return _tags.Trim(',').Replace(",", ", "); }
		}

		public string BeginDateFormatted
		{
			get { return _beginDate == DateTime.MinValue ? "" : _beginDate.ToShortDateString(); }
		}

		public string DueDateFormatted
		{
			get { return _dueDate == DateTime.MinValue ? "" : _dueDate.ToShortDateString(); }
		}

		public bool Overdue
		{
			get { return _dueDate != DateTime.MinValue && _dueDate.Date < DateTime.Today; }
		}

		public bool Highlighted { get; set; }

		public bool Filtered { get; set; }

		/// <summary>
		/// Row height a new view row takes; -1 until set.
		/// </summary>
		public int Height { get; set; }
		#endregion

		/// <summary>
		/// Child list that keeps each child's Parent in step and tells the model of changes.
		/// </summary>
		private class NodeCollection : Collection<Node>
		{
			private Node _owner;

			public NodeCollection(Node owner)
			{
				_owner = owner;
			}

			/// <summary>
			/// A node already in this collection moves to the given place.
			/// </summary>
			protected override void InsertItem(int index, Node item)
			{
				if (item._parent == _owner && IndexOf(item) < index)
					index--;
				if (item._parent != null)
					item._parent.Nodes.Remove(item);
				item._parent = _owner;
				base.InsertItem(index, item);
				_owner.NotifyChanged();
			}

			protected override void RemoveItem(int index)
			{
				this[index]._parent = null;
				base.RemoveItem(index);
				_owner.NotifyChanged();
			}

			protected override void SetItem(int index, Node item)
			{
				RemoveItem(index);
				InsertItem(index, item);
			}

			protected override void ClearItems()
			{
				while (Count > 0)
					RemoveItem(Count - 1);
			}
		}
	}
}
