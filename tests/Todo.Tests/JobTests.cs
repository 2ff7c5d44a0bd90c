/*
 * Exercises the to-do window's jobs end to end. Each test builds notes with the base class's
 * helpers, calls the window's private handlers by name or through reflection, and then checks the
 * model, the tree view, the settings or the notes file. Most tests also undo and redo to check
 * that each change can be reversed. Two local helpers wait for a condition while pumping window
 * messages and walk all nested child controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using Utility;
using Xunit;

namespace Todo.Tests
{
	/// <summary>
	/// One test for each job of the program, driven through the handlers the window wires up.
	/// </summary>
	public class JobTests : TodoTestBase
	{
		/// <summary>
		/// Read once, when the class is first used, so every test and every note it builds compares
		/// against the same day.
		/// </summary>
		private static readonly DateTime Today = DateTime.Today;

		[Fact]
		public void FirstStartWritesAndShowsTheTutorial()
		{
			Start();

			Assert.True(File.Exists(Settings.NotesFile));
			Assert.Equal(7, Model.Nodes.Count);
			// The tutorial has seven top-level steps, and the last step must be shown, not just
			// loaded.
			Assert.Equal("Step 1.  Create an action", Top(0).Text);
			Assert.True(Shown(Top(6)));

			// The notes file is placed under a folder that does not exist, so loading fails and
			// the model is left with no nodes.
			Settings.NotesFile = Path.Combine(Folder, "missing", "notes.xml");
			Answering("OK", () => Start());
			Assert.Empty(Model.Nodes);
		}

		[Fact]
		public void LaterStartLoadsTheNotesFileAndListsEveryTag()
		{
			Start(Note("Home", 1, ",house,", due: Today.AddDays(3), children: Note("Paint", 3, ",house,paint,")), Note("Work", 4, completed: Today));

			Assert.Equal(2, Model.Nodes.Count);
			Node paint = Top(0).Nodes[0];
			// Tags are stored as one comma-delimited string with a comma at each end.
			Assert.Equal(new object[] { "Paint", 3, ",house,paint," }, new object[] { paint.Text, paint.Status, paint.Tags });
			Assert.Equal(Today.AddDays(3), Top(0).DueDate);
			Assert.Equal(Today, Top(1).CompletedDate);
			// The tag "house" is used by both Home and Paint but gets only one button and one menu
			// item.
			Assert.Equal(new[] { "house", "paint" }, Get<ToolStrip>("_tagBar").Items.OfType<ToolStripButton>().Select(b => b.Text));
			Assert.Equal(new[] { "house", "paint" }, Get<ToolStripMenuItem>("editTagsToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Text));
		}

		[Fact]
		public void NewActionAddsASiblingOrATopLevelActionAndOpensItsLabel()
		{
			Start(Note("A", children: Note("A1")), Note("B"));
			Tree.FindNodeByTag(Top(0)).Expand();
			Select(Top(0).Nodes[0]);

			Click("newNoteToolStripMenuItem_Click");

			Assert.Equal("New Action.", Top(0).Nodes[1].Text);
			// The label editor is the only TextBox inside the tree, and EndEdit(true) applies what
			// was typed into it.
			Tree.Controls.OfType<TextBox>().Single().Text = "Buy milk";
			Get<NodeTextBox>("_nodeTextBox").EndEdit(true);
			// Two undos take back the text edit and then the added action. The two redos that
			// follow must bring both back.
			Undo();
			Undo();
			Redo();
			Redo();
			Assert.Equal("Buy milk", Top(0).Nodes[1].Text);

			Tree.SelectedNode = null;
			// The point is five pixels above the tree's bottom edge, below the three rows, so this
			// double-click hits no row while nothing is selected.
			Call("viewTree_MouseDoubleClick", Tree, new MouseEventArgs(MouseButtons.Left, 2, 10, Tree.ClientSize.Height - 5, 0));

			Assert.Equal(3, Model.Nodes.Count);
			Assert.Equal("New Action.", Top(2).Text);
			Assert.True(Tree.FindNodeByTag(Top(2)).IsSelected);
		}

		[Fact]
		public void NewSubActionAddsAChildToEachSelectedAction()
		{
			Start(Note("A"), Note("B"));
			Select(Top(0), Top(1));

			Click("newSubnoteToolStripMenuItem_Click");

			Assert.Equal("New Action.", Top(0).Nodes.Single().Text);
			Assert.Equal("New Action.", Top(1).Nodes.Single().Text);
		}

		[Fact]
		public void EditActionChangesTheTextUndoably()
		{
			Start(Note("Old text"));
			Select(Top(0));

			Click("editToolStripMenuItem_Click");
			Tree.Controls.OfType<TextBox>().Single().Text = "New text";
			Get<NodeTextBox>("_nodeTextBox").EndEdit(true);

			Assert.Equal("New text", Top(0).Text);
			Undo();
			Assert.Equal("Old text", Top(0).Text);
		}

		[Fact]
		public void DeleteRemovesTheSelectionAfterAskingAndUndoPutsItBack()
		{
			Todo todo = Start(Note("A"), Note("B"), Note("C"));
			Select(Top(1), Top(2));
			Settings.ConfirmOnDelete = true;

			Answering("No", () => Click("deleteActionToolStripMenuItem_Click"));
			Assert.Equal(3, Model.Nodes.Count);

			// The Delete key on the tree goes through the same confirmation as the menu item.
			Answering("Yes", () => Call("treeView_KeyUp", Tree, new KeyEventArgs(Keys.Delete)));
			Assert.Equal("A", Model.Nodes.Single().Text);
			Assert.Empty(Tree.SelectedNodes);

			Undo();
			Assert.Equal(new[] { "A", "B", "C" }, Model.Nodes.Select(n => n.Text));
			Assert.NotNull(Tree.FindNodeByTag(Top(2)));

			// The view nodes are passed lowest first (C, then B). Undo must still restore the
			// order A, B, C.
			DeleteNodeCommand lowerFirst = new DeleteNodeCommand(todo, new[] { Tree.FindNodeByTag(Top(2)), Tree.FindNodeByTag(Top(1)) });
			lowerFirst.Redo();
			lowerFirst.Undo();
			Assert.Equal(new[] { "A", "B", "C" }, Model.Nodes.Select(n => n.Text));
		}

		[Fact]
		public void StatusMenuChangesEverySelectedActionUndoably()
		{
			Start(Note("A", 1), Note("B", 2));
			Select(Top(0), Top(1));

			Call("_nodeIcon_OnMouseClick", null, MouseOn(Tree.FindNodeByTag(Top(0)), MouseButtons.Left));
			ContextMenuStrip iconMenu = Get<ContextMenuStrip>("iconMenu");
			Assert.True(iconMenu.Visible);
			// The status menu only has to open. It is closed before the Done handler runs, and
			// that handler acts on both selected actions.
			iconMenu.Close();
			Click("doneToolStripMenuItem_Click");

			// Status 4 goes with today's completion date and the "done" image. Undo must restore
			// the "next" image and clear the date.
			Assert.All(Model.Nodes, n => Assert.Equal(new object[] { 4, Today, Get<Image>("done") }, new object[] { n.Status, n.CompletedDate, n.Image }));
			Undo();
			Assert.Equal(new[] { 1, 2 }, Model.Nodes.Select(n => n.Status));
			Assert.Equal(DateTime.MinValue, Top(0).CompletedDate);
			Assert.Same(Get<Image>("next"), Top(0).Image);
		}

		[Fact]
		public void StartDatePickerSetsClearsAndHidesFutureActions()
		{
			Start(Note("A"), Note("B"));
			Select(Top(0));
			DateTime day = Today.AddDays(4);

			Call("_beginDate_OnMouseClick", null, MouseOn(Tree.FindNodeByTag(Top(0)), MouseButtons.Left));
			Call("BeginCalendar_DateSelected", null, new DateRangeEventArgs(day, day));
			Assert.Equal(day, Top(0).BeginDate);
			Undo();
			Assert.Equal(DateTime.MinValue, Top(0).BeginDate);
			Redo();
			Assert.Equal(day, Top(0).BeginDate);

			Call("_beginDate_OnMouseClick", null, MouseOn(Tree.FindNodeByTag(Top(0)), MouseButtons.Left));
			Call("BeginNoDate_Click", null, EventArgs.Empty);
			// The no-date handler clears the start date that was set just before.
			Assert.Equal(DateTime.MinValue, Top(0).BeginDate);

			Settings.HideActionsUntilStartDate = true;
			Call("_beginDate_OnMouseClick", null, MouseOn(Tree.FindNodeByTag(Top(0)), MouseButtons.Left));
			Call("BeginCalendar_DateSelected", null, new DateRangeEventArgs(day, day));
			// A start date four days ahead hides the action once HideActionsUntilStartDate is set.
			Assert.False(Shown(Top(0)));

			Select(Top(1));
			// The date is set directly on the model, so the menu item alone has to clear it.
			Top(1).BeginDate = day;
			Click("removeStartDateToolStripMenuItem_Click");
			Assert.Equal(DateTime.MinValue, Top(1).BeginDate);
		}

		[Fact]
		public void DueDatePickerSetsAndClearsAndOverdueShowsRedTodayYellow()
		{
			Start(Note("Late", due: Today.AddDays(-1)), Note("Now", due: Today), Note("Free"));
			Select(Top(2));

			Call("_dueDate_OnMouseClick", null, MouseOn(Tree.FindNodeByTag(Top(2)), MouseButtons.Left));
			Call("DueCalendar_DateSelected", null, new DateRangeEventArgs(Today, Today));
			Assert.Equal(Today, Top(2).DueDate);
			Undo();
			Assert.Equal(DateTime.MinValue, Top(2).DueDate);

			Top(2).DueDate = Today;
			Call("_dueDate_OnMouseClick", null, MouseOn(Tree.FindNodeByTag(Top(2)), MouseButtons.Left));
			Call("NoDate_Click", null, EventArgs.Empty);
			Assert.Equal(DateTime.MinValue, Top(2).DueDate);
			Top(2).DueDate = Today;
			Click("removeDueDateToolStripMenuItem_Click");
			Assert.Equal(DateTime.MinValue, Top(2).DueDate);

			// Clearing the selection stops DrawRow from filling a selected row with the highlight
			// colour, which would hide the colours read below.
			Tree.SelectedNode = null;
			Bitmap view = new Bitmap(Tree.Width, Tree.Height);
			Tree.DrawToBitmap(view, new Rectangle(0, 0, Tree.Width, Tree.Height));
			// This point is 3 pixels into the third column and halfway down the first row. The
			// next read is one Level0Height lower, in the second row. That only works if the first
			// two rows are both Level0Height tall.
			int x = Tree.Columns[0].Width + Tree.Columns[1].Width + 3;
			int y = Tree.ColumnHeaderHeight + Settings.Level0Height / 2;
			// The first row's due date is yesterday, so it is drawn red. The second row is due
			// today, so it is drawn yellow.
			Assert.Equal(Color.Red.ToArgb(), view.GetPixel(x, y).ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), view.GetPixel(x, y + Settings.Level0Height).ToArgb());
		}

		[Fact]
		public void TagTypedInTheTagsMenuIsCreatedTickedAndToggledUndoably()
		{
			Start(Note("A"), Note("B"));
			Select(Top(0), Top(1));
			ToolStripMenuItem tags = Get<ToolStripMenuItem>("editTagsToolStripMenuItem");
			// The text box for typing a new tag is the last item of the Tags drop-down.
			ToolStripTextBox box = (ToolStripTextBox)tags.DropDownItems[tags.DropDownItems.Count - 1];

			box.Text = "work";
			Call("textBox_KeyUp", box, new KeyEventArgs(Keys.Return));

			Assert.All(Model.Nodes, n => Assert.Equal(",work,", n.Tags));
			Assert.Equal("work", Get<ToolStrip>("_tagBar").Items.OfType<ToolStripButton>().Single().Text);

			((ToolStripMenuItem)tags.DropDownItems[0]).Checked = false;
			Assert.All(Model.Nodes, n => Assert.DoesNotContain(",work,", n.Tags));
			Undo();
			Assert.All(Model.Nodes, n => Assert.Equal(",work,", n.Tags));

			// A blank line and "work" typed again must add no tag and no second button.
			foreach (string typed in new[] { "\r\n", "work\r\n" })
			{
				box.Text = typed;
				Call("textBox_KeyUp", box, new KeyEventArgs(Keys.Return));
			}
			Assert.All(Model.Nodes, n => Assert.Equal(",work,", n.Tags));
			Assert.Single(Get<ToolStrip>("_tagBar").Items.OfType<ToolStripButton>());
		}

		[Fact]
		public void TagBarButtonFiltersAndItsToggleIsUndoable()
		{
			Start(Note("A", tags: ",x,", children: Note("A1")), Note("B"));
			ToolStripButton x = Get<ToolStrip>("_tagBar").Items.OfType<ToolStripButton>().Single();

			x.PerformClick();
			Assert.True(Shown(Top(0)) && Shown(Top(0).Nodes[0]));
			Assert.False(Shown(Top(1)));

			Undo();
			Assert.False(x.Checked);
			Assert.True(Shown(Top(1)));
			// The tag-bar toggle was the only command, so the undo stack is empty after undoing
			// it.
			Assert.Empty(Get<Stack<Command>>("_undo"));
			Redo();
			Assert.True(x.Checked);
			Assert.False(Shown(Top(1)));
		}

		[Fact]
		public void DateAndActionFiltersCombineAndNoMatchDisablesTheTree()
		{
			Start(Note("Next late", 1, due: Today.AddDays(-1)), Note("Action late", 2, due: Today.AddDays(-1)), Note("Next free", 1));
			ToolStripComboBox actions = Get<ToolStripComboBox>("_comboboxActionFilter");
			ToolStripComboBox dates = Get<ToolStripComboBox>("_comboBoxDateFilter");

			actions.SelectedIndex = 1;
			// Action filter 1 shows only the status-1 actions.
			Assert.Equal(new[] { true, false, true }, Model.Nodes.Select(Shown));
			dates.SelectedIndex = 1;
			// Date filter 1 also hides "Next free", which has no due date, so the two filters
			// combine.
			Assert.Equal(new[] { true, false, false }, Model.Nodes.Select(Shown));

			actions.SelectedIndex = 2;
			// When nothing matches, a message node is appended and the tree is disabled. Resetting
			// both filters removes that node and leaves three nodes.
			Assert.Equal("There are no actions that match those filters.", Model.Nodes.Last().Text);
			Assert.False(Tree.Enabled);

			actions.SelectedIndex = 0;
			dates.SelectedIndex = 0;
			Assert.Equal(3, Model.Nodes.Count);
			Assert.True(Tree.Enabled);
		}

		[Fact]
		public void FindShowsMatchesAndTheirPathOrOnlyHighlightsUnderOtherFilters()
		{
			Start(Note("Shop", children: Note("Buy milk")), Note("Call Bob"));
			ToolStripTextBox find = Get<ToolStripTextBox>("_textboxFind");

			// The upper-case text matches "Buy milk", so the search ignores case. The parent is
			// shown as part of the path but is not highlighted.
			find.Text = "MILK";
			Call("_textboxFind_KeyUp", find, new KeyEventArgs(Keys.K));
			Assert.True(Shown(Top(0)) && Shown(Top(0).Nodes[0]));
			Assert.False(Shown(Top(1)));
			Assert.Equal(new[] { false, true }, new[] { Top(0).Highlighted, Top(0).Nodes[0].Highlighted });

			// With action filter 3 in force, Call Bob stays shown and the match is only
			// highlighted.
			Get<ToolStripComboBox>("_comboboxActionFilter").SelectedIndex = 3;
			Assert.True(Shown(Top(1)));
			Assert.True(Top(0).Nodes[0].Highlighted);

			Call("treeView_KeyUp", Tree, new KeyEventArgs(Keys.F | Keys.Control));
			Assert.Equal(Settings.HighlightColor, find.BackColor);
		}

		[Fact]
		public void DragAndDropMovesInsideOrBesideAnActionUndoably()
		{
			Start(Note("A"), Note("B", children: Note("B1")), Note("C"));

			// Top(1) is B. After A moves inside it, B becomes Top(0), with A after its existing
			// child B1.
			Drop(Top(0), NodePosition.Inside, Top(1));
			Assert.Equal(new[] { "B1", "A" }, Top(0).Nodes.Select(n => n.Text));
			Undo();
			Assert.Equal(new[] { "A", "B", "C" }, Model.Nodes.Select(n => n.Text));

			// Moving B into its own child B1 is refused, so B keeps B1 as its only child.
			Drop(Top(1), NodePosition.Inside, Top(1).Nodes[0]);
			Assert.Equal("B1", Top(1).Nodes.Single().Text);
			// B1 moves out to the top level before A, giving the order B1, A, B, C.
			Drop(Top(1).Nodes[0], NodePosition.Before, Top(0));
			Assert.Equal(new[] { "B1", "A", "B", "C" }, Model.Nodes.Select(n => n.Text));
			// Top(1) is A, and it moves after C, the last top-level action.
			Drop(Top(1), NodePosition.After, Top(3));
			Assert.Equal(new[] { "B1", "B", "C", "A" }, Model.Nodes.Select(n => n.Text));

			Tree.DropPosition.Node = Tree.FindNodeByTag(Top(0));
			// The dropped data holds only a string, not tree nodes, so the order must stay the
			// same.
			Call("viewTree_DragDrop", Tree, new DragEventArgs(new DataObject("text"), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
			Assert.Equal(new[] { "B1", "B", "C", "A" }, Model.Nodes.Select(n => n.Text));
		}

		[Fact]
		public void UndoAndRedoTrackUnsavedChangesInTheTitle()
		{
			Todo todo = Start(Note("A"));
			Select(Top(0));

			Click("onHoldToolStripMenuItem_Click");
			Assert.EndsWith("*", todo.Text);
			// Undo back to the unsaved-clean state removes the "*". After a save, undo marks the
			// title dirty again, and redo returns to the saved state without the "*".
			Undo();
			Assert.False(todo.Text.EndsWith("*"));
			Redo();
			Click("saveToolStripMenuItem_Click");
			Assert.False(todo.Text.EndsWith("*"));
			Undo();
			Assert.EndsWith("*", todo.Text);
			Redo();
			Assert.False(todo.Text.EndsWith("*"));
		}

		[Fact]
		public void SaveWritesTheNotesFileThatTheNextStartLoads()
		{
			DateTime due = Today.AddDays(2);
			Start(Note("A", 1, ",t,", due: due, begin: Today, children: Note("A1", 3, children: Note("A11", 5))), Note("B", 4, completed: Today));
			Select(Top(1));
			// B goes from status 4 back to status 2, which clears its completion date, as checked
			// after the reload.
			Click("actionToolStripMenuItem_Click");
			Click("saveToolStripMenuItem_Click");

			Todo todo = Start();
			Node a = Top(0);
			Assert.Equal(new object[] { "A", 1, ",t,", due, Today }, new object[] { a.Text, a.Status, a.Tags, a.DueDate, a.BeginDate });
			Assert.Equal(new object[] { "A1", 3, "A11", 5 }, new object[] { a.Nodes[0].Text, a.Nodes[0].Status, a.Nodes[0].Nodes[0].Text, a.Nodes[0].Nodes[0].Status });
			Assert.Equal(new object[] { "B", 2, DateTime.MinValue }, new object[] { Top(1).Text, Top(1).Status, Top(1).CompletedDate });

			// With the file path under a missing folder, the save fails and the title keeps its
			// "*".
			Settings.NotesFile = Path.Combine(Folder, "missing", "notes.xml");
			Answering("OK", () => Click("saveToolStripMenuItem_Click"));
			Assert.EndsWith("*", todo.Text);
		}

		[Fact]
		public void ClosingAsksAboutUnsavedChangesAndExitCloses()
		{
			Todo todo = Start(Note("A"));
			Select(Top(0));
			Click("doneToolStripMenuItem_Click");

			// Answering Cancel to the unsaved-changes question keeps the window open. Answering
			// Yes saves before closing, which is why the file holds status 4.
			Answering("Cancel", () => Click("exitToolStripMenuItem1_Click"));
			Assert.False(todo.IsDisposed);
			Answering("Yes", () => Click("systemTrayRightClickExit_Click"));
			Assert.True(todo.IsDisposed);
			Assert.Contains("<Status>4</Status>", File.ReadAllText(Settings.NotesFile));
		}

		[Fact]
		public void AlertIconCountsDueAndStartingActionsAndViewActionShowsOne()
		{
			DateTime yesterday = Today.AddDays(-1);
			Start(Note("Parent", children: Note("Late", due: yesterday)), Note("Starts", 1, begin: Today), Note("Done late", 4, due: yesterday), Note("Later", due: Today.AddDays(1)));
			AlertIcon icon = Get<AlertIcon>("_alertIcon");
			// The count text has a leading space.
			Assert.Equal(" 2", icon.Text);

			icon.ForceClick();
			AlertDisplay display = Application.OpenForms.OfType<AlertDisplay>().Single();
			LinkLabel first = Controls(display).OfType<LinkLabel>().First();
			// Invokes the private link handler on the first link. It expands Parent and selects
			// its child Late.
			typeof(AlertDisplay).GetMethod("link_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(display, new object[] { first, null });
			Assert.True(Tree.FindNodeByTag(Top(0)).IsExpanded);
			Assert.Equal("Late", ((Node)Tree.SelectedNodes.Single().Tag).Text);
			display.Dispose();

			Settings.CreateExtraAlerts = true;
			// Restarting with CreateExtraAlerts set raises the count from 2 to 3.
			Start();
			Assert.Equal(" 3", Get<AlertIcon>("_alertIcon").Text);
		}

		[Fact]
		public void OptionsTakeEffectAtOnceAndAreSavedForTheNextStart()
		{
			Start(Note("Later", begin: Today.AddDays(5)));
			Click("optionsToolStripMenuItem_Click");
			Options options = Get<Options>("_options");

			((CheckBox)typeof(Options).GetField("_hideActionsCheckBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(options)).Checked = true;
			Assert.False(Shown(Top(0)));
			options.Close();
			// Lets the closing dialog finish, so the window's _options field is null afterwards.
			Application.DoEvents();

			Assert.Null(Get<Options>("_options"));
			Settings.HideActionsUntilStartDate = false;
			// The setting is reset in memory and then reloaded through the private Load method.
			// That proves the ticked value was written out.
			typeof(Settings).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Assert.True(Settings.HideActionsUntilStartDate);
		}

		[Fact]
		public void OldCompletedActionsAreDeletedAtStartUndoably()
		{
			Settings.DeleteDoneActions = 3;
			// With DeleteDoneActions at 3, an action completed three days ago is deleted. One
			// completed two days ago stays. A completed child nine days old is deleted as well, so
			// age and depth both count.
			Answering("OK", () => Start(Note("Old", 4, completed: Today.AddDays(-3)), Note("Recent", 4, completed: Today.AddDays(-2)), Note("Open", children: Note("Old child", 4, completed: Today.AddDays(-9)))));

			Assert.Equal(new[] { "Recent", "Open" }, Model.Nodes.Select(n => n.Text));
			Assert.Empty(Top(1).Nodes);
			// A single undo restores both deletions, the top-level one and the nested one.
			Undo();
			Assert.Equal(new[] { "Old", "Recent", "Open" }, Model.Nodes.Select(n => n.Text));
			Assert.Equal("Old child", Top(2).Nodes.Single().Text);

			Settings.ConfirmOnDelete = true;
			Answering("No", () => Start());
			Assert.Equal(3, Model.Nodes.Count);
		}

		[Fact]
		public void TrayIconMinimizesAndRestoresAndItsMenuOpens()
		{
			// Only a window manager carries out a minimize under Xvfb.
			Process windowManager = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false, RedirectStandardError = true });
			try
			{
				// Gives the window manager time to start before the window is created.
				Thread.Sleep(1000);
				Todo todo = Start(Note("A"));
				MouseEventArgs left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);

				Call("_systemTrayIcon_MouseClick", null, left);
				Assert.True(WaitFor(() => todo.WindowState == FormWindowState.Minimized));
				Call("_systemTrayIcon_MouseClick", null, left);
				Assert.True(WaitFor(() => todo.WindowState == FormWindowState.Normal));

				Settings.MinimizeToSystemTray = true;
				Call("_systemTrayIcon_MouseClick", null, left);
				// With MinimizeToSystemTray set, the click also removes the window from the
				// taskbar.
				Assert.True(WaitFor(() => !todo.ShowInTaskbar));
				Click("systemTrayRightClickOpen_Click");
				Assert.True(WaitFor(() => todo.WindowState == FormWindowState.Normal && todo.ShowInTaskbar));
			}
			finally
			{
				// Stops the window manager even when an assertion fails.
				windowManager.Kill();
			}
		}

		[Fact]
		public void HoveringCutOffTextShowsItWhole()
		{
			// 300 extra characters make the text wider than its column, so MeasureWidth exceeds
			// the cell's bounds.
			string text = "A very long action " + new string('x', 300);
			Start(Note(text));

			// Called through Control's method, which still runs TreeViewAdv's override. With no
			// button pressed, the move reaches UpdateToolTip, at a point 10 pixels into the first
			// row.
			typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Tree, new object[] { new MouseEventArgs(MouseButtons.None, 0, 100, Tree.ColumnHeaderHeight + 10, 0) });

			Assert.Equal(text, typeof(TreeViewAdv).GetField("_toolTipText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tree));
		}

		#region Helpers
		private static bool WaitFor(Func<bool> condition)
		{
			// Tries at most 60 times with a 50 ms pause, so it waits about three seconds. The
			// result of the final check is returned, so a condition that becomes true on the last
			// try still passes.
			for (int i = 0; i < 60 && !condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return condition();
		}

		private static IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				// Yields each child before its own descendants, depth first, so every control at
				// any depth of the form is visited.
				yield return child;
				foreach (Control grandChild in Controls(child))
					yield return grandChild;
			}
		}
		#endregion
	}
}
