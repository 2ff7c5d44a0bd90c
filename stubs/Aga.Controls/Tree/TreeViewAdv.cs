// Stand-in for the Aga.Controls tree view with columns, written from this program's calls: it
// draws the model's rows, selects, expands, scrolls, edits and drags them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
	/// <summary>
	/// Unlike the Aga.Controls view, this stub handles no keyboard navigation and no horizontal
	/// scrolling. It also offers no column resizing with the mouse, and it draws no lines between
	/// rows even when ShowLines is set.
	/// </summary>
	public class TreeViewAdv : Control
	{
		#region Private Fields
		private const int Indent = 16;
		private TreeModel _model;
		private TreeNodeAdv _root;
		private Dictionary<Node, TreeNodeAdv> _viewNodes = new Dictionary<Node, TreeNodeAdv>();
		private Collection<TreeColumn> _columns;
		private Collection<NodeControl> _nodeControls;
		private VScrollBar _scrollBar;
		private ToolTip _toolTip;
		private string _toolTipText;
		private int _updateCount;
		private TreeNodeAdv _anchor;
		private TreeNodeAdv _mouseDownNode;
		private Point _mouseDownPoint;
		private DropPosition _dropPosition = new DropPosition();
		private bool _dragOver;
		#endregion

		public TreeViewAdv()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			_columns = new OwnedCollection<TreeColumn>(delegate(TreeColumn c) { c._owner = this; });
			_nodeControls = new OwnedCollection<NodeControl>(delegate(NodeControl c) { c.Parent = this; });
			_scrollBar = new VScrollBar();
			_scrollBar.Dock = DockStyle.Right;
			_scrollBar.Visible = false;
			_scrollBar.ValueChanged += delegate { Invalidate(); };
			Controls.Add(_scrollBar);
			_toolTip = new ToolTip();
			RowHeight = 16;
		}

		#region Properties
		public TreeModel Model
		{
			get { return _model; }
			set
			{
				if (_model != null)
					_model.Changed -= new EventHandler(_model_Changed);
				_model = value;
				_viewNodes.Clear();
				_root = null;
				if (_model != null)
				{
					_model.Changed += new EventHandler(_model_Changed);
					_root = new TreeNodeAdv(this, _model.Root, 0);
				}
				OnViewChanged();
			}
		}

		public TreeNodeAdv Root
		{
			get { return _root; }
		}

		public Collection<TreeColumn> Columns
		{
			get { return _columns; }
		}

		public Collection<NodeControl> NodeControls
		{
			get { return _nodeControls; }
		}

		/// <summary>
		/// Every node below the root in tree order, collapsed or not.
		/// </summary>
		public IEnumerable<TreeNodeAdv> AllNodes
		{
			get
			{
				if (_root == null)
					yield break;
				Stack<TreeNodeAdv> stack = new Stack<TreeNodeAdv>();
				PushChildren(stack, _root);
				while (stack.Count > 0)
				{
					TreeNodeAdv node = stack.Pop();
					yield return node;
					PushChildren(stack, node);
				}
			}
		}

		private static void PushChildren(Stack<TreeNodeAdv> stack, TreeNodeAdv node)
		{
			ReadOnlyCollection<TreeNodeAdv> children = node.Children;
			for (int i = children.Count - 1; i >= 0; i--)
				stack.Push(children[i]);
		}

		/// <summary>
		/// The selected nodes still in the model, in tree order.
		/// </summary>
		public ReadOnlyCollection<TreeNodeAdv> SelectedNodes
		{
			get
			{
				List<TreeNodeAdv> selected = new List<TreeNodeAdv>();
				foreach (TreeNodeAdv node in AllNodes)
					if (node.IsSelected)
						selected.Add(node);
				return selected.AsReadOnly();
			}
		}

		public TreeNodeAdv SelectedNode
		{
			get
			{
				ReadOnlyCollection<TreeNodeAdv> selected = SelectedNodes;
				return selected.Count > 0 ? selected[0] : null;
			}
			set
			{
				// Nothing in this stub raises a SelectionChanged event. Aga.Controls raises one
				// when the selection changes.
				foreach (TreeNodeAdv node in _viewNodes.Values)
					if (node.IsSelected)
						node.IsSelected = false;
				if (value != null)
					value.IsSelected = true;
			}
		}

		public DropPosition DropPosition
		{
			get { return _dropPosition; }
		}

		public int ColumnHeaderHeight
		{
			get { return Font.Height + 8; }
		}

		public TreeSelectionMode SelectionMode { get; set; }

		/// <summary>
		/// The value is only stored here: DrawRow fills the whole row of any selected node. In
		/// Aga.Controls this property changes how selection is drawn.
		/// </summary>
		public bool FullRowSelect { get; set; }

		/// <summary>
		/// The value is only stored here: the column header and per-column layout are always used.
		/// Aga.Controls shows no header and lays controls out without columns when UseColumns is
		/// false.
		/// </summary>
		public bool UseColumns { get; set; }

		public int RowHeight { get; set; }

		public bool ShowLines { get; set; }

		public bool ShowNodeToolTips { get; set; }

		public IToolTipProvider DefaultToolTipProvider { get; set; }

		/// <summary>
		/// The value is only stored here: no image of the dragged rows follows the mouse.
		/// Aga.Controls draws one when this is set.
		/// </summary>
		public bool DisplayDraggingNodes { get; set; }

		public Color DragDropMarkColor { get; set; }

		public int DragDropMarkWidth { get; set; }

		public GridLineStyle GridLineStyle { get; set; }

		public Color LineColor { get; set; }

		public event ItemDragEventHandler ItemDrag;
		#endregion

		#region Nodes
		/// <summary>
		/// The view node of a model node; one is made the first time it is asked for.
		/// </summary>
		internal TreeNodeAdv GetViewNode(Node node)
		{
			if (node == _model.Root)
				return _root;
			TreeNodeAdv viewNode;
			if (!_viewNodes.TryGetValue(node, out viewNode))
			{
				viewNode = new TreeNodeAdv(this, node, node.Height >= 0 ? node.Height : RowHeight);
				_viewNodes.Add(node, viewNode);
			}
			return viewNode;
		}

		/// <summary>
		/// The view node of a model node in this view's model, or null when it is not in it.
		/// </summary>
		public TreeNodeAdv FindNodeByTag(object tag)
		{
			Node node = tag as Node;
			if (node == null || _model == null || node.Model != _model)
				return null;
			return GetViewNode(node);
		}

		private void _model_Changed(object sender, EventArgs e)
		{
			OnViewChanged();
		}

		internal void OnViewChanged()
		{
			if (_updateCount == 0)
				Invalidate();
		}

		public void BeginUpdate()
		{
			_updateCount++;
		}

		public void EndUpdate()
		{
			if (_updateCount > 0)
				_updateCount--;
			OnViewChanged();
		}
		#endregion

		#region Layout
		private int ViewWidth
		{
			get { return ClientSize.Width - (_scrollBar.Visible ? _scrollBar.Width : 0); }
		}

		/// <summary>
		/// Each shown row with its bounds: the root's children and, under an expanded row, its
		/// children; rows of height 0 are not shown.
		/// </summary>
		private List<KeyValuePair<TreeNodeAdv, Rectangle>> GetRows()
		{
			List<KeyValuePair<TreeNodeAdv, Rectangle>> rows = new List<KeyValuePair<TreeNodeAdv, Rectangle>>();
			if (_root != null)
			{
				int y = ColumnHeaderHeight - _scrollBar.Value;
				AddRows(rows, _root, ref y);
			}
			return rows;
		}

		private void AddRows(List<KeyValuePair<TreeNodeAdv, Rectangle>> rows, TreeNodeAdv parent, ref int y)
		{
			foreach (TreeNodeAdv node in parent.Children)
			{
				if (node.Height <= 0)
					continue;
				rows.Add(new KeyValuePair<TreeNodeAdv, Rectangle>(node, new Rectangle(0, y, ViewWidth, node.Height)));
				y += node.Height;
				if (node.IsExpanded)
					AddRows(rows, node, ref y);
			}
		}

		private Rectangle GetRowBounds(TreeNodeAdv node)
		{
			foreach (KeyValuePair<TreeNodeAdv, Rectangle> row in GetRows())
				if (row.Key == node)
					return row.Value;
			return Rectangle.Empty;
		}

		/// <summary>
		/// Lays out the node controls of one row column by column. A control is as wide as its
		/// content; the last one of a column reaches the column's right edge.
		/// </summary>
		private List<KeyValuePair<NodeControl, Rectangle>> GetControlRects(TreeNodeAdv node, Rectangle row)
		{
			List<KeyValuePair<NodeControl, Rectangle>> rects = new List<KeyValuePair<NodeControl, Rectangle>>();
			int left = 0;
			for (int i = 0; i < _columns.Count; i++)
			{
				TreeColumn column = _columns[i];
				int right = left + column.Width;
				int x = left + (i == 0 ? node.Level * Indent : 0);
				List<NodeControl> controls = new List<NodeControl>();
				foreach (NodeControl control in _nodeControls)
					if (control.ParentColumn == column)
						controls.Add(control);
				for (int j = 0; j < controls.Count; j++)
				{
					x += controls[j].LeftMargin;
					int width = right - x;
					if (j < controls.Count - 1)
						width = Math.Min(width, controls[j].MeasureWidth(node));
					width = Math.Max(width, 0);
					rects.Add(new KeyValuePair<NodeControl, Rectangle>(controls[j], new Rectangle(x, row.Y, width, row.Height)));
					x += width;
				}
				left = right;
			}
			return rects;
		}

		internal Rectangle GetControlBounds(TreeNodeAdv node, NodeControl control)
		{
			Rectangle row = GetRowBounds(node);
			if (!row.IsEmpty)
				foreach (KeyValuePair<NodeControl, Rectangle> rect in GetControlRects(node, row))
					if (rect.Key == control)
						return rect.Value;
			return Rectangle.Empty;
		}

		private NodeControl GetControlAt(KeyValuePair<TreeNodeAdv, Rectangle> row, Point point, out Rectangle bounds)
		{
			bounds = Rectangle.Empty;
			foreach (KeyValuePair<NodeControl, Rectangle> rect in GetControlRects(row.Key, row.Value))
			{
				if (rect.Value.Contains(point))
				{
					bounds = rect.Value;
					return rect.Key;
				}
			}
			return null;
		}

		private Rectangle GetGlyphBounds(TreeNodeAdv node, Rectangle row)
		{
			return new Rectangle((node.Level - 1) * Indent, row.Y, Indent, row.Height);
		}

		/// <summary>
		/// The row at a point in client coordinates; null on the header or empty space.
		/// </summary>
		public TreeNodeAdv GetNodeAt(Point point)
		{
			return GetRowAt(point).Key;
		}

		/// <summary>
		/// The row at a point with its bounds; a null node on the header or empty space.
		/// </summary>
		private KeyValuePair<TreeNodeAdv, Rectangle> GetRowAt(Point point)
		{
			if (point.Y >= ColumnHeaderHeight)
				foreach (KeyValuePair<TreeNodeAdv, Rectangle> row in GetRows())
					if (row.Value.Contains(point))
						return row;
			return new KeyValuePair<TreeNodeAdv, Rectangle>();
		}

		/// <summary>
		/// Sets the scroll bar to the rows' height; shown only when they overflow.
		/// </summary>
		private void UpdateScrollBar()
		{
			int content = 0;
			foreach (KeyValuePair<TreeNodeAdv, Rectangle> row in GetRows())
				content += row.Value.Height;
			int view = Math.Max(1, ClientSize.Height - ColumnHeaderHeight);
			_scrollBar.Visible = content > view;
			_scrollBar.LargeChange = view;
			_scrollBar.SmallChange = RowHeight;
			_scrollBar.Maximum = Math.Max(0, content - 1);
			_scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Value, content - view));
		}

		private void ScrollBy(int pixels)
		{
			UpdateScrollBar();
			_scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Value + pixels, _scrollBar.Maximum - _scrollBar.LargeChange + 1));
		}

		/// <summary>
		/// Scrolls a shown row into view.
		/// </summary>
		public void ScrollTo(TreeNodeAdv node)
		{
			Rectangle row = GetRowBounds(node);
			if (row.IsEmpty)
				return;
			if (row.Top < ColumnHeaderHeight)
				ScrollBy(row.Top - ColumnHeaderHeight);
			else if (row.Bottom > ClientSize.Height)
				ScrollBy(row.Bottom - ClientSize.Height);
		}
		#endregion

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			UpdateScrollBar();
			g.Clear(BackColor);
			g.SetClip(new Rectangle(0, ColumnHeaderHeight, ViewWidth, ClientSize.Height));
			foreach (KeyValuePair<TreeNodeAdv, Rectangle> row in GetRows())
				if (row.Value.Bottom >= ColumnHeaderHeight && row.Value.Top < ClientSize.Height)
					DrawRow(g, row.Key, row.Value);
			if (_dragOver && _dropPosition.Node != null)
				DrawDropMark(g);
			g.ResetClip();

			int left = 0;
			foreach (TreeColumn column in _columns)
			{
				Rectangle header = new Rectangle(left, 0, column.Width, ColumnHeaderHeight);
				g.FillRectangle(SystemBrushes.Control, header);
				g.DrawRectangle(SystemPens.ControlDark, header.X, header.Y, header.Width - 1, header.Height - 1);
				TextRenderer.DrawText(g, column.Header, Font, header, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
				left += column.Width;
			}
			base.OnPaint(e);
		}

		private void DrawRow(Graphics g, TreeNodeAdv node, Rectangle row)
		{
			if (node.IsSelected)
				g.FillRectangle(SystemBrushes.Highlight, row);
			// Only horizontal grid lines exist in this stub. Aga.Controls can also draw vertical
			// lines between columns.
			if (GridLineStyle == GridLineStyle.Horizontal)
				using (Pen pen = new Pen(LineColor))
					g.DrawLine(pen, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);

			if (node.Children.Count > 0)
			{
				Rectangle glyph = GetGlyphBounds(node, row);
				Rectangle box = new Rectangle(glyph.X + 3, glyph.Y + (glyph.Height - 9) / 2, 8, 8);
				g.FillRectangle(SystemBrushes.Window, box);
				g.DrawRectangle(SystemPens.ControlDarkDark, box);
				g.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
				if (!node.IsExpanded)
					g.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
			}

			foreach (KeyValuePair<NodeControl, Rectangle> rect in GetControlRects(node, row))
				if (rect.Value.Width > 0)
					rect.Key.Draw(node, g, rect.Value);
		}

		private void DrawDropMark(Graphics g)
		{
			Rectangle row = GetRowBounds(_dropPosition.Node);
			if (row.IsEmpty)
				return;
			using (Pen pen = new Pen(DragDropMarkColor, Math.Max(1, DragDropMarkWidth)))
			{
				if (_dropPosition.Position == NodePosition.Inside)
					g.DrawRectangle(pen, row.X + 1, row.Y + 1, row.Width - 3, row.Height - 3);
				else
				{
					int y = _dropPosition.Position == NodePosition.Before ? row.Top + 1 : row.Bottom - 1;
					g.DrawLine(pen, row.Left, y, row.Right, y);
				}
			}
		}
		#endregion

		#region Mouse
		/// <summary>
		/// A press on an unselected row selects only it; Ctrl toggles a row and Shift selects a
		/// range. A press on a selected row keeps the selection so that a drag or a cell click acts
		/// on all selected rows.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			_mouseDownNode = null;
			KeyValuePair<TreeNodeAdv, Rectangle> pressed = GetRowAt(e.Location);
			TreeNodeAdv node = pressed.Key;
			if (node == null)
			{
				if (e.Y >= ColumnHeaderHeight)
					SelectedNode = null;
			}
			else if (e.Button == MouseButtons.Left && node.Children.Count > 0 && GetGlyphBounds(node, pressed.Value).Contains(e.Location))
				node.IsExpanded = !node.IsExpanded;
			else
			{
				if ((ModifierKeys & Keys.Control) != 0 && SelectionMode == TreeSelectionMode.Multi)
				{
					node.IsSelected = !node.IsSelected;
					_anchor = node;
				}
				else if ((ModifierKeys & Keys.Shift) != 0 && SelectionMode == TreeSelectionMode.Multi && _anchor != null)
				{
					bool inRange = false;
					foreach (KeyValuePair<TreeNodeAdv, Rectangle> row in GetRows())
					{
						bool isEnd = row.Key == _anchor || row.Key == node;
						row.Key.IsSelected = inRange || isEnd;
						if (isEnd && _anchor != node)
							inRange = !inRange;
					}
				}
				else if (!node.IsSelected)
				{
					SelectedNode = node;
					_anchor = node;
				}

				if (e.Button == MouseButtons.Left)
				{
					_mouseDownNode = node;
					_mouseDownPoint = e.Location;
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Starts a drag of the selected rows, or shows the whole text of a cut-off cell.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (_mouseDownNode != null && e.Button == MouseButtons.Left && _mouseDownNode.IsSelected)
			{
				Size drag = SystemInformation.DragSize;
				if (Math.Abs(e.X - _mouseDownPoint.X) > drag.Width / 2 || Math.Abs(e.Y - _mouseDownPoint.Y) > drag.Height / 2)
				{
					_mouseDownNode = null;
					TreeNodeAdv[] nodes = new TreeNodeAdv[SelectedNodes.Count];
					SelectedNodes.CopyTo(nodes, 0);
					if (ItemDrag != null)
						ItemDrag(this, new ItemDragEventArgs(MouseButtons.Left, nodes));
				}
			}
			else if (e.Button == MouseButtons.None)
				UpdateToolTip(e.Location);
			base.OnMouseMove(e);
		}

		private void UpdateToolTip(Point point)
		{
			string text = null;
			KeyValuePair<TreeNodeAdv, Rectangle> row = ShowNodeToolTips ? GetRowAt(point) : new KeyValuePair<TreeNodeAdv, Rectangle>();
			TreeNodeAdv node = row.Key;
			if (node != null)
			{
				Rectangle bounds;
				NodeTextBox textBox = GetControlAt(row, point, out bounds) as NodeTextBox;
				if (textBox != null && textBox.DisplayHiddenContentInToolTip && textBox.MeasureWidth(node) > bounds.Width)
					text = textBox.ToolTipProvider == null ? Convert.ToString(textBox.GetValue(node))
						: textBox.ToolTipProvider.GetToolTip(node, textBox);
			}
			if (text != _toolTipText)
			{
				_toolTipText = text;
				if (text == null)
					_toolTip.Hide(this);
				else
					_toolTip.Show(text, this, point.X, point.Y + 20);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_mouseDownNode = null;
			base.OnMouseUp(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			FireControlEvent(e, false);
			base.OnMouseClick(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			FireControlEvent(e, true);
			base.OnMouseDoubleClick(e);
		}

		private void FireControlEvent(MouseEventArgs e, bool doubleClick)
		{
			KeyValuePair<TreeNodeAdv, Rectangle> row = GetRowAt(e.Location);
			TreeNodeAdv node = row.Key;
			if (node == null)
				return;
			Rectangle bounds;
			NodeControl control = GetControlAt(row, e.Location, out bounds);
			if (control == null)
				return;
			if (doubleClick)
				control.FireMouseDoubleClick(new TreeNodeAdvMouseEventArgs(e, node));
			else
				control.FireMouseClick(new TreeNodeAdvMouseEventArgs(e, node));
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			ScrollBy(-e.Delta / 120 * 3 * RowHeight);
			base.OnMouseWheel(e);
		}
		#endregion

		#region Drag and Drop
		/// <summary>
		/// Keeps DropPosition on the row under the mouse: Before in its top quarter, After in its
		/// bottom quarter, else Inside.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			Point point = PointToClient(new Point(drgevent.X, drgevent.Y));
			KeyValuePair<TreeNodeAdv, Rectangle> target = GetRowAt(point);
			_dropPosition.Node = target.Key;
			if (target.Key != null)
			{
				Rectangle row = target.Value;
				int quarter = row.Height / 4;
				if (point.Y < row.Top + quarter)
					_dropPosition.Position = NodePosition.Before;
				else if (point.Y >= row.Bottom - quarter)
					_dropPosition.Position = NodePosition.After;
				else
					_dropPosition.Position = NodePosition.Inside;
			}
			_dragOver = true;
			Invalidate();
			base.OnDragOver(drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			_dragOver = false;
			Invalidate();
			base.OnDragLeave(e);
		}

		/// <summary>
		/// A drop lands only on a row; one on empty space is ignored.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			_dragOver = false;
			Invalidate();
			if (_dropPosition.Node != null)
				base.OnDragDrop(drgevent);
		}
		#endregion

		/// <summary>
		/// A collection that hands each added item to the view.
		/// </summary>
		private class OwnedCollection<T> : Collection<T>
		{
			private Action<T> _added;

			public OwnedCollection(Action<T> added)
			{
				_added = added;
			}

			protected override void InsertItem(int index, T item)
			{
				base.InsertItem(index, item);
				_added(item);
			}
		}
	}
}
