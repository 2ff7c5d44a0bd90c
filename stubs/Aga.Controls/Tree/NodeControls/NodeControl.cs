// Stand-in for the Aga.Controls node controls (the cells drawn in each row), written from this
// program's calls.
using System;
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
	public abstract class NodeControl
	{
		public TreeViewAdv Parent { get; set; }

		public TreeColumn ParentColumn { get; set; }

		public int LeftMargin { get; set; }

		public VerticalAlignment VerticalAlign { get; set; } = VerticalAlignment.Center;

		/// <summary>
		/// The property of the node's Tag that this control shows.
		/// </summary>
		public string DataPropertyName { get; set; }

		public event EventHandler<TreeNodeAdvMouseEventArgs> OnMouseClick;

		public event EventHandler<TreeNodeAdvMouseEventArgs> OnMouseDoubleClick;

		internal object GetValue(TreeNodeAdv node)
		{
			return node.Tag.GetType().GetProperty(DataPropertyName).GetValue(node.Tag, null);
		}

		internal void SetValue(TreeNodeAdv node, object value)
		{
			node.Tag.GetType().GetProperty(DataPropertyName).SetValue(node.Tag, value, null);
		}

		internal abstract int MeasureWidth(TreeNodeAdv node);

		internal abstract void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds);

		internal virtual void FireMouseClick(TreeNodeAdvMouseEventArgs e)
		{
			if (OnMouseClick != null)
				OnMouseClick(this, e);
		}

		internal virtual void FireMouseDoubleClick(TreeNodeAdvMouseEventArgs e)
		{
			if (OnMouseDoubleClick != null)
				OnMouseDoubleClick(this, e);
		}
	}

	/// <summary>
	/// Draws the bound Image.
	/// </summary>
	public class NodeIcon : NodeControl
	{
		internal override int MeasureWidth(TreeNodeAdv node)
		{
			Image image = GetValue(node) as Image;
			return image == null ? 16 : image.Width;
		}

		internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds)
		{
			Image image = GetValue(node) as Image;
			if (image == null)
				return;
			int y = bounds.Y;
			if (VerticalAlign == VerticalAlignment.Center)
				y += (bounds.Height - image.Height) / 2;
			else if (VerticalAlign == VerticalAlignment.Bottom)
				y = bounds.Bottom - image.Height;
			g.DrawImage(image, bounds.X, y, image.Width, image.Height);
		}
	}

	public class DrawEventArgs : EventArgs
	{
		internal DrawEventArgs(TreeNodeAdv node, Font font, Color textColor)
		{
			Node = node;
			Font = font;
			TextColor = textColor;
		}

		public TreeNodeAdv Node { get; private set; }

		public Font Font { get; set; }

		public Color TextColor { get; set; }

		public Brush BackgroundBrush { get; set; }
	}
}
