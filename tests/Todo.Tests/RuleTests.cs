/*
 * Checks the program's filtering and editing rules by writing a notes file, starting the real main
 * window on it, and driving its private handlers and controls. Each check compares what the tree
 * shows with what it should show. ShownTexts turns the shown tree into one comma-separated string
 * in tree order. Undo after an edit shows whether that edit was recorded.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Xunit;

namespace Todo.Tests
{
	/// <summary>
	/// The rules the jobs rest on: which actions each filter keeps, a notes file that fails to
	/// load, and the edges of Find, the date picker and drag and drop.
	/// </summary>
	public class RuleTests : TodoTestBase
	{
		/// <summary>
		/// Every due and start date in the notes is built as an offset from this one value, so the
		/// date ranges stay relative to the day the tests run.
		/// </summary>
		private static readonly DateTime Today = DateTime.Today;

		[Theory]
		[InlineData(1, "Next,Next>Action,Action,Action>Next")]
		[InlineData(2, "Done,Done>Action")]
		[InlineData(3, "Next,Next>Action,Action,Action>Next,Lone")]
		[InlineData(4, "Hold,Someday")]
		public void ActionFilterKeepsMatchesTheirChildrenAndThePathToThem(int filter, string shown)
		{
			// With filter 1, Next (status 1) is kept together with its child, and Action (status
			// 2) is kept only as the path to its status-1 child Action>Next. Lone, which has no
			// such child, drops out.
			Start(Note("Next", 1, children: Note("Next>Action", 2)), Note("Action", 2, children: Note("Action>Next", 1)), Note("Lone", 2),
				Note("Hold", 3), Note("Someday", 5), Note("Done", 4, children: Note("Done>Action", 2)));

			Get<ToolStripComboBox>("_comboboxActionFilter").SelectedIndex = filter;

			Assert.Equal(shown, ShownTexts());
		}

		[Theory]
		[InlineData(1, "Late,Today")]
		[InlineData(2, "Today,Due+3")]
		[InlineData(3, "Today,Due+3,Due+7")]
		[InlineData(4, "Starts+3")]
		[InlineData(5, "Starts+3,Starts+7")]
		public void DateFilterKeepsActionsInItsRangeOnly(int filter, string shown)
		{
			// Traced through the cases: filter 3 keeps due dates from today up to seven days out,
			// so Due+8, Late and None drop out. Filters 4 and 5 keep only the actions that have a
			// start date.
			Start(Note("Late", due: Today.AddDays(-1)), Note("Today", due: Today), Note("Due+3", due: Today.AddDays(3)),
				Note("Due+7", due: Today.AddDays(7)), Note("Due+8", due: Today.AddDays(8)), Note("None"),
				Note("Starts+3", begin: Today.AddDays(3)), Note("Starts+7", begin: Today.AddDays(7)));

			Get<ToolStripComboBox>("_comboBoxDateFilter").SelectedIndex = filter;

			Assert.Equal(shown, ShownTexts());
		}

		[Fact]
		public void TagFilterKeepsActionsWithAnyCheckedTag()
		{
			// Each tag is stored with a comma on both sides, and Both carries two tags. None has
			// no tag, so no button can bring it back.
			Start(Note("Home", tags: ",home,"), Note("Work", tags: ",work,"), Note("Both", tags: ",home,work,"), Note("None"));
			// The buttons are read once, in the order they sit on the tag bar.
			ToolStripButton[] buttons = Get<ToolStrip>("_tagBar").Items.OfType<ToolStripButton>().ToArray();

			// The first button keeps the home-tagged actions, Home and Both.
			buttons[0].PerformClick();
			Assert.Equal("Home,Both", ShownTexts());
			// Checking a second button widens the set rather than narrowing it, so Work joins
			// while None stays hidden.
			buttons[1].PerformClick();
			Assert.Equal("Home,Work,Both", ShownTexts());
		}

		[Fact]
		public void ABrokenNotesFileKeepsTheActionsReadBeforeTheError()
		{
			// The second note's Status of x cannot be read, so loading fails partway through,
			// after Kept and before Lost.
			string broken = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Notes>" + Note("Kept") + "<Note><Status>x</Status><Text>Lost</Text></Note></Notes>";
			System.IO.File.WriteAllText(Utility.Settings.NotesFile, broken);

			// The failed load opens a message box, and Start only returns after that box is
			// answered with OK.
			Answering("OK", () => Start());

			Assert.Equal("Kept", Model.Nodes.Single().Text);
		}

		[Fact]
		public void FindMatchingNothingTwiceShowsTheMessageOnceAndClearingBringsTheTreeBack()
		{
			Start(Note("A"));
			ToolStripTextBox find = Get<ToolStripTextBox>("_textboxFind");

			// Two searches in a row that match nothing must not add the message row a second time.
			foreach (string text in new[] { "q", "qq" })
			{
				find.Text = text;
				Call("_textboxFind_KeyUp", find, new KeyEventArgs(Keys.Q));
			}
			// The message is itself a node in the model, placed after A.
			Assert.Equal(new[] { "A", "There are no actions that match those filters." }, Model.Nodes.Select(n => n.Text));

			// Emptying the box and sending a Back key removes the message node again.
			find.Text = "";
			Call("_textboxFind_KeyUp", find, new KeyEventArgs(Keys.Back));
			Assert.Equal("A", Model.Nodes.Single().Text);
			Assert.True(Tree.Enabled && Shown(Top(0)));
		}

		[Fact]
		public void ClickingTheDatePickersNoneClosesItAndKeepsRunning()
		{
			Start(Note("A", due: Today));
			Select(Top(0));
			// Clicking the due-date cell of the selected action opens the date picker that
			// _duePick then holds.
			Call("_dueDate_OnMouseClick", null, MouseOn(Tree.FindNodeByTag(Top(0)), MouseButtons.Left));
			NodeDateTimePicker picker = Get<NodeDateTimePicker>("_duePick");
			Application.DoEvents();
			// The click point lies inside the None link, halfway down its height.
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 3, picker.NoDate.Height / 2, 0);

			// Mono raises Click between the mouse going down and up, then repaints the link.
			foreach (string name in new[] { "OnMouseDown", "OnClick", "OnMouseUp" })
				typeof(LinkLabel).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(picker.NoDate, new object[] { click });
			Application.DoEvents();

			// None clears the due date to MinValue, the same value Note writes for an action that
			// has no date.
			Assert.Equal(DateTime.MinValue, Top(0).DueDate);
			Assert.True(picker.IsDisposed);
			Undo();
			// One Undo brings today's date back, which shows the clear was recorded as a single
			// step.
			Assert.Equal(Today, Top(0).DueDate);
		}

		[Fact]
		public void ADropOnTheDraggedActionItselfRecordsNothing()
		{
			Start(Note("A"));
			Select(Top(0));
			// The on-hold change is recorded first, so the next Undo has something to take back.
			Click("onHoldToolStripMenuItem_Click");

			// Drops A inside itself.
			Drop(Top(0), NodePosition.Inside, Top(0));
			// If the self-drop had recorded a step, this Undo would take back only that step.
			// Status would then keep its on-hold value instead of returning to the starting 2.
			Undo();

			Assert.Equal("A", Model.Nodes.Single().Text);
			Assert.Equal(2, Top(0).Status);
		}

		private string ShownTexts()
		{
			// A row counts as shown when its height is above zero. Each row's Tag holds its model
			// Node, which is where the text comes from.
			return string.Join(",", Tree.AllNodes.Where(n => n.Height > 0).Select(n => ((Node)n.Tag).Text));
		}
	}
}
