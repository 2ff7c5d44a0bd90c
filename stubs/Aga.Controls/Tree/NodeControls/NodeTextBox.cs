// Stand-in for the Aga.Controls text cell, written from this program's calls: it draws the bound
// text and edits it in a text box laid over the cell.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
	public class NodeTextBox : NodeControl
	{
		#region Private Fields
		private static Graphics _measure = Graphics.FromImage(new Bitmap(1, 1));
		private TextBox _editor;
		private TreeNodeAdv _editNode;
		#endregion

		public event EventHandler<DrawEventArgs> DrawText;

		public event EventHandler<LabelChangedEventArgs> LabelChanging;

		public StringTrimming Trimming { get; set; } = StringTrimming.None;

		public bool EditEnabled { get; set; } = true;

		public bool DisplayHiddenContentInToolTip { get; set; }

		public IToolTipProvider ToolTipProvider { get; set; }

		public bool IsTags { get; set; }

		public bool IsDate { get; set; }

		public bool IsDueDate { get; set; }

		#region Drawing
		/// <summary>
		/// Raises DrawText with the view's font and colour and no brush; the handler may change them.
		/// </summary>
		private DrawEventArgs GetDrawArgs(TreeNodeAdv node)
		{
			DrawEventArgs args = new DrawEventArgs(node, Parent.Font, Parent.ForeColor);
			if (DrawText != null)
				DrawText(this, args);
			return args;
		}

		private StringFormat GetFormat()
		{
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.Trimming = Trimming;
			format.LineAlignment = VerticalAlign == VerticalAlignment.Center ? StringAlignment.Center
				: (VerticalAlign == VerticalAlignment.Top ? StringAlignment.Near : StringAlignment.Far);
			return format;
		}

		internal override int MeasureWidth(TreeNodeAdv node)
		{
			string text = Convert.ToString(GetValue(node));
			if (string.IsNullOrEmpty(text))
				return 0;
			using (StringFormat format = GetFormat())
				return (int)Math.Ceiling(_measure.MeasureString(text, GetDrawArgs(node).Font, int.MaxValue, format).Width) + 2;
		}

		internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds)
		{
			DrawEventArgs args = GetDrawArgs(node);
			if (args.BackgroundBrush != null)
				g.FillRectangle(args.BackgroundBrush, bounds);
			string text = Convert.ToString(GetValue(node));
			using (StringFormat format = GetFormat())
			using (Brush brush = new SolidBrush(args.TextColor))
			{
				g.DrawString(text, args.Font, brush, bounds, format);
				// libgdiplus draws no strike-out line of its own.
				if (args.Font.Strikeout && text.Length > 0)
				{
					int width = Math.Min(bounds.Width, (int)g.MeasureString(text, args.Font, int.MaxValue, format).Width);
					int y = bounds.Y + bounds.Height / 2;
					using (Pen pen = new Pen(args.TextColor))
						g.DrawLine(pen, bounds.X, y, bounds.X + width, y);
				}
			}
		}
		#endregion

		#region Editing
		internal override void FireMouseDoubleClick(TreeNodeAdvMouseEventArgs e)
		{
			base.FireMouseDoubleClick(e);
			if (EditEnabled)
				BeginEdit();
		}

		/// <summary>
		/// Opens a text box over the selected node's text. Enter or leaving it commits, Escape
		/// cancels.
		/// </summary>
		public void BeginEdit()
		{
			if (Parent == null || Parent.SelectedNode == null)
				return;
			EndEdit(true);

			TreeNodeAdv node = Parent.SelectedNode;
			Parent.ScrollTo(node);
			Rectangle bounds = Parent.GetControlBounds(node, this);
			if (bounds.IsEmpty)
				return;

			_editNode = node;
			_editor = new TextBox();
			_editor.Text = Convert.ToString(GetValue(node));
			_editor.Font = GetDrawArgs(node).Font;
			_editor.SetBounds(bounds.X, bounds.Y, bounds.Width, 0);
			_editor.Top = bounds.Y + (bounds.Height - _editor.Height) / 2;
			_editor.KeyDown += new KeyEventHandler(_editor_KeyDown);
			_editor.LostFocus += new EventHandler(_editor_LostFocus);
			Parent.Controls.Add(_editor);
			_editor.Focus();
			_editor.SelectAll();
		}

		/// <summary>
		/// Ends an open edit, keeping the typed text when applyChanges is true.
		/// </summary>
		public void EndEdit(bool applyChanges)
		{
			if (_editor == null)
				return;

			TextBox editor = _editor;
			_editor = null;
			string oldLabel = Convert.ToString(GetValue(_editNode));
			if (applyChanges && editor.Text != oldLabel)
			{
				if (LabelChanging != null)
					LabelChanging(this, new LabelChangedEventArgs(_editNode, oldLabel, editor.Text));
				SetValue(_editNode, editor.Text);
			}

			bool hadFocus = editor.Focused;
			Parent.Controls.Remove(editor);
			editor.Dispose();
			if (hadFocus)
				Parent.Focus();
		}

		private void _editor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				EndEdit(e.KeyCode == Keys.Enter);
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
		}

		private void _editor_LostFocus(object sender, EventArgs e)
		{
			EndEdit(true);
		}
		#endregion
	}
}
