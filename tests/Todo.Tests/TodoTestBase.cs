using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Todo.Tests
{
	/// <summary>
	/// Points the notes and settings files at a fresh folder, turns off the options that open
	/// message boxes, and starts the main window the way Program does.
	/// </summary>
	public abstract class TodoTestBase : IDisposable
	{
		protected readonly string Folder;
		/// <summary>
		/// Holds the window that is open at the moment; Start replaces it and Dispose closes it.
		/// </summary>
		private Todo _todo;

		protected TodoTestBase()
		{
			// A new GUID for each test means no two tests share files.
			Folder = Path.Combine(Path.GetTempPath(), "todo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			// The settings are static, so tests run one at a time; otherwise one test could point
			// another at its own folder.
			Settings.NotesFile = Path.Combine(Folder, "notes.xml");
			Settings.SettingsFile = Path.Combine(Folder, "settings.xml");
			Settings.ConfirmOnDelete = false;
			Settings.ShowAlertsOnStartup = false;
			Settings.AlertTodaysActions = true;
			Settings.CreateExtraAlerts = false;
			Settings.HideActionsUntilStartDate = false;
			Settings.MinimizeToSystemTray = false;
			Settings.DeleteDoneActions = 0;
		}

		public void Dispose()
		{
			if (_todo != null && !_todo.IsDisposed)
				_todo.Dispose();
			Directory.Delete(Folder, true);
		}

		#region Starting
		protected Todo Start()
		{
			// Closes any earlier window, so a test can start again on a file it has changed.
			if (_todo != null && !_todo.IsDisposed)
				_todo.Dispose();
			_todo = new Todo();
			_todo.Show();
			// Lets the messages queued by Show run before the test inspects the window.
			Application.DoEvents();
			return _todo;
		}

		/// <summary>
		/// Writes a notes file of the given Note elements and starts on it.
		/// </summary>
		protected Todo Start(params string[] notes)
		{
			File.WriteAllText(Settings.NotesFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Notes>" + string.Concat(notes) + "</Notes>");
			return Start();
		}

		protected static string Note(string text, int status = 2, string tags = "", DateTime? due = null, DateTime? begin = null, DateTime? completed = null, string children = "")
		{
			StringBuilder xml = new StringBuilder("<Note>");
			// Dates are written with their default string form. MinValue stands for a missing
			// date.
			xml.Append("<BeginDate>" + (begin ?? DateTime.MinValue) + "</BeginDate>");
			xml.Append("<DueDate>" + (due ?? DateTime.MinValue) + "</DueDate>");
			xml.Append("<CompletedDate>" + (completed ?? DateTime.MinValue) + "</CompletedDate>");
			xml.Append("<Status>" + status + "</Status><Tags>" + tags + "</Tags><Text>" + text + "</Text>");
			// Children are appended after Text, inside this Note element, so whole Note strings
			// can be nested.
			return xml.Append(children).Append("</Note>").ToString();
		}
		#endregion

		#region Reaching the program
		protected object Call(string name, params object[] args)
		{
			MethodInfo method = typeof(Todo).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
			try
			{
				// Both non-public and instance lookups are needed, since the handlers are private
				// methods of the window.
				return method.Invoke(_todo, args);
			}
			catch (TargetInvocationException e)
			{
				// Unwraps the reflection wrapper, so a test sees the exception the handler itself
				// threw.
				throw e.InnerException;
			}
		}

		protected void Click(string handler)
		{
			// The window is passed as the sender, which fits the event handlers that take a sender
			// and EventArgs.
			Call(handler, _todo, EventArgs.Empty);
		}

		protected T Get<T>(string field)
		{
			// A wrong field name makes GetField return null, which then fails at GetValue.
			return (T)typeof(Todo).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_todo);
		}

		protected TreeViewAdv Tree
		{
			get { return Get<TreeViewAdv>("viewTree"); }
		}

		protected TreeModel Model
		{
			get { return Get<TreeModel>("_model"); }
		}

		protected Node Top(int index)
		{
			return Model.Nodes[index];
		}

		protected void Select(params Node[] nodes)
		{
			// Clears the old selection first, so only the given nodes end up selected.
			Tree.SelectedNode = null;
			foreach (Node n in nodes)
				Tree.FindNodeByTag(n).IsSelected = true;
		}

		protected static TreeNodeAdvMouseEventArgs MouseOn(TreeNodeAdv node, MouseButtons button)
		{
			return new TreeNodeAdvMouseEventArgs(new MouseEventArgs(button, 1, 10, 10, 0), node);
		}

		protected void Drop(Node node, NodePosition position, Node target)
		{
			// Sets the drop position as if the mouse were over target, because the handler reads
			// it from the tree rather than from the event arguments.
			Tree.DropPosition.Node = Tree.FindNodeByTag(target);
			Tree.DropPosition.Position = position;
			// The dragged row goes in as a TreeNodeAdv array, the form the drop handler is given.
			DataObject data = new DataObject(new TreeNodeAdv[] { Tree.FindNodeByTag(node) });
			Call("viewTree_DragDrop", Tree, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
		}

		protected void Undo()
		{
			Click("undoToolStripMenuItem_Click");
		}

		protected void Redo()
		{
			Click("redoToolStripMenuItem_Click");
		}

		protected bool Shown(Node n)
		{
			return Tree.FindNodeByTag(n).Height > 0;
		}

		/// <summary>
		/// Presses the named button of the next message box while the action runs.
		/// </summary>
		protected static void Answering(string button, Action action)
		{
			// A Forms timer ticks on the UI thread, and that thread keeps pumping messages while
			// the modal box is open, so the tick can reach the box.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
					foreach (Control control in form.Controls)
						if (control is Button && control.Text.Replace("&", "") == button)
						{
							// Stops before pressing, so only the next box is answered.
							timer.Stop();
							((Button)control).PerformClick();
							return;
						}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				// Disposed even if the action throws, so a later box is never pressed by this
				// timer.
				timer.Dispose();
			}
		}
		#endregion
	}
}
