/*
 * Main window of a tree-shaped to-do list. It reads an XML file of nested Note elements into a
 * TreeModel, shows that model in a TreeViewAdv with a status icon, text, tags and two date
 * columns, and writes the same format back on Save. Each edit passed to CommandPerformed goes onto
 * an undo stack, and SavePoint flags on those commands let undo and redo decide whether the title
 * shows the unsaved asterisk. Tag buttons, two filter combo boxes and a find box drive Refilter,
 * which hides rows by setting their height to 0 instead of removing nodes. Icons and row heights
 * are stored on each node, so SetImage and SetHeight must run again whenever status, start date or
 * filter marks change.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.IO;
using System.Reflection;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using Utility;

namespace Todo
{
	public class Todo : Form
	{
		internal const string DEFAULT_NEW_ACTION_TEXT = "New Action.";
		/// <summary>
		/// Titles handed to NodeDateTimePicker when the start-date and due-date pickers open.
		/// </summary>
		private const string START_DATE_TEXT = "Choose Start Date";
		private const string DUE_DATE_TEXT = "Choose Due Date";

		internal TreeModel _model;
		/// <summary>
		/// True while the title carries the trailing asterisk. Changed keeps the two in step, and
		/// FormClosing offers to save only while this is true.
		/// </summary>
		private bool _changed = false;
		/// <summary>
		/// True while a date picker is open. The click handlers refuse to open a second picker, and
		/// pick_Disposed clears the flag.
		/// </summary>
		private bool _isPopped = false;

		internal NodeTextBox _nodeTextBox;
		private NodeTextBox _tagTextBox;
		private NodeTextBox _beginDate;
		private NodeTextBox _dueDate;

		private NodeDateTimePicker _beginPick;
		private NodeDateTimePicker _duePick;

		/// <summary>
		/// Distinct tag names gathered while LoadFile parses Tags elements. LoadTags sorts them
		/// once to build the tag menu and tag bar. Tags created later go into those controls only,
		/// not into this list.
		/// </summary>
		private ArrayList _tags;

		/// <summary>
		/// When false, the next Closing of the tags drop-down is cancelled once. tagMenu_MouseDown
		/// clears it, so the menu stays open after a tag is clicked.
		/// </summary>
		private bool _tagsCloseBool;
		/// <summary>
		/// Set while DropDown_Opening assigns check states, so tagMenu_CheckedChanged ignores those
		/// changes instead of editing the tags of the selection.
		/// </summary>
		private bool _isEditingTags;
		/// <summary>
		/// Names of the tag-bar buttons that are currently checked. button_CheckedChanged maintains
		/// the list, and the tag filter reads it.
		/// </summary>
		private ArrayList _checkedTags;

		/// <summary>
		/// Undo and redo histories. The 10 is only a starting capacity, not a limit.
		/// </summary>
		private Stack<Command> _undo;
		private Stack<Command> _redo;

		private Options _options;
		private AlertIcon _alertIcon;

		/// <summary>
		/// Nodes that DeleteOldChildren finds for the startup purge. DeleteOldActions fills and
		/// empties the list.
		/// </summary>
		private ArrayList _doneOldActions;

		private Image _alertIconImg;

		private Image action;
		private Image next;
		private Image done;
		private Image hold;
		private Image someday;
		/// <summary>
		/// Placeholder row added at the root when the filters leave nothing visible. WriteNotes
		/// skips it, so it never reaches the file.
		/// </summary>
		private Node _noNode;
		/// <summary>
		/// True when the state with an empty undo stack matches the file on disk: at startup, and
		/// after a save made with no commands on the stack. Undo reads it to clear the asterisk
		/// once the stack empties.
		/// </summary>
		private bool _neverSaved;

		private System.Windows.Forms.ContextMenuStrip iconMenu;
		private System.Windows.Forms.ToolStripMenuItem nextActionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem onHoldToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem doneToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem somedayMaybeToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip rightClickMenu;
		private System.Windows.Forms.ToolStripMenuItem newNoteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newSubnoteToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteActionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeStartDateToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeDueDateToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private TreeColumn _columnAction;
		private TreeColumn _columnBeginDate;
		private TreeColumn _columnDueDate;
		private System.Windows.Forms.NotifyIcon _systemTrayIcon;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

		private System.Windows.Forms.ToolStrip toolBar;
		private System.Windows.Forms.ToolStripDropDownButton _fileStrip;
		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripTextBox _textboxFind;
		private System.Windows.Forms.ToolStripComboBox _comboBoxDateFilter;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripComboBox _comboboxActionFilter;
		private System.Windows.Forms.ToolStripMenuItem editTagsToolStripMenuItem;
		private System.Windows.Forms.ToolStrip _tagBar;
		private System.Windows.Forms.ToolStripDropDownButton _editStrip;
		private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
		internal TreeViewAdv viewTree;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip systemTrayRightClick;
		private System.Windows.Forms.ToolStripMenuItem systemTrayRightClickOpen;
		private System.Windows.Forms.ToolStripMenuItem systemTrayRightClickExit;

		/// <summary>
		/// The order of steps matters. InitializeComponent creates the controls wired below. The
		/// images load before SetNodes uses them through SetImage. LoadFile fills _tags before
		/// LoadTags builds the tag menu. The purge of old completed actions runs last, on the fully
		/// loaded tree.
		/// </summary>
		public Todo( )
		{
			InitializeComponent( );
			_neverSaved = true;

			_undo = new Stack<Command>( 10 );
			_redo = new Stack<Command>( 10 );
			_checkedTags = new ArrayList( );
			_tagsCloseBool = true;
			_isEditingTags = false;
			_tags = new ArrayList( 15 );
			_isPopped = false;
			_changed = false;

			toolBar.Font = Settings.CONTROLS_TEXT_FONT;
			iconMenu.Font = Settings.CONTROLS_TEXT_FONT;
			rightClickMenu.Font = Settings.CONTROLS_TEXT_FONT;

			_systemTrayIcon.Icon = Settings.TodoIcon;
			_systemTrayIcon.MouseClick += new MouseEventHandler( _systemTrayIcon_MouseClick );
			_systemTrayIcon.ContextMenuStrip = systemTrayRightClick;

			this.Resize += new EventHandler( Todo_Resize );

			this.Icon = Settings.TodoIcon;

			viewTree.ShowNodeToolTips = true;

			// SelectedIndex is set before the handler is attached, so startup does not run
			// Refilter. Both combo boxes share one DropDownClosed handler, which only returns
			// focus to the tree.
			_comboBoxDateFilter.SelectedIndex = 0;
			_comboBoxDateFilter.SelectedIndexChanged += new EventHandler( _comboBoxDateFilter_SelectedIndexChanged );
			_comboBoxDateFilter.DropDownClosed += new System.EventHandler( _comboboxActionFilter_DropDownClosed );

			_comboboxActionFilter.SelectedIndex = 0;
			_comboboxActionFilter.SelectedIndexChanged += new EventHandler( _comboboxActionFilter_SelectedIndexChanged );
			_comboboxActionFilter.DropDownClosed += new System.EventHandler( _comboboxActionFilter_DropDownClosed );

			// Each node control below reads a property of the row's Node, named by
			// DataPropertyName: Image, Text, TagsDisplay and the two formatted dates.
			_model = new TreeModel( );

			viewTree.Model = _model;
			viewTree.MouseClick += new MouseEventHandler( viewTree_MouseClick );
			viewTree.MouseDoubleClick += new MouseEventHandler( viewTree_MouseDoubleClick );

			NodeIcon icon = new NodeIcon( );
			icon.Parent = null;
			icon.LeftMargin = 5;
			icon.VerticalAlign = VerticalAlignment.Center;
			icon.DataPropertyName = "Image";
			icon.OnMouseClick += new EventHandler<TreeNodeAdvMouseEventArgs>( _nodeIcon_OnMouseClick );
			icon.ParentColumn = _columnAction;
			viewTree.NodeControls.Add( icon );

			// _nodeTextBox is the only editable column; LabelChanging turns each edit into an
			// EditLabelCommand. All four text controls share _nodeTextBox_DrawText, which tells
			// them apart by IsTags, IsDate and IsDueDate.
			_nodeTextBox = new NodeTextBox( );
			_nodeTextBox.LeftMargin = 5;
			_nodeTextBox.DrawText += new EventHandler<DrawEventArgs>( _nodeTextBox_DrawText );
			_nodeTextBox.DataPropertyName = "Text";
			_nodeTextBox.ParentColumn = _columnAction;
			_nodeTextBox.DisplayHiddenContentInToolTip = true;
			_nodeTextBox.ToolTipProvider = new NodeToolTip( );
			_nodeTextBox.LabelChanging += new EventHandler<LabelChangedEventArgs>( _nodeTextBox_LabelChanging );
			_nodeTextBox.Trimming = StringTrimming.EllipsisCharacter;
			viewTree.NodeControls.Add( _nodeTextBox );

			_tagTextBox = new NodeTextBox( );
			_tagTextBox.LeftMargin = 0;
			_tagTextBox.DataPropertyName = "TagsDisplay";
			_tagTextBox.ParentColumn = _columnAction;
			_tagTextBox.EditEnabled = false;
			_tagTextBox.IsTags = true;
			_tagTextBox.DrawText += new EventHandler<DrawEventArgs>( _nodeTextBox_DrawText );
			_tagTextBox.OnMouseDoubleClick += new EventHandler<TreeNodeAdvMouseEventArgs>( _tagTextBox_OnMouseDoubleClick );
			viewTree.NodeControls.Add( _tagTextBox );

			// Date cells are not edited in place. A left click on one opens a picker instead.
			_beginDate = new NodeTextBox( );
			_beginDate.DataPropertyName = "BeginDateFormatted";
			_beginDate.DrawText += new EventHandler<DrawEventArgs>( _nodeTextBox_DrawText );
			_beginDate.OnMouseClick += new EventHandler<TreeNodeAdvMouseEventArgs>( _beginDate_OnMouseClick );
			_beginDate.ParentColumn = _columnBeginDate;
			_beginDate.EditEnabled = false;
			_beginDate.IsDate = true;
			_beginDate.IsDueDate = false;
			viewTree.NodeControls.Add( _beginDate );

			_dueDate = new NodeTextBox( );
			_dueDate.DataPropertyName = "DueDateFormatted";
			_dueDate.DrawText += new EventHandler<DrawEventArgs>( _nodeTextBox_DrawText );
			_dueDate.ParentColumn = _columnDueDate;
			_dueDate.OnMouseClick += new EventHandler<TreeNodeAdvMouseEventArgs>( _dueDate_OnMouseClick );
			_dueDate.EditEnabled = false;
			_dueDate.IsDueDate = true;
			_dueDate.IsDate = true;
			viewTree.NodeControls.Add( _dueDate );

			_noNode = new Node( "There are no actions that match those filters." );

			// Opening recomputes the tag check marks for the current selection. Closing may be
			// cancelled to keep the menu open while several tags are toggled.
			editTagsToolStripMenuItem.DropDown.Closing += new ToolStripDropDownClosingEventHandler( DropDown_Closing );
			editTagsToolStripMenuItem.DropDown.Opening += new System.ComponentModel.CancelEventHandler( DropDown_Opening );

			LoadImages( );
			LoadFile( );
			SetNodes( );
			LoadTags( );

			// Both stacks are still empty here, so this disables Undo and Redo.
			CheckUndoRedo( );

			// _alertIconImg is loaded by LoadImages above, so this line must come after that call.
			_alertIcon = new AlertIcon( viewTree, _alertIconImg );
			_tagBar.Items.Add( _alertIcon );

			// A setting of 0 or less turns the startup purge off. Any higher value is the number
			// of days a completed action is kept.
			if ( Settings.DeleteDoneActions > 0 )
				DeleteOldActions( );
		}

		/// <summary>
		/// Reads the status icons from resources embedded in the assembly. Nodes and the status
		/// menu share the same Image objects. A resource name that does not match gives a null
		/// stream, and Image.FromStream then throws.
		/// </summary>
		private void LoadImages( )
		{
			Assembly assembly = Assembly.GetExecutingAssembly( );
			_alertIconImg = Image.FromStream( assembly.GetManifestResourceStream( "Todo_Freely.Images.alert.png" ) );
			action = Image.FromStream( assembly.GetManifestResourceStream( "Todo_Freely.Images.action.png" ) );
			next = Image.FromStream( assembly.GetManifestResourceStream( "Todo_Freely.Images.next.png" ) );
			done = Image.FromStream( assembly.GetManifestResourceStream( "Todo_Freely.Images.done.png" ) );
			hold = Image.FromStream( assembly.GetManifestResourceStream( "Todo_Freely.Images.pause.png" ) );
			someday = Image.FromStream( assembly.GetManifestResourceStream( "Todo_Freely.Images.someday.png" ) );

			nextActionToolStripMenuItem.Image = next;
			actionToolStripMenuItem.Image = action;
			doneToolStripMenuItem.Image = done;
			onHoldToolStripMenuItem.Image = hold;
			somedayMaybeToolStripMenuItem.Image = someday;
		}

		/// <summary>
		/// Collects every completed action old enough to purge and asks for confirmation, which is
		/// skipped when ConfirmOnDelete is off. It then records all of them as a single
		/// DeleteNodeCommand on the undo stack before detaching them.
		/// </summary>
		private void DeleteOldActions( )
		{
			_doneOldActions = new ArrayList( );
			foreach ( Node n in _model.Nodes )
			{
				DeleteOldChildren( n );
			}

			if ( _doneOldActions.Count > 0 )
			{
				if ( ConfirmDeletes( false ) )
				{
					// The TreeNodeAdv handles are looked up while the nodes are still attached,
					// before the loop below detaches them.
					TreeNodeAdv[] nodesToDelete = new TreeNodeAdv[_doneOldActions.Count];
					int i = 0;

					foreach ( Node n in _doneOldActions )
					{
						nodesToDelete[i] = viewTree.FindNodeByTag( n );
						++i;
					}

					CommandPerformed( new DeleteNodeCommand( this, nodesToDelete ) );

					Changed( false );

					// Setting Parent to null detaches each node from the model, and its subtree
					// goes with it.
					while ( _doneOldActions.Count > 0 )
					{
						( (Node)_doneOldActions[0] ).Parent = null;
						_doneOldActions.RemoveAt( 0 );
					}

					// The count is reported only when no confirmation was asked, so a purge never
					// passes unnoticed. i equals the number of nodes collected.
					if ( !Settings.ConfirmOnDelete )
					{
						if ( i == 1 )
							MessageBox.Show(
							"1 old completed action has been deleted.",
							"Todo Deleted Action",
							MessageBoxButtons.OK,
							MessageBoxIcon.Asterisk,
							MessageBoxDefaultButton.Button1 );
						else
							MessageBox.Show(
							i + " old completed actions have been deleted.",
							"Todo Deleted Actions",
							MessageBoxButtons.OK,
							MessageBoxIcon.Asterisk,
							MessageBoxDefaultButton.Button1 );
					}
				}
			}
		}

		/// <summary>
		/// Walks down from n. A node whose CompletedDate plus DeleteDoneActions days falls on or
		/// before today is collected, and its children are not visited because the whole subtree
		/// goes with it. For example, with 7 days, an action completed on day 3 is collected from
		/// day 10 on. A node never completed keeps MinValue and is always descended into.
		/// </summary>
		private void DeleteOldChildren( Node n )
		{
			if ( n.CompletedDate <= DateTime.MinValue || ( n.CompletedDate.AddDays( Settings.DeleteDoneActions ) ).Date > DateTime.Today )
			{
				foreach ( Node child in n.Nodes )
				{
					DeleteOldChildren( child );
				}
			}
			else
				_doneOldActions.Add( n );
		}

		/// <summary>
		/// Application.Idle fires once the message queue is empty, so OnLoaded runs after the form
		/// is first shown. It unsubscribes at once, so the startup alert opens only on that first
		/// idle.
		/// </summary>
		protected override void OnLoad( System.EventArgs args )
		{
			base.OnLoad( args );
			Application.Idle += OnLoaded;
		}

		private void OnLoaded( object sender, System.EventArgs args )
		{
			Application.Idle -= OnLoaded;
			if ( Settings.ShowAlertsOnStartup )
				_alertIcon.ForceClick( );
		}

		/// <summary>
		/// Fills in the stored icon and row height of every node after loading. AllNodes includes
		/// nested rows as well as top-level ones.
		/// </summary>
		private void SetNodes( )
		{
			foreach ( TreeNodeAdv tna in viewTree.AllNodes )
			{
				Node n = tna.Tag as Node;
				SetImage( n );
				SetHeight( n, tna );
			}
		}

		/// <summary>
		/// Computes a row's height, where 0 means hidden. Filtered rows are always hidden. With
		/// HideActionsUntilStartDate set, a row whose start date is after today is also hidden,
		/// unless Find highlights it or the date filter is a start-date choice (index 4 or 5),
		/// which must show exactly those rows. Top-level rows, whose parent's parent is null, get
		/// Level0Height; deeper rows get DefaultHeight. When tna is null, only the Node is updated.
		/// </summary>
		internal void SetHeight( Node n, TreeNodeAdv tna )
		{
			bool highlight = false;
			if ( _comboBoxDateFilter.SelectedIndex == 4 || _comboBoxDateFilter.SelectedIndex == 5 || n.Highlighted )
				highlight = true;

			// Operator precedence makes this (hide-until-start and not highlighted and future
			// start) or Filtered. A hidden row is also collapsed, so no children are shown under a
			// zero-height parent.
			if ( Settings.HideActionsUntilStartDate && !highlight && n.BeginDate.Date > DateTime.Today.Date || n.Filtered )
			{
				n.Height = 0;
				if ( tna != null )
				{
					tna.IsExpanded = false;
					tna.Height = 0;
				}
			}
			else if ( n.Parent.Parent == null )
			{
				n.Height = Settings.Level0Height;
				if ( tna != null )
					tna.Height = Settings.Level0Height;
			}
			else
			{
				n.Height = Settings.DefaultHeight;
				if ( tna != null )
					tna.Height = Settings.DefaultHeight;
			}
		}

		/// <summary>
		/// Maps Status to the icon in the first column. Status 5 is the Someday/Maybe state, which
		/// has no NodeStatus name in this code. Any other value leaves the current image unchanged.
		/// </summary>
		internal void SetImage( Node n )
		{
			switch ( n.Status )
			{
				case (int)NodeStatus.NotYetStarted:
				n.Image = next;
				break;

				case (int)NodeStatus.Started:
				n.Image = action;
				break;

				case (int)NodeStatus.Waiting:
				n.Image = hold;
				break;

				case (int)NodeStatus.Completed:
				n.Image = done;
				break;

				case 5:
				n.Image = someday;
				break;
			}
		}

		/// <summary>
		/// Reads the XML tree written by Save or CreateFile. If the file is missing it writes the
		/// tutorial file and, once that is written, calls itself once more, so the result covers
		/// both steps. Any read error shows a message and leaves the nodes loaded so far in the
		/// model.
		/// </summary>
		private bool LoadFile( )
		{
			bool success = true;
			viewTree.BeginUpdate( );
			if ( File.Exists( Settings.NotesFile ) )
			{
				XmlTextReader fileReader = new XmlTextReader( Settings.NotesFile );
				try
				{
					// parentIndex is the path to the Note currently open: child indexes joined by
					// '|', deepest first and root-level last. For example, '1|0' means child 1 of
					// root node 0. The path grows when a Note starts and loses its first segment
					// when one ends.
					string parentIndex = "";
					while ( fileReader.Read( ) )
					{
						Node n = new Node( );
						switch ( fileReader.NodeType )
						{
							#region case XmlNodeType.Element:
							case XmlNodeType.Element:
							switch ( fileReader.Name )
							{
								// Fields are read in any order until Text, which ends the scan.
								// Text must therefore come after the other fields and before any
								// child Note, which is the order WriteNotes uses.
								case "Note":
								while ( fileReader.Read( ) )
								{
									if ( fileReader.NodeType == XmlNodeType.Element && fileReader.Name == "BeginDate" )
									{
										fileReader.Read( );
										// Dates are written with DateTime.ToString and read back
										// with Convert.ToDateTime, both in the current culture. A
										// file written under one culture's date format may
										// therefore not read under another.
										n.BeginDate = Convert.ToDateTime( fileReader.Value );
									}
									else if ( fileReader.NodeType == XmlNodeType.Element && fileReader.Name == "DueDate" )
									{
										fileReader.Read( );
										n.DueDate = Convert.ToDateTime( fileReader.Value );
									}
									else if ( fileReader.NodeType == XmlNodeType.Element && fileReader.Name == "Status" )
									{
										fileReader.Read( );
										n.Status = Convert.ToInt32( fileReader.Value );
									}
									else if ( fileReader.NodeType == XmlNodeType.Element && fileReader.Name == "CompletedDate" )
									{
										fileReader.Read( );
										n.CompletedDate = Convert.ToDateTime( fileReader.Value );
									}
									else if ( fileReader.NodeType == XmlNodeType.Element && fileReader.Name == "Tags" )
									{
										fileReader.Read( );
										// Tags are stored as ',a,b,' with commas at both ends. The
										// empty pieces that Split yields for those end commas are
										// skipped.
										string tagsString = fileReader.Value.Trim( );
										if ( !string.IsNullOrEmpty( tagsString ) )
										{
											string[] tagsArray = tagsString.Split( ',' );

											foreach ( string tag in tagsArray )
											{
												if ( !string.IsNullOrEmpty( tag ) && !_tags.Contains( tag ) )
												{
													_tags.Add( tag );
												}
											}
										}

										n.Tags = tagsString;
									}
									else if ( fileReader.NodeType == XmlNodeType.Element && fileReader.Name == "Text" )
									{
										fileReader.Read( );
										n.Text = fileReader.Value;
										break;
									}
								}

								// Follows parentIndex from its last segment (the root-level index)
								// to its first, to reach the child collection of the open Note.
								// With '1|0', c becomes root node 0's children, then the children
								// of its child 1, and the new Note is added there.
								Collection<Node> c = _model.Nodes;
								string tempIndex = parentIndex;

								while ( !string.IsNullOrEmpty( tempIndex ) )
								{
									c = c[Convert.ToInt32( tempIndex.Substring( tempIndex.LastIndexOf( "|" ) + 1 ) )].Nodes;
									if ( tempIndex.LastIndexOf( "|" ) > 0 )
									{
										tempIndex = tempIndex.Remove( tempIndex.LastIndexOf( "|" ) );
									}
									else
									{
										tempIndex = "";
									}
								}

								c.Add( n );
								// The new Note becomes the open one by prepending its own index.
								// If c now holds 3 nodes, '1|0' turns into '2|1|0'.
								if ( string.IsNullOrEmpty( parentIndex ) )
								{
									parentIndex = ( _model.Nodes.Count - 1 ) + "";
								}
								else
								{
									parentIndex = ( c.Count - 1 ) + "|" + parentIndex;
								}
								break;
							}
							break;
							#endregion
							#region case XmlNodeType.EndElement:
							case XmlNodeType.EndElement:
							switch ( fileReader.Name )
							{
								case "Note":
								// Closing a Note drops the first, deepest segment, so '2|1|0'
								// becomes '1|0'. A single segment has no '|', so the path empties
								// and reading is back at the root.
								if ( parentIndex.LastIndexOf( "|" ) > 0 )
								{
									parentIndex = parentIndex.Remove( 0, parentIndex.IndexOf( "|" ) + 1 );
								}
								else
								{
									parentIndex = "";
								}
								break;
							}
							break;
							#endregion
						}
					}
				}
				catch ( Exception e )
				{
					MessageBox.Show( "Error loading file: " + e.Message, "Error Loading File", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
					success = false;
				}
				finally
				{
					// Closing the reader in finally releases the file after both success and
					// error.
					fileReader.Close( );
				}
			}
			else
			{
				success &= CreateFile( ) && LoadFile( );
			}

			// The BeginUpdate at the top pairs with this single EndUpdate. The recursive call in
			// the else branch makes its own nested pair.
			viewTree.EndUpdate( );
			return success;
		}

		/// <summary>
		/// Rewrites the whole notes file from the model, then marks the document saved. _neverSaved
		/// is set from the undo stack first: saving with an empty stack means that undoing back to
		/// an empty stack will again match the file.
		/// </summary>
		private bool Save( )
		{
			bool success = true;
			_neverSaved = _undo.Count == 0;

			XmlTextWriter fileWriter = null;
			try
			{
				fileWriter = new XmlTextWriter( Settings.NotesFile, new System.Text.UTF8Encoding( ) );
				fileWriter.Formatting = System.Xml.Formatting.Indented;
				fileWriter.WriteStartDocument( );
				fileWriter.WriteStartElement( "Notes" );
				// success stays false if WriteNotes hit an error. The partly written file is still
				// closed in finally.
				success &= WriteNotes( fileWriter, _model.Nodes );
				fileWriter.WriteEndElement( );
				fileWriter.WriteEndDocument( );
				fileWriter.Flush( );
			}
			catch ( Exception )
			{
				success = false;
			}
			finally
			{
				if ( fileWriter != null )
					fileWriter.Close( );
			}

			// On failure, Changed(false) keeps the asterisk, so closing the window still offers to
			// save.
			Changed( success );

			if ( !success )
				MessageBox.Show( "There was an error saving the file.", "Error saving file.", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification, false );
			return success;
		}

		/// <summary>
		/// Writes each node as a Note holding BeginDate, DueDate, CompletedDate, Status, Tags, Text
		/// and then its child Notes, which puts Text before the children as LoadFile needs. A
		/// failure inside a child's subtree makes the result false while this level keeps writing.
		/// An exception at this level stops its remaining siblings.
		/// </summary>
		private bool WriteNotes( XmlTextWriter fileWriter, Collection<Node> nodes )
		{
			bool success = true;

			try
			{
				foreach ( Node n in nodes )
				{
					// _noNode may sit among the root nodes while the filters hide everything; it
					// is skipped here.
					if ( !( n == _noNode ) )
					{
						fileWriter.WriteStartElement( "Note" );
						fileWriter.WriteElementString( "BeginDate", n.BeginDate.ToString( ) );
						fileWriter.WriteElementString( "DueDate", n.DueDate.ToString( ) );
						fileWriter.WriteElementString( "CompletedDate", n.CompletedDate.ToString( ) );
						fileWriter.WriteElementString( "Status", n.Status.ToString( ) );
						fileWriter.WriteElementString( "Tags", n.Tags );
						fileWriter.WriteElementString( "Text", n.Text );
						success &= WriteNotes( fileWriter, n.Nodes );
						fileWriter.WriteEndElement( );
					}
				}
			}
			catch ( Exception )
			{
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Writes the first-run tutorial in the same Note format that LoadFile reads: seven step
		/// Notes, each with description Notes nested inside, and each with Status and Text. Three
		/// descriptions carry a DueDate relative to today: tomorrow for one and yesterday for two.
		/// </summary>
		private bool CreateFile( )
		{
			bool success = true;

			XmlTextWriter fileWriter = null;
			try
			{
				fileWriter = new XmlTextWriter( Settings.NotesFile, new System.Text.UTF8Encoding( ) );
				fileWriter.Formatting = System.Xml.Formatting.Indented;
				fileWriter.WriteStartDocument( );
				fileWriter.WriteStartElement( "Notes" );

				// Step 1
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "1" );
				fileWriter.WriteElementString( "Text", "Step 1.  Create an action" );

				// Step 1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "There are two ways to create an action." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "One way is to right click anywhere and select New Action or New Sub-Action." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "The second way is to double click the white space below." );
				fileWriter.WriteEndElement( );
				// Closes the Step 1 Note opened above. Each step is one Note element that holds
				// its description Notes as children.
				fileWriter.WriteEndElement( );

				// Step 2
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Step 2.  Action status" );

				// Step 2 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "To change the status of an action, click on the icon to the left of it." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Change the status of Step 1 to done." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "There are 5 statuses: Next Action, Action, On Hold, Done, and Someday/Maybe." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteEndElement( );

				// Step 3
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Step 3.  Dates" );

				// Step 3 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				// DueDate is written before Text because LoadFile stops reading fields once it
				// reaches Text.
				fileWriter.WriteElementString( "DueDate", DateTime.Today.AddDays( 1 ).Date.ToString( ) );
				fileWriter.WriteElementString( "Text", "Change the due date of this action by clicking the date on the right." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Actions that are due today have their due dates highlighted in yellow." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Actions that are overdue have their due dates highlighted in red." );
				fileWriter.WriteElementString( "Text", "Actions that are due today have their due dates highlighted in yellow." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "You can enter a start date by using the same method." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "There is a setting in the options menu to hide actions until their start date." );

				// Step 3.1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "This can keep you focused on actions that need to be completed now." );
				fileWriter.WriteEndElement( );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "There is a button in the date pop up window to remove an actions date." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteEndElement( );


				// Step 4
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Step 4.  Filters" );

				// Step 4.1
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Tags" );

				// Step 4.1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "To create a tag, right click an action and hover over \"Tags\"." );
				fileWriter.WriteEndElement( );

				// Step 4.1.1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Then the tag you want to create in to the text box and hit enter." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Create a tag for this action." );
				fileWriter.WriteEndElement( );

				// Step 4.1.2 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "It appears to the right of the action, and on the bar at the bottom." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Click the tag you just created.  This displays actions with that tag." );
				fileWriter.WriteEndElement( );

				// Step 4.2 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "If you click 2 or more tags, actions with any one selected tag will appear." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteEndElement( );

				// Step 4.2 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "You can filter by action type, start and due date by using the menus above." );
				fileWriter.WriteEndElement( );

				// Step 4.3 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "If multiple filters are selected, actions that match all filters will be displayed." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteEndElement( );

				// Step 5.
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Step 5.  Find" );

				// Step 5.1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "To search for an action, start typing in the text box above labeled \"Find.\"" );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "You can press Ctrl+F or click in the search box to begin typing." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Searching will highlight actions that contain the text you type." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "If no filters are selected, searching will display only actions with that text." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteEndElement( );

				// Step 6.
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Step 6.  Alerts" );

				// Step 6.1 (Alert icon)
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "DueDate", DateTime.Today.AddDays( -1 ).ToString( ) );
				fileWriter.WriteElementString( "Text", "Click the yellow icon in the lower right corner to display the alerts." );
				fileWriter.WriteEndElement( );

				// Step 6.1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "DueDate", DateTime.Today.AddDays( -1 ).ToString( ) );
				fileWriter.WriteElementString( "Text", "An alert is created for every action or next action that is overdue." );
				fileWriter.WriteEndElement( );

				// Step 6.2 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "If you click view action the action will become visible on the screen." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "There are a few options for alerts in the settings window in the edit menu." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteEndElement( );

				// Step 7.
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Step 7.  Finish" );

				// Step 7.1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "You now know the main features of Todo Freely." );
				fileWriter.WriteEndElement( );

				// Step 7.1 Description
				fileWriter.WriteStartElement( "Note" );
				fileWriter.WriteElementString( "Status", "2" );
				fileWriter.WriteElementString( "Text", "Select the 7 steps and hit the delete key to delete them." );
				fileWriter.WriteEndElement( );

				fileWriter.WriteEndElement( );

				// Closes the Notes root element.
				fileWriter.WriteEndElement( );
				fileWriter.WriteEndDocument( );
				fileWriter.Flush( );
			}
			catch ( Exception e )
			{
				success = false;
				MessageBox.Show( "Error creating demo file: " + e.Message, "Error Creating Demo File", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
			}
			finally
			{
				if ( fileWriter != null )
					fileWriter.Close( );
			}

			return success;
		}

		private void saveToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			Save( );
		}

		/// <summary>
		/// Keeps the title asterisk and _changed in step. With false, it appends '*' once, however
		/// many edits follow. With true, it strips the asterisk and moves the save point: every
		/// command on both stacks loses its SavePoint flag, and only the top of the undo stack gets
		/// it, marking the history position that matches the file.
		/// </summary>
		private void Changed( bool justSaved )
		{
			if ( !justSaved )
			{
				if ( !_changed )
				{
					this.Text = this.Text + "*";
					_changed = true;
				}
			}
			else
			{
				_changed = false;

				if ( this.Text.EndsWith( "*" ) )
					this.Text = this.Text.Remove( this.Text.Length - 1, 1 );

				foreach ( Command c in _undo )
				{
					c.SavePoint = false;
				}

				foreach ( Command c in _redo )
				{
					c.SavePoint = false;
				}

				if ( _undo.Count > 0 )
				{
					_undo.Peek( ).SavePoint = true;
				}
			}
		}

		/// <summary>
		/// Records a command whose change has already been applied. Any new command empties the
		/// redo stack, because the undone commands no longer follow from the current state.
		/// </summary>
		private void CommandPerformed( Command c )
		{
			_undo.Push( c );

			if ( _redo.Count > 0 )
				_redo.Clear( );

			CheckUndoRedo( );
		}

		/// <summary>
		/// Reverses the top command and moves it to the redo stack. FollowUpCommand then recomputes
		/// the icons, heights and painting that depend on what changed.
		/// </summary>
		private void undoToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			if ( _undo.Count > 0 )
			{
				// Closes the label editor before the model changes under it.
				_nodeTextBox.EndEdit( false );

				Command c = _undo.Pop( );
				c.Undo( );

				_redo.Push( c );
				CheckUndoRedo( );

				FollowUpCommand( c );

				// The title is clean again when the new top of the undo stack is the save point,
				// or when the stack is empty and that state matches the file. Example: do A and B,
				// save (B gets SavePoint), then do C. Undoing C leaves B on top, so the asterisk
				// goes.
				if ( _undo.Count > 0 && _undo.Peek( ).SavePoint )
				{
					Changed( true );
				}
				else if ( _neverSaved && _undo.Count == 0 )
					Changed( true );
				else
				{
					Changed( false );
				}
			}
		}

		/// <summary>
		/// Refreshes derived state after undo or redo. A status change needs new icons. A
		/// start-date change needs new heights, because hide-until-start depends on that date, and
		/// new icons too. Date and tag changes need a repaint of their columns.
		/// </summary>
		private void FollowUpCommand( Command c )
		{
			if ( c is EditStatusCommand )
			{
				foreach ( TreeNodeAdv tna in ( (EditStatusCommand)c ).Nodes )
				{
					SetImage( tna.Tag as Node );
				}
			}

			if ( c is EditDateCommand )
			{
				EditDateCommand edc = (EditDateCommand)c;

				if ( edc.IsBeginDate )
				{
					foreach ( TreeNodeAdv tna in edc.Nodes )
					{
						SetHeight( tna.Tag as Node, tna );
						SetImage( tna.Tag as Node );
					}
				}
				this.Refresh( );
			}
			if ( c is EditTagsCommand )
				this.Refresh( );
		}

		private void CheckUndoRedo( )
		{
			if ( _undo.Count == 0 )
				undoToolStripMenuItem.Enabled = false;
			else
				undoToolStripMenuItem.Enabled = true;

			if ( _redo.Count == 0 )
				redoToolStripMenuItem.Enabled = false;
			else
				redoToolStripMenuItem.Enabled = true;
		}

		/// <summary>
		/// Mirrors undo: the redone command goes back on the undo stack, and the document is clean
		/// only if that command is the save point.
		/// </summary>
		private void redoToolStripMenuItem_Click( object sender, EventArgs e )
		{
			if ( _redo.Count > 0 )
			{
				_nodeTextBox.EndEdit( false );

				Command c = _redo.Pop( );
				c.Redo( );
				_undo.Push( c );

				CheckUndoRedo( );

				FollowUpCommand( c );

				// Peek cannot fail here, because a command was just pushed.
				if ( _undo.Peek( ).SavePoint )
				{
					Changed( true );
				}
				else
				{
					Changed( false );
				}
			}
		}

		/// <summary>
		/// Sets each tag item's check mark for the selection: Checked when every selected node has
		/// the tag, Indeterminate when only some do, Unchecked when none does. It first gathers
		/// every tag found on any selected node with value 1. It then sets a tag to 0 when some
		/// node lacks ',tag,'. Example: nodes ',a,b,' and ',a,' leave a Checked and b
		/// Indeterminate.
		/// </summary>
		private void DropDown_Opening( object sender, System.ComponentModel.CancelEventArgs e )
		{
			_isEditingTags = true;
			Dictionary<string, int> tags = new Dictionary<string, int>( );
			foreach ( TreeNodeAdv node in viewTree.SelectedNodes )
			{
				Node n = (Node)node.Tag;
				string[] tagsForNode = n.Tags.Split( ',' );
				foreach ( string s in tagsForNode )
				{
					if ( !tags.ContainsKey( s ) )
					{
						tags.Add( s, 1 );
					}
				}
			}

			foreach ( TreeNodeAdv node in viewTree.SelectedNodes )
			{
				ArrayList toZero = new ArrayList( tags.Count );
				Node n = (Node)node.Tag;
				foreach ( KeyValuePair<string, int> kvp in tags )
					if ( !n.Tags.Contains( "," + kvp.Key + "," ) && kvp.Value == 1 )
						toZero.Add( kvp.Key );
				foreach ( string s in toZero )
					tags[s] = 0;
			}

			for ( int i = 0; i < editTagsToolStripMenuItem.DropDownItems.Count; i++ )
			{
				if ( editTagsToolStripMenuItem.DropDownItems[i] is ToolStripMenuItem )
				{
					ToolStripMenuItem item = (ToolStripMenuItem)editTagsToolStripMenuItem.DropDownItems[i];

					// Setting CheckState raises CheckedChanged. _isEditingTags, set above, makes
					// tagMenu_CheckedChanged ignore it. The text box item is not a
					// ToolStripMenuItem and is skipped.
					item.CheckState = CheckState.Unchecked;
					if ( tags.ContainsKey( item.Text ) )
					{
						if ( tags[item.Text] == 1 )
							item.CheckState = CheckState.Checked; else
							item.CheckState = CheckState.Indeterminate;
					}
				}
			}

			_isEditingTags = false;
		}

		/// <summary>
		/// Builds one menu item and one tag-bar button for each known tag, sorted by name, then
		/// adds the text box for new tags last. textBox_KeyUp relies on the text box being the
		/// final item of the drop-down.
		/// </summary>
		private void LoadTags( )
		{
			_tags.Sort( );
			foreach ( string tag in _tags )
			{
				editTagsToolStripMenuItem.DropDown.Items.Add( CreateNewTagItem( tag ) );
				_tagBar.Items.Add( CreateNewTagButton( tag ) );
			}
			ToolStripTextBox textBox = new ToolStripTextBox( );
			textBox.KeyUp += new KeyEventHandler( textBox_KeyUp );
			textBox.AcceptsReturn = true;
			textBox.TextBox.Multiline = true;
			textBox.AcceptsTab = false;
			editTagsToolStripMenuItem.DropDown.Items.Add( textBox );
		}

		/// <summary>
		/// Tag-bar buttons toggle on click. Their Checked state is the tag filter: Refilter reads
		/// it, and _checkedTags mirrors it.
		/// </summary>
		private ToolStripButton CreateNewTagButton( string tag )
		{
			ToolStripButton button = new ToolStripButton( tag );
			button.CheckOnClick = true;
			button.ForeColor = Settings.TAG_BAR_UNCLICKED_TEXT_COLOR;
			button.BackColor = Settings.TAG_BAR_UNCLICKED_BACK_COLOR;
			button.Margin = new Padding( 10, 0, 0, 0 );
			button.CheckedChanged += new EventHandler( button_CheckedChanged );
			button.Click += new EventHandler( button_Click );
			return button;
		}

		/// <summary>
		/// Click follows only a user's toggle, so undo and redo, which set Checked, record nothing.
		/// </summary>
		private void button_Click( object sender, System.EventArgs e )
		{
			ToolStripButton button = (ToolStripButton)sender;
			CommandPerformed( new FilterCommand( this, button, button.Checked, !button.Checked, FilterCommand.FilterType.Tag ) );
		}

		/// <summary>
		/// Runs for every change of Checked, whatever set it, so _checkedTags and the filtered view
		/// follow the button state.
		/// </summary>
		private void button_CheckedChanged( object sender, System.EventArgs e )
		{
			ToolStripButton button = (ToolStripButton)sender;

			if ( button.Checked )
				_checkedTags.Add( button.Text );
			else
				_checkedTags.Remove( button.Text );
			Refilter( false );
		}

		/// <summary>
		/// Creates a tag when Return is pressed in the menu's text box. Trimming the text also
		/// drops the line break that Return adds to the multiline box.
		/// </summary>
		private void textBox_KeyUp( object sender, KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Return )
			{
				ToolStripTextBox textBox = (ToolStripTextBox)editTagsToolStripMenuItem.DropDown.Items[editTagsToolStripMenuItem.DropDown.Items.Count - 1];
				ToolStripMenuItem item = CreateNewTagItem( textBox.Text.Trim( ) );
				textBox.Clear( );
				// An empty name, or the name of a tag already in the menu, makes no new tag.
				if ( item.Text.Length == 0 )
					return;
				foreach ( ToolStripItem tagItem in editTagsToolStripMenuItem.DropDown.Items )
					if ( tagItem is ToolStripMenuItem && tagItem.Text == item.Text )
						return;
				// Inserting at Count - 1 keeps the text box last. Checking the new item then
				// raises tagMenu_CheckedChanged, which adds the tag to every selected node and
				// records an EditTagsCommand.
				editTagsToolStripMenuItem.DropDown.Items.Insert( editTagsToolStripMenuItem.DropDown.Items.Count - 1, item );
				item.CheckState = CheckState.Checked;
				_tagBar.Items.Add( CreateNewTagButton( item.Text ) );
				rightClickMenu.Focus( );
				e.Handled = true;
			}
		}

		/// <summary>
		/// Tag menu items toggle on click. MouseDown keeps the drop-down open for the next toggle,
		/// and CheckedChanged applies the change to the selection.
		/// </summary>
		private ToolStripMenuItem CreateNewTagItem( string text )
		{
			ToolStripMenuItem item = new ToolStripMenuItem( text );
			item.CheckOnClick = true;
			item.MouseDown += new MouseEventHandler( tagMenu_MouseDown );
			item.CheckedChanged += new EventHandler( tagMenu_CheckedChanged );
			return item;
		}

		/// <summary>
		/// Adds or removes one tag on every selected node and records the old and new tag strings
		/// as one EditTagsCommand. Adding 'c' to ',a,' gives ',a,c,', and adding it to an empty
		/// string gives ',c,'. Removing replaces ',tag,' with a single comma, so removing 'a' from
		/// ',a,b,' gives ',b,'. Matching the comma-wrapped name keeps 'work' from matching inside
		/// 'homework'.
		/// </summary>
		private void tagMenu_CheckedChanged( object sender, System.EventArgs e )
		{
			if ( !_isEditingTags )
			{
				ToolStripMenuItem item = (ToolStripMenuItem)sender;
				TreeNodeAdv[] nodesChanged = new TreeNodeAdv[viewTree.SelectedNodes.Count];
				string[] oldTags = new string[viewTree.SelectedNodes.Count];
				string[] newTags = new string[viewTree.SelectedNodes.Count];

				int i = 0;

				foreach ( TreeNodeAdv node in viewTree.SelectedNodes )
				{
					Node n = (Node)node.Tag;
					nodesChanged[i] = node;
					oldTags[i] = n.Tags;

					// Any check state other than Checked removes the tag from the selected nodes
					// that have it. Changed runs only when a node's string actually changes.
					if ( item.CheckState == CheckState.Checked && !n.Tags.Contains( "," + item.Text + ",") )
					{
						if ( string.IsNullOrEmpty( n.Tags ) )
							n.Tags = "," + item.Text + ",";
						else
							n.Tags = n.Tags + item.Text + ",";
						Changed( false );
					}
					else if ( n.Tags.Contains( "," + item.Text + "," ) )
					{
						n.Tags = n.Tags.Replace( "," + item.Text + ",", "," );
						Changed( false );
					}

					newTags[i] = n.Tags;
					i++;
				}

				CommandPerformed( new EditTagsCommand( this, nodesChanged, oldTags, newTags ) );
			}
		}

		/// <summary>
		/// Makes DropDown_Closing cancel the drop-down's next close, so several tags can be toggled
		/// in one visit.
		/// </summary>
		private void tagMenu_MouseDown( object sender, MouseEventArgs e )
		{
			_tagsCloseBool = false;
		}

		/// <summary>
		/// Starts a move drag carrying e.Item. DragDrop reads the data back as a TreeNodeAdv array.
		/// </summary>
		private void viewTree_ItemDrag( object sender, ItemDragEventArgs e )
		{
			TreeViewAdv tree = sender as TreeViewAdv;
			tree.DoDragDrop( e.Item, DragDropEffects.Move );
		}

		private void viewTree_DragEnter( object sender, DragEventArgs e )
		{
			e.Effect = DragDropEffects.Move;
		}

		/// <summary>
		/// Moves the dragged nodes and records one MoveCommand when any of them moved. Nodes that
		/// would become their own descendant are skipped in both branches.
		/// </summary>
		private void viewTree_DragDrop( object sender, DragEventArgs e )
		{
			TreeViewAdv tree = sender as TreeViewAdv;
			tree.BeginUpdate( );

			TreeNodeAdv[] nodesToMove = (TreeNodeAdv[])e.Data.GetData( typeof( TreeNodeAdv[] ) );

			// Data from outside the tree, or a drop on no row, moves nothing.
			if ( nodesToMove == null || tree.DropPosition.Node == null )
			{
				tree.EndUpdate( );
				return;
			}

			// The row under the pointer. For Inside it is the new parent; for Before and After it
			// is the sibling to place next to.
			Node newParent = tree.DropPosition.Node.Tag as Node;
			ArrayList nodes = new ArrayList( nodesToMove.Length );
			ArrayList indices = new ArrayList( nodesToMove.Length );
			ArrayList newIndices = new ArrayList( nodesToMove.Length );
			ArrayList oldParents = new ArrayList( nodesToMove.Length );
			TreeNodeAdv newParentAdv = null;
			// modifier counts the nodes already moved, so indices records where each node sat
			// before the move. When dragged siblings at 2 and 3 are moved in order, the first is
			// recorded at 2. The second has slid to 2 once the first left, and is recorded as 2 +
			// 1 = 3.
			int modifier = 0;

			// Inside: each accepted node is reparented under the drop row, and newIndices records
			// its position there.
			if ( tree.DropPosition.Position == NodePosition.Inside )
			{
				bool isExpanded = false;
				foreach ( TreeNodeAdv node in nodesToMove )
				{
					Node n = node.Tag as Node;

					//Cannot make node a parent of itself
					if ( !( n == newParent || n.Contains( newParent ) ) )
					{
						newParentAdv = tree.DropPosition.Node;
						nodes.Add( node );
						indices.Add( node.Index + modifier );
						oldParents.Add( node.Parent );
						Changed( false );
						n.Parent = newParent;
						SetHeight( n, node );
						isExpanded = true;
						newIndices.Add( n.Index );
						modifier++;
					}
				}

				// The drop row is expanded only when at least one node moved into it.
				if ( isExpanded )
					tree.DropPosition.Node.IsExpanded = true;
			}
			else
			{
				// Before and After insert among the drop row's siblings. nextNode is the node to
				// insert in front of: the drop row itself for Before, the node after it for After.
				Node targetParent = newParent.Parent;
				newParentAdv = tree.DropPosition.Node.Parent;
				Node nextNode = newParent;
				if ( tree.DropPosition.Position == NodePosition.After )
					nextNode = newParent.NextNode;

				// All movable nodes are detached first, so the insert position found below already
				// leaves them out.
				foreach ( TreeNodeAdv node in nodesToMove )
				{
					Node n = node.Tag as Node;

					//Cannot make node a parent of itself
					if ( !( n == targetParent || n.Contains( targetParent ) ) )
					{
						nodes.Add( node );
						oldParents.Add( node.Parent );
						indices.Add( node.Index + modifier );
						n.Parent = null;
						modifier++;
					}
				}

				// IndexOf gives -1 when nextNode is null (a drop after the last sibling) or was
				// itself among the detached nodes; in those cases nodes are appended at the end.
				// Otherwise index++ keeps the dropped nodes in their dragged order.
				int index = targetParent.Nodes.IndexOf( nextNode );

				foreach ( TreeNodeAdv node in nodesToMove )
				{
					Node n = node.Tag as Node;

					//Cannot make node a parent of itself
					if ( !( n == targetParent || n.Contains( targetParent ) ) )
					{
						if ( index == -1 )
						{
							Changed( false );
							targetParent.Nodes.Add( n );
						}
						else
						{
							Changed( false );
							targetParent.Nodes.Insert( index, n );
							index++;
						}
						newIndices.Add( n.Index );
					}
					SetHeight( n, node );
				}
			}

			// Nothing is recorded when every dragged node was refused.
			if ( nodes.Count > 0 )
				CommandPerformed( new MoveCommand( this, nodes, newParentAdv, oldParents, indices, newIndices ) );

			tree.EndUpdate( );
		}

		/// <summary>
		/// Opens the due-date picker at the click point, unless a picker is already open.
		/// Deactivate disposes the picker when focus leaves it, and Disposed clears _isPopped so
		/// another picker can open.
		/// </summary>
		private void _dueDate_OnMouseClick( object sender, TreeNodeAdvMouseEventArgs e )
		{
			if ( !_isPopped && e.Button == MouseButtons.Left )
			{
				_duePick = new NodeDateTimePicker( DUE_DATE_TEXT );
				_duePick.Deactivate += new EventHandler( _datePick_Deactivate );
				_duePick.Disposed += new EventHandler( pick_Disposed );
				_duePick.Calendar.DateSelected += new DateRangeEventHandler( DueCalendar_DateSelected );
				_duePick.NoDate.Click += new EventHandler( NoDate_Click );
				_isPopped = true;
				_duePick.Location = this.PointToScreen( e.Location );
				_duePick.Show( );
			}
		}

		/// <summary>
		/// Removes the due date of every selected node. DateTime.MinValue stands for no date here:
		/// the drawing code and the date filters test against it. The old dates go to
		/// EditDateCommand, paired by position with nodesEdited.
		/// </summary>
		private void NoDate_Click( object sender, EventArgs e )
		{

			TreeNodeAdv[] nodesEdited = new TreeNodeAdv[viewTree.SelectedNodes.Count];
			DateTime[] oldDates = new DateTime[viewTree.SelectedNodes.Count];

			int i = 0;
			foreach ( TreeNodeAdv tna in viewTree.SelectedNodes )
			{
				Node n = tna.Tag as Node;
				nodesEdited[i] = tna;
				oldDates[i] = n.DueDate;
				++i;

				n.DueDate = DateTime.MinValue;
			}
			CommandPerformed( new EditDateCommand( this, nodesEdited, oldDates, DateTime.MinValue, false ) );

			Changed( false );
			// Mono's LinkLabel repaints itself after Click returns, so the picker closes after.
			BeginInvoke( new MethodInvoker( _duePick.Dispose ) );
		}

		private void _datePick_Deactivate( object sender, EventArgs e )
		{
			( (NodeDateTimePicker)sender ).Dispose( );
		}

		/// <summary>
		/// Applies the picked day (e.Start, since the calendar reports a range) to every selected
		/// node. Due dates need no SetHeight, because row hiding depends only on the start date.
		/// </summary>
		private void DueCalendar_DateSelected( object sender, DateRangeEventArgs e )
		{
			TreeNodeAdv[] nodesEdited = new TreeNodeAdv[viewTree.SelectedNodes.Count];
			DateTime[] oldDates = new DateTime[viewTree.SelectedNodes.Count];

			int i = 0;
			foreach ( TreeNodeAdv tna in viewTree.SelectedNodes )
			{
				Node n = tna.Tag as Node;
				nodesEdited[i] = tna;
				oldDates[i] = n.DueDate;
				++i;

				n.DueDate = e.Start;
			}
			CommandPerformed( new EditDateCommand( this, nodesEdited, oldDates, e.Start, false ) );

			Changed( false );
			_duePick.Dispose( );
		}

		/// <summary>
		/// Works like the due-date picker, but keeps its own field so each handler disposes the
		/// right form.
		/// </summary>
		private void _beginDate_OnMouseClick( object sender, TreeNodeAdvMouseEventArgs e )
		{
			if ( !_isPopped && e.Button == MouseButtons.Left )
			{
				_beginPick = new NodeDateTimePicker( START_DATE_TEXT );
				_beginPick.Disposed += new EventHandler( pick_Disposed );
				_beginPick.Deactivate += new EventHandler( _datePick_Deactivate );
				_beginPick.Calendar.DateSelected += new DateRangeEventHandler( BeginCalendar_DateSelected );
				_beginPick.NoDate.Click += new EventHandler( BeginNoDate_Click );
				_isPopped = true;
				_beginPick.Location = this.PointToScreen( e.Location );
				_beginPick.Show( );
			}
		}

		/// <summary>
		/// Clearing a start date can unhide a row that was hidden until its start date, so
		/// SetHeight runs for each node and the tree is repainted.
		/// </summary>
		private void BeginNoDate_Click( object sender, EventArgs e )
		{

			TreeNodeAdv[] nodesEdited = new TreeNodeAdv[viewTree.SelectedNodes.Count];
			DateTime[] oldDates = new DateTime[viewTree.SelectedNodes.Count];

			int i = 0;
			foreach ( TreeNodeAdv tna in viewTree.SelectedNodes )
			{
				Node n = tna.Tag as Node;
				nodesEdited[i] = tna;
				oldDates[i] = n.BeginDate;
				++i;

				n.BeginDate = DateTime.MinValue;
				SetHeight( n, tna );
			}
			CommandPerformed( new EditDateCommand( this, nodesEdited, oldDates, DateTime.MinValue, true ) );

			Changed( false );
			// Mono's LinkLabel repaints itself after Click returns, so the picker closes after.
			BeginInvoke( new MethodInvoker( _beginPick.Dispose ) );
			this.Refresh( );
		}

		/// <summary>
		/// A new start date may hide or show a row under HideActionsUntilStartDate, so each node's
		/// height is recomputed here along with its icon.
		/// </summary>
		private void BeginCalendar_DateSelected( object sender, DateRangeEventArgs e )
		{
			TreeNodeAdv[] nodesEdited = new TreeNodeAdv[viewTree.SelectedNodes.Count];
			DateTime[] oldDates = new DateTime[viewTree.SelectedNodes.Count];

			int i = 0;
			foreach ( TreeNodeAdv tna in viewTree.SelectedNodes )
			{
				Node n = tna.Tag as Node;
				nodesEdited[i] = tna;
				oldDates[i] = n.BeginDate;
				++i;

				n.BeginDate = e.Start;
				SetHeight( n, tna );
				SetImage( n );
			}
			CommandPerformed( new EditDateCommand( this, nodesEdited, oldDates, e.Start, true ) );

			Changed( false );
			_beginPick.Dispose( );
		}

		private void pick_Disposed( object sender, EventArgs e )
		{
			_isPopped = false;
		}

		/// <summary>
		/// Shows the status menu at the icon. The choice applies to the whole selection in
		/// IconMenuItemClick, not only to the clicked row.
		/// </summary>
		private void _nodeIcon_OnMouseClick( object sender, TreeNodeAdvMouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				iconMenu.Tag = e.Node;
				iconMenu.Show( this.PointToScreen( e.Location ), ToolStripDropDownDirection.BelowRight );
			}
		}

		/// <summary>
		/// Sets one status on every selected node, refreshes its icon and records one
		/// EditStatusCommand with each node's old status. Completed stamps CompletedDate with
		/// today, and the startup purge later counts from that date. Any other status resets
		/// CompletedDate to MinValue, which takes the node out of that purge.
		/// </summary>
		private void IconMenuItemClick( int newStatus )
		{
			Changed( false );

			TreeNodeAdv[] nodesToChange = new TreeNodeAdv[viewTree.SelectedNodes.Count];
			int[] oldStatuses = new int[viewTree.SelectedNodes.Count];
			int i = 0;
			foreach ( TreeNodeAdv node in viewTree.SelectedNodes )
			{
				Node currentNode = (Node)node.Tag;
				nodesToChange[i] = node;
				oldStatuses[i] = currentNode.Status;

				currentNode.Status = newStatus;
				SetImage( currentNode );

				if ( currentNode.Status == (int)NodeStatus.Completed )
					currentNode.CompletedDate = DateTime.Today;
				else
					currentNode.CompletedDate = DateTime.MinValue;
				i++;
			}

			CommandPerformed( new EditStatusCommand( this, nodesToChange, oldStatuses, newStatus ) );
		}

		private void nextActionToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			IconMenuItemClick( (int)NodeStatus.NotYetStarted );
		}

		private void actionToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			IconMenuItemClick( (int)NodeStatus.Started );
		}

		private void onHoldToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			IconMenuItemClick( (int)NodeStatus.Waiting );
		}

		private void doneToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			IconMenuItemClick( (int)NodeStatus.Completed );
		}

		private void somedayMaybeToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			IconMenuItemClick( 5 );
		}

		/// <summary>
		/// Cancels exactly one close after a tag item was pressed, then rearms so the next close
		/// goes through.
		/// </summary>
		private void DropDown_Closing( object sender, ToolStripDropDownClosingEventArgs e )
		{
			if ( !_tagsCloseBool )
			{
				e.Cancel = true;
				_tagsCloseBool = true;
			}
		}

		/// <summary>
		/// Clears the start date of each selected node and repaints. Unlike the date pickers, it
		/// pushes no command onto the undo stack.
		/// </summary>
		private void removeStartDateToolStripMenuItem_Click( object sender, EventArgs e )
		{
			foreach ( TreeNodeAdv node in viewTree.SelectedNodes )
			{
				( node.Tag as Node ).BeginDate = DateTime.MinValue;
			}
			Changed( false );
			this.Refresh( );
		}

		private void removeDueDateToolStripMenuItem_Click( object sender, EventArgs e )
		{
			foreach ( TreeNodeAdv node in viewTree.SelectedNodes )
			{
				( node.Tag as Node ).DueDate = DateTime.MinValue;
			}
			Changed( false );
			this.Refresh( );
		}

		private void editToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			_nodeTextBox.BeginEdit( );
		}

		/// <summary>
		/// A right click anywhere in the tree opens the context menu. Over empty space, New
		/// Sub-Action is disabled because there is no row to add under.
		/// </summary>
		private void viewTree_MouseClick( object sender, MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Right )
			{
				if ( viewTree.GetNodeAt( e.Location ) == null )
					newSubnoteToolStripMenuItem.Enabled = false;
				else
					newSubnoteToolStripMenuItem.Enabled = true;
				rightClickMenu.Show( this.PointToScreen( e.Location ), ToolStripDropDownDirection.BelowRight );
			}
		}

		/// <summary>
		/// A double click on empty space, below the toolbar plus column header height, adds a
		/// top-level action just as New Action does (option 1).
		/// </summary>
		private void viewTree_MouseDoubleClick( object sender, MouseEventArgs e )
		{
			if ( viewTree.GetNodeAt( e.Location ) == null && e.Y > toolBar.Height + viewTree.ColumnHeaderHeight )
			{
				newNote( 1 );
			}
		}

		private void newNoteToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			newNote( 1 );
		}

		private void newSubnoteToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			newNote( 2 );
		}

		/// <summary>
		/// Here the command's own Do makes the model change, and the command is pushed afterwards.
		/// Option 1 comes from New Action and double clicks, option 2 from New Sub-Action.
		/// </summary>
		private void newNote( int option )
		{
			Changed( false );

			AddNodeCommand adc = new AddNodeCommand( this, option );
			adc.Do( );
			CommandPerformed( adc );

			this.Refresh( );
		}

		private void deleteActionToolStripMenuItem_Click( object sender, System.EventArgs e )
		{
			DeletePressed( );
		}

		/// <summary>
		/// Styles every cell of the four text controls before it is drawn. Level 1 is a top-level
		/// row. Settings apply in order, with later ones winning: font and color by level and
		/// completion, then the selected-text color, then a due-date background in the due column,
		/// then the Find highlight on non-date cells, and last the tag column's own font and color.
		/// </summary>
		private void _nodeTextBox_DrawText( object sender, DrawEventArgs e )
		{
			Node n = (Node)e.Node.Tag;
			NodeTextBox node = (NodeTextBox)sender;

			#region Level 0

			// set the text color and font for every column in every level
			if ( e.Node.Level == 1 )
			{
				if ( n.Status == (int)NodeStatus.Completed )
				{
					e.Font = Settings.Level0FontDone;
					e.TextColor = Settings.Level0ColorDone;
				}
				else
				{
					e.Font = Settings.Level0Font;
					e.TextColor = Settings.Level0Color;
				}

				#region Selected
				if ( e.Node.IsSelected )
				{
					e.TextColor = Settings.Level0SelectedTextColor;
				}
				#endregion
				#region Level 0 date
				// Only the due-date column is tinted: overdue rows take PastDueBrush and rows due
				// today take TodayDueBrush. A MinValue due date means no date and gets no tint.
				if ( node.IsDueDate && n.DueDate != DateTime.MinValue )
				{
					if ( n.Overdue )
						e.BackgroundBrush = Settings.PastDueBrush;
					else if ( n.DueDate.Date == DateTime.Today )
						e.BackgroundBrush = Settings.TodayDueBrush;
				}
				#endregion
			}
			#endregion
			#region Other levels

			else
			{
				if ( n.Status == (int)NodeStatus.Completed )
				{
					e.Font = Settings.DefaultFontDone;
					e.TextColor = Settings.DefaultColorDone;
				}
				else
				{
					e.Font = Settings.DefaultFont;
					e.TextColor = Settings.DefaultColor;
				}

				#region Selected
				if ( e.Node.IsSelected )
				{
					e.TextColor = Settings.DefaultSelectedTextColor;
				}
				#endregion
				#region Other levels date
				if ( node.IsDueDate && n.DueDate != DateTime.MinValue )
				{
					if ( n.Overdue )
						e.BackgroundBrush = Settings.PastDueBrush;
					else if ( n.DueDate.Date == DateTime.Today )
						e.BackgroundBrush = Settings.TodayDueBrush;
				}
				#endregion
			}
			#endregion

			#region Highlight
			// The highlight also resets the text color to the level's normal color, replacing the
			// selected-text color over HighlightBrush.
			if ( n.Highlighted && !node.IsDate )
			{
				e.BackgroundBrush = Settings.HighlightBrush;
				if ( e.Node.Level == 1 )
				{
					e.TextColor = Settings.Level0Color;
				}
				else
				{
					e.TextColor = Settings.DefaultColor;
				}
			}
			#endregion

			#region Tags
			if ( node.IsTags )
			{
				if ( e.Node.Level == 1 )
				{
					e.Font = Settings.Level0TagTextFont;
					e.TextColor = Settings.Level0TagColor;

				}
				else
				{
					e.Font = Settings.DefaultTagTextFont;
					e.TextColor = Settings.DefaultTagColor;
				}

				if ( n.Highlighted )
				{
					e.BackgroundBrush = Settings.HighlightBrush;
				}

			}
			#endregion
		}

		/// <summary>
		/// On minimize, the taskbar button is hidden when MinimizeToSystemTray is set, and the tray
		/// icon then restores the window. Otherwise the action column takes the form width less 277
		/// pixels, so a form 1000 pixels wide gives 723.
		/// </summary>
		private void Todo_Resize( object sender, EventArgs e )
		{

			if ( WindowState == FormWindowState.Minimized )
			{
				if ( Settings.MinimizeToSystemTray )
					ShowInTaskbar = false;
			}
			else
				_columnAction.Width = this.Width - 277;
		}

		private void _systemTrayIcon_MouseClick( object sender, MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				if ( WindowState != FormWindowState.Minimized )
				{
					WindowState = FormWindowState.Minimized;
				}
				else
				{
					ShowInTaskbar = true;
					WindowState = FormWindowState.Normal;
					this.Activate( );
				}
			}
		}

		/// <summary>
		/// Asks only when there are unsaved changes. Yes saves, and the window stays open if the
		/// save fails. Cancel keeps the window open. No closes without saving.
		/// </summary>
		private void Todo_FormClosing( object sender, FormClosingEventArgs e )
		{
			if ( _changed )
			{
				DialogResult result = MessageBox.Show( "Would you like to save your changes before closing?", "Save Changes?", MessageBoxButtons.YesNoCancel,
					 MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 );
				if ( result == DialogResult.Yes )
				{
					if ( !Save( ) )
						e.Cancel = true;
				}
				else if ( result == DialogResult.Cancel )
					e.Cancel = true;
			}
			// Mono otherwise finalizes a visible tray icon after the display has closed, and the
			// process does not end.
			if ( !e.Cancel )
				_systemTrayIcon.Visible = false;
		}

		/// <summary>
		/// Refilters on key codes 32 through 127 and on Backspace. KeyValue is the key code, not
		/// the typed character, so letters (65 to 90), digits, Space, the arrows (37 to 40) and
		/// Delete (46) all qualify, while Shift (16) or Control (17) alone does not.
		/// </summary>
		private void _textboxFind_KeyUp( object sender, KeyEventArgs e )
		{
			if ( e.KeyValue > 31 && e.KeyValue < 128 || e.KeyCode == Keys.Back )
			{
				Refilter( false );
			}
		}

		/// <summary>
		/// Shows the find box in HighlightColor for 2000 ms. Each call makes its own timer, which
		/// stops on its first tick and resets the color to white.
		/// </summary>
		private void FlashFindBox( )
		{
			Timer timer = new Timer( );
			timer.Interval = 2000;
			timer.Tick += new EventHandler( timer_Tick );
			_textboxFind.BackColor = Settings.HighlightColor;
			timer.Start( );
		}

		private void timer_Tick( object sender, EventArgs e )
		{
			( sender as Timer ).Stop( );
			_textboxFind.BackColor = Color.White;
		}

		/// <summary>
		/// Find-only filter. A row stays visible if its text contains the find text, ignoring case,
		/// or if any descendant's text does. Matching rows are highlighted; rows kept only for a
		/// matching descendant are shown without highlight. Every row is reset first, and each
		/// visible row is expanded so the matches below it show.
		/// </summary>
		private bool FilterByKeywords( TreeNodeAdv tna, Node n, bool parentIsUnfilteredKeywords )
		{
			bool childrenAreUnfiltered = false;
			n.Highlighted = false;
			n.Filtered = false;
			tna.IsExpanded = false;
			bool isUnfiltered = n.Text.ToLower( ).Contains( _textboxFind.Text.ToLower( ) );
			foreach ( TreeNodeAdv n2 in tna.Children )
			{
				// The recursive call is written before ||, so every child is visited even after an
				// earlier one has matched.
				childrenAreUnfiltered = FilterByKeywords( n2, (Node)n2.Tag, isUnfiltered ) || childrenAreUnfiltered;
			}
			if ( isUnfiltered || childrenAreUnfiltered )
			{
				tna.IsExpanded = true;
				n.Highlighted = isUnfiltered;
			}
			else
				n.Filtered = true;
			SetHeight( n, tna );
			return !n.Filtered;
		}

		/// <summary>
		/// Under the other filters, Find only highlights: a row is marked if it is visible and its
		/// text contains the find text, ignoring case.
		/// </summary>
		private void Highlight( Node n )
		{
			n.Highlighted = !n.Filtered && !string.IsNullOrEmpty( _textboxFind.Text ) && n.Text.ToLower( ).Contains( _textboxFind.Text.ToLower( ) );
		}

		private void _comboboxActionFilter_DropDownClosed( object sender, System.EventArgs e )
		{
			viewTree.Focus( );
		}

		/// <summary>
		/// Recomputes the visibility of every row from the tag bar, both combo boxes and the find
		/// box. With nothing set, it clears all filtering. With only find text, it uses
		/// FilterByKeywords. Otherwise FilterChildren applies all three filters, and the find text
		/// only highlights. focus returns keyboard focus to the tree after a combo box change.
		/// </summary>
		internal void Refilter( bool focus )
		{
			bool hasCheckedTags = false;
			foreach ( ToolStripItem item in _tagBar.Items )
			{
				if ( item is ToolStripButton )
				{
					ToolStripButton button = (ToolStripButton)item;
					if ( button.Checked )
					{
						hasCheckedTags = true;
						break;
					}
				}
			}

			int i = 0;
			// True if any root row stays visible. The first root's result is assigned, and later
			// results are or-ed in. With no root rows at all, it stays true.
			bool thereAreRootNodes = true;
			foreach ( TreeNodeAdv tna in viewTree.Root.Children )
			{
				Node n = (Node)tna.Tag;

				if ( !hasCheckedTags && _comboboxActionFilter.SelectedIndex == 0 && _comboBoxDateFilter.SelectedIndex == 0 && string.IsNullOrEmpty( _textboxFind.Text ) )
				{
					UnfilterAll( tna, n );
					SetHeight( n, tna );
				}
				else
				{
					if ( !hasCheckedTags && _comboboxActionFilter.SelectedIndex == 0 && _comboBoxDateFilter.SelectedIndex == 0 )
					{
						if ( i == 0 )
							thereAreRootNodes = FilterByKeywords( tna, n, false );
						else
							thereAreRootNodes |= FilterByKeywords( tna, n, false );
					}
					else
					{
						if ( i == 0 )
							thereAreRootNodes = FilterChildren( tna, n, false, false, false );
						else
							thereAreRootNodes |= FilterChildren( tna, n, false, false, false );
					}
				}
				++i;
			}

			// When everything is filtered out, the _noNode message row is added at root level and
			// the tree is disabled so that row cannot be edited. Remove simply returns false when
			// the row is absent.
			if ( !thereAreRootNodes )
			{
				_model.Nodes.Add( _noNode );
				_noNode.Height = Settings.Level0Height;
				viewTree.FindNodeByTag( _noNode ).Height = Settings.Level0Height;
				viewTree.Enabled = false;
			}
			else
			{
				viewTree.Enabled = true;
				_model.Nodes.Remove( _noNode );
			}

			if ( focus )
				viewTree.Focus( );
			this.Refresh( );
		}

		/// <summary>
		/// Clears the filter and highlight marks over the whole subtree, collapses it and
		/// recomputes heights, children first.
		/// </summary>
		private void UnfilterAll( TreeNodeAdv tna, Node n )
		{
			tna.IsExpanded = false;
			n.Filtered = false;
			n.Highlighted = false;
			foreach ( TreeNodeAdv tn in tna.Children )
			{
				UnfilterAll( tn, (Node)tn.Tag );
			}
			SetHeight( n, tna );
		}

		/// <summary>
		/// A row passes if it carries any checked tag, so the checked tags are or-ed. The
		/// comma-wrapped match keeps 'work' from matching ',homework,'.
		/// </summary>
		private bool ShouldBeUnfilteredByTag( Node n )
		{
			bool shouldBeUnfiltered = false;

			foreach ( string tag in _checkedTags )
			{
				if ( n.Tags.Contains( "," + tag + "," ) )
				{
					shouldBeUnfiltered = true;
					break;
				}
			}

			return shouldBeUnfiltered;
		}

		/// <summary>
		/// Applies the tag, date and action filters together. A row is shown when it passes all
		/// three, or when any descendant is shown. Passing by tag or by date is inherited: once a
		/// row passes, its whole subtree passes that filter. Passing by action is inherited only in
		/// the cases ShouldBeUnfilteredByAction allows. Every child is visited, because the
		/// recursive call comes before ||.
		/// </summary>
		private bool FilterChildren( TreeNodeAdv tna, Node n, bool parentIsUnfilteredDates, bool parentIsUnfilteredActions, bool parentIsUnfiliteredByTag )
		{
			bool childrenAreFiltered = false;
			n.Highlighted = false;
			n.Filtered = false;
			tna.IsExpanded = false;
			// With no checked tags, every row passes the tag test.
			bool thisShouldBeUnfilteredByTag = ( _checkedTags.Count == 0 || parentIsUnfiliteredByTag ) ? true : ShouldBeUnfilteredByTag( n );
			bool thisShouldBeUnfilteredByDate = parentIsUnfilteredDates || ShouldBeUnfilteredByDate( n );
			bool thisShouldBeUnfilteredByAction = ShouldBeUnfilteredByAction( tna, n, parentIsUnfilteredActions );

			foreach ( TreeNodeAdv n2 in tna.Children )
			{
				childrenAreFiltered = FilterChildren( n2, (Node)n2.Tag, thisShouldBeUnfilteredByDate, thisShouldBeUnfilteredByAction, thisShouldBeUnfilteredByTag ) || childrenAreFiltered;
			}

			if ( childrenAreFiltered )
				tna.IsExpanded = true;
			else if ( !( thisShouldBeUnfilteredByAction && thisShouldBeUnfilteredByDate && thisShouldBeUnfilteredByTag ) )
			{
				n.Filtered = true;
				tna.IsExpanded = false;
			}
			else
				tna.IsExpanded = true;
			Highlight( n );
			SetHeight( n, tna );
			return !n.Filtered;
		}

		private void _comboboxActionFilter_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			Refilter( true );
		}

		/// <summary>
		/// The index follows the action filter's items in InitializeComponent. 1 'Next Actions'
		/// keeps next actions, plus started ones under a passing parent. 2 'Done Actions' keeps
		/// completed rows, or any row under a passing parent. 3 keeps next actions, top-level
		/// started ones and started ones under a passing parent. 4 keeps rows on hold or with
		/// status 5, or any row under a passing parent.
		/// </summary>
		private bool ShouldBeUnfilteredByAction( TreeNodeAdv tna, Node n, bool parentShouldBeUnfilteredByAction )
		{
			switch ( _comboboxActionFilter.SelectedIndex )
			{
				case 0:
				return true;

				case 1:
				if ( n.Status == (int)NodeStatus.NotYetStarted )
					return true;
				else if ( n.Status == (int)NodeStatus.Started )
					return parentShouldBeUnfilteredByAction;
				else
					return false;

				case 2:
				if ( n.Status == (int)NodeStatus.Completed )
					return true;
				return parentShouldBeUnfilteredByAction;

				case 3:
				if ( n.Status == (int)NodeStatus.NotYetStarted )
					return true;
				else if ( n.Status == (int)NodeStatus.Started && tna.Level == 1 )
					return true;
				else if ( n.Status == (int)NodeStatus.Started )
					return parentShouldBeUnfilteredByAction;
				else
					return false;

				case 4:
				if ( n.Status == (int)NodeStatus.Waiting || n.Status == 5 )
					return true;
				return parentShouldBeUnfilteredByAction;
				default:
				return false;
			}
		}

		private void _comboBoxDateFilter_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			Refilter( true );
		}

		/// <summary>
		/// The index follows the date filter's items. 1 keeps rows that are overdue or due today. 2
		/// and 3 keep due dates from today through 3 or 7 days ahead, inclusive, so on day 10
		/// option 2 accepts days 10 to 13. Rows with no due date (MinValue) fail options 1 to 3.
		/// Options 4 and 5 test the start date the same way, and a MinValue start date falls before
		/// today and fails.
		/// </summary>
		private bool ShouldBeUnfilteredByDate( Node n )
		{
			switch ( _comboBoxDateFilter.SelectedIndex )
			{
				case 0:
				return true;
				case 1:
				if ( n.DueDate == DateTime.MinValue )
					return false;
				if ( n.Overdue || n.DueDate.Date == DateTime.Today.Date )
					return true;
				return false;

				case 2:
				if ( n.DueDate == DateTime.MinValue )
					return false;
				if ( n.DueDate.Date >= DateTime.Today.Date && n.DueDate.Date <= DateTime.Today.Date.AddDays( 3 ) )
					return true;
				return false;

				case 3:
				if ( n.DueDate == DateTime.MinValue )
					return false;
				if ( n.DueDate.Date >= DateTime.Today.Date && n.DueDate.Date <= DateTime.Today.Date.AddDays( 7 ) )
					return true;
				return false;

				case 4:
				if ( n.BeginDate.Date >= DateTime.Today.Date && n.BeginDate.Date <= DateTime.Today.Date.AddDays( 3 ) )
					return true;
				return false;

				case 5:
				if ( n.BeginDate.Date >= DateTime.Today.Date && n.BeginDate.Date <= DateTime.Today.Date.AddDays( 7 ) )
					return true;
				return false;
				default:
				return false;
			}
		}

		/// <summary>
		/// Keeps a single Options window: a second click only focuses it. _options is cleared on
		/// dispose, so the next click creates a fresh window.
		/// </summary>
		private void optionsToolStripMenuItem_Click( object sender, EventArgs e )
		{
			if ( _options == null )
			{
				_options = new Options( );
				_options._hideActionsCheckBox.CheckedChanged += new EventHandler( _hideActionsCheckBox_CheckedChanged );
				_options.Disposed += new EventHandler( _options_Disposed );
				_options.Show( );
			}
			else
				_options.Focus( );
		}

		/// <summary>
		/// Toggling the hide-until-start setting changes which rows are hidden, so every row's
		/// height is recomputed at once.
		/// </summary>
		private void _hideActionsCheckBox_CheckedChanged( object sender, EventArgs e )
		{
			foreach ( TreeNodeAdv tna in viewTree.AllNodes )
			{
				SetHeight( tna.Tag as Node, tna );
			}
			if ( _model.Nodes.Count > 0 )
				SetImage( _model.Nodes[0] );
		}

		/// <summary>
		/// Settings are saved when the Options window is disposed, and the reference is cleared for
		/// the next open.
		/// </summary>
		private void _options_Disposed( object sender, EventArgs e )
		{
			Settings.Save( );
			_options = null;
		}

		private void exitToolStripMenuItem1_Click( object sender, EventArgs e )
		{
			this.Close( );
		}

		/// <summary>
		/// Double-clicking the tags part of a row edits the action text, because the tags cell
		/// itself is not editable.
		/// </summary>
		private void _tagTextBox_OnMouseDoubleClick( object sender, TreeNodeAdvMouseEventArgs e )
		{
			_nodeTextBox.BeginEdit( );
		}

		/// <summary>
		/// Each label edit marks the document changed and is recorded with its old and new text.
		/// </summary>
		private void _nodeTextBox_LabelChanging( object sender, LabelChangedEventArgs e )
		{
			Changed( false );
			CommandPerformed( new EditLabelCommand( this, e.Node, e.OldLabel, e.NewLabel ) );
		}

		/// <summary>
		/// Delete removes the selection. Ctrl+F, with no other modifier, moves to the find box and
		/// flashes it.
		/// </summary>
		private void treeView_KeyUp( object sender, KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Delete )
			{
				DeletePressed( );
			}
			else if ( e.KeyCode == Keys.F && e.Modifiers == Keys.Control )
			{
				_textboxFind.Focus( );
				FlashFindBox( );
			}
		}

		/// <summary>
		/// Deletes the selected rows after confirmation. The command is created before any node is
		/// detached, while SelectedNodes still lists them. The loop relies on each detach taking
		/// that node out of SelectedNodes; otherwise it would not end.
		/// </summary>
		private void DeletePressed( )
		{
			if ( viewTree.SelectedNodes.Count > 0 && ConfirmDeletes( true ) )
			{
				CommandPerformed( new DeleteNodeCommand( this ) );
				while ( viewTree.SelectedNodes.Count > 0 )
				{
					Changed( false );
					Node n = (Node)viewTree.SelectedNodes[0].Tag;
					n.Parent = null;
				}
			}
		}

		/// <summary>
		/// Returns true at once when ConfirmOnDelete is off. Otherwise it asks. With isSelected
		/// true, the message names the selection: a single action's text cut to 100 characters plus
		/// '...', or the count. With false, it asks about old completed actions for the startup
		/// purge.
		/// </summary>
		private bool ConfirmDeletes( bool isSelected )
		{
			bool confirm = true;
			if ( Settings.ConfirmOnDelete )
			{
				string message = "Are you sure you want to delete ";
				if ( isSelected )
				{
					if ( viewTree.SelectedNodes.Count > 1 )
						message += viewTree.SelectedNodes.Count + " actions?";
					else
					{
						Node n = (Node)viewTree.SelectedNodes[0].Tag;
						if ( n.Text.Length > 100 )
							message += "\"" + n.Text.Substring( 0, 100 ) + "...\"";
						else
							message += "\"" + n.Text + "\"";
					}
				}
				else
					message += "old completed actions?";

				DialogResult result = MessageBox.Show(
							message,
							"Todo Confirm Delete Action",
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button1 );
				confirm = result == DialogResult.Yes;
			}
			return confirm;
		}

		/// <summary>
		/// Restores the window from the tray menu, showing the taskbar button again first.
		/// </summary>
		private void systemTrayRightClickOpen_Click( object sender, EventArgs e )
		{
			ShowInTaskbar = true;
			WindowState = FormWindowState.Normal;
			Activate( );
		}

		private void systemTrayRightClickExit_Click( object sender, EventArgs e )
		{
			Close( );
		}


		/// <summary>
		/// Disposes the designer container, which owns the context menus and the tray icon created
		/// with it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose( );
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout. The item order of the date and action filter combo boxes must match the
		/// indices tested in ShouldBeUnfilteredByDate, ShouldBeUnfilteredByAction and SetHeight.
		/// Model is left null here; the constructor assigns it after this method runs.
		/// </summary>
		private void InitializeComponent( )
		{
			this.components = new System.ComponentModel.Container( );
			this.iconMenu = new System.Windows.Forms.ContextMenuStrip( this.components );
			this.nextActionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.onHoldToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.doneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.somedayMaybeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.rightClickMenu = new System.Windows.Forms.ContextMenuStrip( this.components );
			this.newNoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.newSubnoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator( );
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.deleteActionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.removeStartDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.removeDueDateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator( );
			this.editTagsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this._systemTrayIcon = new System.Windows.Forms.NotifyIcon( this.components );
			this.toolBar = new System.Windows.Forms.ToolStrip( );
			this._fileStrip = new System.Windows.Forms.ToolStripDropDownButton( );
			this.saveToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem( );
			this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem( );
			this._comboBoxDateFilter = new System.Windows.Forms.ToolStripComboBox( );
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator( );
			this._comboboxActionFilter = new System.Windows.Forms.ToolStripComboBox( );
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator( );
			this._textboxFind = new System.Windows.Forms.ToolStripTextBox( );
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel( );
			this._editStrip = new System.Windows.Forms.ToolStripDropDownButton( );
			this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator( );
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
			this._tagBar = new System.Windows.Forms.ToolStrip( );
			this.viewTree = new Aga.Controls.Tree.TreeViewAdv( );
			this._columnAction = new Aga.Controls.Tree.TreeColumn( );
			this._columnBeginDate = new Aga.Controls.Tree.TreeColumn( );
			this._columnDueDate = new Aga.Controls.Tree.TreeColumn( );
			this.systemTrayRightClick = new System.Windows.Forms.ContextMenuStrip( this.components );
			this.systemTrayRightClickOpen = new System.Windows.Forms.ToolStripMenuItem( );
			this.systemTrayRightClickExit = new System.Windows.Forms.ToolStripMenuItem( );
			this.iconMenu.SuspendLayout( );
			this.rightClickMenu.SuspendLayout( );
			this.toolBar.SuspendLayout( );
			this.systemTrayRightClick.SuspendLayout( );
			this.SuspendLayout( );
			// 
			// iconMenu
			// 
			this.iconMenu.ImageScalingSize =
				new System.Drawing.Size( 16, 12 );
			this.iconMenu.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.nextActionToolStripMenuItem,
            this.actionToolStripMenuItem,
            this.onHoldToolStripMenuItem,
            this.doneToolStripMenuItem,
            this.somedayMaybeToolStripMenuItem} );
			this.iconMenu.Name = "iconMenu";
			this.iconMenu.Size =
				new System.Drawing.Size( 155, 114 );
			// 
			// nextActionToolStripMenuItem
			// 
			this.nextActionToolStripMenuItem.ImageScaling =
				System.Windows.Forms.ToolStripItemImageScaling.None;
			this.nextActionToolStripMenuItem.Name = "nextActionToolStripMenuItem";
			this.nextActionToolStripMenuItem.Size =
				new System.Drawing.Size( 154, 22 );
			this.nextActionToolStripMenuItem.Text = "Next Action";
			this.nextActionToolStripMenuItem.Click +=
				new System.EventHandler( this.nextActionToolStripMenuItem_Click );
			// 
			// actionToolStripMenuItem
			// 
			this.actionToolStripMenuItem.ImageScaling =
				System.Windows.Forms.ToolStripItemImageScaling.None;
			this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
			this.actionToolStripMenuItem.Size =
				new System.Drawing.Size( 154, 22 );
			this.actionToolStripMenuItem.Text = "Action";
			this.actionToolStripMenuItem.Click +=
				new System.EventHandler( this.actionToolStripMenuItem_Click );
			// 
			// onHoldToolStripMenuItem
			// 
			this.onHoldToolStripMenuItem.ImageScaling =
				System.Windows.Forms.ToolStripItemImageScaling.None;
			this.onHoldToolStripMenuItem.Name = "onHoldToolStripMenuItem";
			this.onHoldToolStripMenuItem.Size =
				new System.Drawing.Size( 154, 22 );
			this.onHoldToolStripMenuItem.Text = "On Hold";
			this.onHoldToolStripMenuItem.Click +=
				new System.EventHandler( this.onHoldToolStripMenuItem_Click );
			// 
			// doneToolStripMenuItem
			// 
			this.doneToolStripMenuItem.ImageScaling =
				System.Windows.Forms.ToolStripItemImageScaling.None;
			this.doneToolStripMenuItem.Name = "doneToolStripMenuItem";
			this.doneToolStripMenuItem.Size =
				new System.Drawing.Size( 154, 22 );
			this.doneToolStripMenuItem.Text = "Done";
			this.doneToolStripMenuItem.Click +=
				new System.EventHandler( this.doneToolStripMenuItem_Click );
			// 
			// somedayMaybeToolStripMenuItem
			// 
			this.somedayMaybeToolStripMenuItem.ImageScaling =
				System.Windows.Forms.ToolStripItemImageScaling.None;
			this.somedayMaybeToolStripMenuItem.Name = "somedayMaybeToolStripMenuItem";
			this.somedayMaybeToolStripMenuItem.Size =
				new System.Drawing.Size( 154, 22 );
			this.somedayMaybeToolStripMenuItem.Text = "Someday/Maybe";
			this.somedayMaybeToolStripMenuItem.Click +=
				new System.EventHandler( this.somedayMaybeToolStripMenuItem_Click );
			// 
			// rightClickMenu
			// 
			this.rightClickMenu.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.newNoteToolStripMenuItem,
            this.newSubnoteToolStripMenuItem,
            this.toolStripSeparator2,
            this.editToolStripMenuItem,
            this.deleteActionToolStripMenuItem,
            this.removeStartDateToolStripMenuItem,
            this.removeDueDateToolStripMenuItem,
            this.toolStripSeparator1,
            this.editTagsToolStripMenuItem} );
			this.rightClickMenu.Name = "rightClickMenu";
			this.rightClickMenu.ShowCheckMargin = true;
			this.rightClickMenu.ShowImageMargin = false;
			this.rightClickMenu.Size =
				new System.Drawing.Size( 151, 126 );
			// 
			// newNoteToolStripMenuItem
			// 
			this.newNoteToolStripMenuItem.Name = "newNoteToolStripMenuItem";
			this.newNoteToolStripMenuItem.Size = new System.Drawing.Size( 150, 22 );
			this.newNoteToolStripMenuItem.Text = "New Action";
			this.newNoteToolStripMenuItem.Click +=
				new System.EventHandler( this.newNoteToolStripMenuItem_Click );
			// 
			// newSubnoteToolStripMenuItem
			// 
			this.newSubnoteToolStripMenuItem.Name = "newSubnoteToolStripMenuItem";
			this.newSubnoteToolStripMenuItem.Size =
				new System.Drawing.Size( 150, 22 );
			this.newSubnoteToolStripMenuItem.Text = "New Sub-Action";
			this.newSubnoteToolStripMenuItem.Click +=
				new System.EventHandler( this.newSubnoteToolStripMenuItem_Click );
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size( 147, 6 );
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size( 150, 22 );
			this.editToolStripMenuItem.Text = "Edit Action";
			this.editToolStripMenuItem.Click +=
				new System.EventHandler( this.editToolStripMenuItem_Click );
			// 
			// deleteActionToolStripMenuItem
			// 
			this.deleteActionToolStripMenuItem.Name = "deleteActionToolStripMenuItem";
			this.deleteActionToolStripMenuItem.Size =
				new System.Drawing.Size( 150, 22 );
			this.deleteActionToolStripMenuItem.Text = "Delete Action";
			this.deleteActionToolStripMenuItem.Click +=
				new System.EventHandler( this.deleteActionToolStripMenuItem_Click );
			// 
			// removeStartDateToolStripMenuItem
			// 
			this.removeStartDateToolStripMenuItem.Name = "removeStartDateToolStripMenuItem";
			this.removeStartDateToolStripMenuItem.Size = new System.Drawing.Size( 150, 22 );
			this.removeStartDateToolStripMenuItem.Text = "Remove Start Date";
			this.removeStartDateToolStripMenuItem.Click +=
				new System.EventHandler( this.removeStartDateToolStripMenuItem_Click );
			// 
			// removeDueDateToolStripMenuItem
			// 
			this.removeDueDateToolStripMenuItem.Name = "removeDueDateToolStripMenuItem";
			this.removeDueDateToolStripMenuItem.Size = new System.Drawing.Size( 150, 22 );
			this.removeDueDateToolStripMenuItem.Text = "Remove Due Date";
			this.removeDueDateToolStripMenuItem.Click +=
				new System.EventHandler( this.removeDueDateToolStripMenuItem_Click );
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size( 147, 6 );
			// 
			// editTagsToolStripMenuItem
			// 
			this.editTagsToolStripMenuItem.Name = "editTagsToolStripMenuItem";
			this.editTagsToolStripMenuItem.Size = new System.Drawing.Size( 150, 22 );
			this.editTagsToolStripMenuItem.Text = "Tags";
			// 
			// _systemTrayIcon
			// 
			this._systemTrayIcon.Text = "Todo";
			this._systemTrayIcon.Visible = true;
			// 
			// toolBar
			// 
			this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolBar.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this._fileStrip,
            this._comboBoxDateFilter,
            this.toolStripSeparator4,
            this._comboboxActionFilter,
            this.toolStripSeparator3,
            this._textboxFind,
            this.toolStripLabel1,
            this._editStrip} );
			this.toolBar.Location = new System.Drawing.Point( 0, 0 );
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowItemToolTips = false;
			this.toolBar.Size = new System.Drawing.Size( 784, 25 );
			this.toolBar.TabIndex = 2;
			this.toolBar.Text = "toolStrip1";
			// 
			// _fileStrip
			// 
			this._fileStrip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this._fileStrip.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem1,
            this.exitToolStripMenuItem1} );
			this._fileStrip.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._fileStrip.Margin = new System.Windows.Forms.Padding( 0, 1, 5, 2 );
			this._fileStrip.Name = "_fileStrip";
			this._fileStrip.ShowDropDownArrow = false;
			this._fileStrip.Size = new System.Drawing.Size( 27, 22 );
			this._fileStrip.Text = "File";
			// 
			// saveToolStripMenuItem1
			// 
			this.saveToolStripMenuItem1.Name = "saveToolStripMenuItem1";
			this.saveToolStripMenuItem1.ShortcutKeys =
				( (System.Windows.Forms.Keys)( ( System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control ) ) );
			this.saveToolStripMenuItem1.Size = new System.Drawing.Size( 136, 22 );
			this.saveToolStripMenuItem1.Text = "Save";
			this.saveToolStripMenuItem1.Click +=
				new System.EventHandler( this.saveToolStripMenuItem_Click );
			// 
			// exitToolStripMenuItem1
			// 
			this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
			this.exitToolStripMenuItem1.ShortcutKeys =
				( (System.Windows.Forms.Keys)( ( System.Windows.Forms.Keys.E | System.Windows.Forms.Keys.Control ) ) );
			this.exitToolStripMenuItem1.Size = new System.Drawing.Size( 136, 22 );
			this.exitToolStripMenuItem1.Text = "Exit";
			this.exitToolStripMenuItem1.Click +=
				new System.EventHandler( this.exitToolStripMenuItem1_Click );
			// 
			// _comboBoxDateFilter
			// 
			this._comboBoxDateFilter.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._comboBoxDateFilter.DropDownStyle =
				System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboBoxDateFilter.Items.AddRange( new object[] {
            "No Date Filter",
            "Overdue and Today",
            "Due Within 3 Days",
            "Due Within 7 Days",
            "Starts Within 3 Days",
            "Starts Within 7 Days"} );
			this._comboBoxDateFilter.Name = "_comboBoxDateFilter";
			this._comboBoxDateFilter.Size = new System.Drawing.Size( 130, 25 );
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size( 6, 25 );
			// 
			// _comboboxActionFilter
			// 
			this._comboboxActionFilter.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._comboboxActionFilter.DropDownStyle =
				System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboboxActionFilter.Items.AddRange( new object[] {
            "No Action Filter",
            "Next Actions",
            "Done Actions",
            "Actions + Next Actions",
            "Someday + On Hold"} );
			this._comboboxActionFilter.Name = "_comboboxActionFilter";
			this._comboboxActionFilter.Size = new System.Drawing.Size( 145, 25 );
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size( 6, 25 );
			// 
			// _textboxFind
			// 
			this._textboxFind.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this._textboxFind.Control.MinimumSize = new System.Drawing.Size( 100, 0 );
			this._textboxFind.Name = "_textboxFind";
			this._textboxFind.Size = new System.Drawing.Size( 100, 25 );
			this._textboxFind.KeyUp +=
				new System.Windows.Forms.KeyEventHandler( this._textboxFind_KeyUp );
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size( 27, 22 );
			this.toolStripLabel1.Text = "Find";
			// 
			// _editStrip
			// 
			this._editStrip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this._editStrip.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripSeparator5,
            this.optionsToolStripMenuItem} );
			this._editStrip.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._editStrip.Margin = new System.Windows.Forms.Padding( 0, 1, 5, 2 );
			this._editStrip.Name = "_editStrip";
			this._editStrip.ShowDropDownArrow = false;
			this._editStrip.Size = new System.Drawing.Size( 29, 22 );
			this._editStrip.Text = "Edit";
			// 
			// undoToolStripMenuItem
			// 
			this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
			this.undoToolStripMenuItem.ShortcutKeys =
				( (System.Windows.Forms.Keys)( ( System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control ) ) );
			this.undoToolStripMenuItem.Size = new System.Drawing.Size( 137, 22 );
			this.undoToolStripMenuItem.Text = "Undo";
			this.undoToolStripMenuItem.Click +=
				new System.EventHandler( this.undoToolStripMenuItem_Click );
			// 
			// redoToolStripMenuItem
			// 
			this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
			this.redoToolStripMenuItem.ShortcutKeys =
				( (System.Windows.Forms.Keys)( ( System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control ) ) );
			this.redoToolStripMenuItem.Size = new System.Drawing.Size( 137, 22 );
			this.redoToolStripMenuItem.Text = "Redo";
			this.redoToolStripMenuItem.Click +=
				new System.EventHandler( this.redoToolStripMenuItem_Click );
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size( 134, 6 );
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Size = new System.Drawing.Size( 137, 22 );
			this.optionsToolStripMenuItem.Text = "Options";
			this.optionsToolStripMenuItem.Click +=
				new System.EventHandler( this.optionsToolStripMenuItem_Click );
			// 
			// _tagBar
			// 
			this._tagBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._tagBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._tagBar.Location = new System.Drawing.Point( 0, 439 );
			this._tagBar.Name = "_tagBar";
			this._tagBar.Size = new System.Drawing.Size( 784, 25 );
			this._tagBar.TabIndex = 3;
			this._tagBar.Text = "toolStrip1";
			// 
			// viewTree
			// 
			this.viewTree.AllowDrop = true;
			this.viewTree.Anchor =
				( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
						| System.Windows.Forms.AnchorStyles.Left )
						| System.Windows.Forms.AnchorStyles.Right ) ) );
			this.viewTree.BackColor =
				System.Drawing.SystemColors.Window;
			this.viewTree.Columns.Add( this._columnAction );
			this.viewTree.Columns.Add( this._columnBeginDate );
			this.viewTree.Columns.Add( this._columnDueDate );
			this.viewTree.DefaultToolTipProvider = null;
			this.viewTree.DisplayDraggingNodes = true;
			this.viewTree.DragDropMarkColor =
				System.Drawing.Color.Black;
			this.viewTree.DragDropMarkWidth = 2;
			this.viewTree.FullRowSelect = true;
			this.viewTree.GridLineStyle = Aga.Controls.Tree.GridLineStyle.Horizontal;
			this.viewTree.LineColor =
				System.Drawing.SystemColors.ControlDark;
			this.viewTree.Location = new System.Drawing.Point( 0, 25 );
			this.viewTree.Model = null;
			this.viewTree.Name = "viewTree";
			this.viewTree.RowHeight = 32;
			this.viewTree.SelectedNode = null;
			this.viewTree.SelectionMode = Aga.Controls.Tree.TreeSelectionMode.Multi;
			this.viewTree.ShowLines = false;
			this.viewTree.Size =
				new System.Drawing.Size( 784, 413 );
			this.viewTree.TabIndex = 1;
			this.viewTree.Text = "treeViewAdv1";
			this.viewTree.UseColumns = true;
			this.viewTree.DragEnter +=
				new System.Windows.Forms.DragEventHandler( this.viewTree_DragEnter );
			this.viewTree.DragDrop +=
				new System.Windows.Forms.DragEventHandler( this.viewTree_DragDrop );
			this.viewTree.KeyUp +=
				new System.Windows.Forms.KeyEventHandler( this.treeView_KeyUp );
			this.viewTree.ItemDrag +=
				new System.Windows.Forms.ItemDragEventHandler( this.viewTree_ItemDrag );
			// 
			// _columnAction
			// 
			this._columnAction.Header = "Action";
			this._columnAction.SortOrder = System.Windows.Forms.SortOrder.None;
			this._columnAction.TooltipText = null;
			this._columnAction.Width = 523;
			// 
			// _columnBeginDate
			// 
			this._columnBeginDate.Header = "Start Date";
			this._columnBeginDate.SortOrder = System.Windows.Forms.SortOrder.None;
			this._columnBeginDate.TooltipText = null;
			this._columnBeginDate.Width = 120;
			// 
			// _columnDueDate
			// 
			this._columnDueDate.Header = "Due Date";
			this._columnDueDate.SortOrder = System.Windows.Forms.SortOrder.None;
			this._columnDueDate.TooltipText = null;
			this._columnDueDate.Width = 120;
			// 
			// systemTrayRightClick
			// 
			this.systemTrayRightClick.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.systemTrayRightClickOpen,
            this.systemTrayRightClickExit} );
			this.systemTrayRightClick.Name = "systemTrayRightClick";
			this.systemTrayRightClick.Size =
				new System.Drawing.Size( 128, 48 );
			// 
			// systemTrayRightClickOpen
			// 
			this.systemTrayRightClickOpen.Name = "systemTrayRightClickOpen";
			this.systemTrayRightClickOpen.Size =
				new System.Drawing.Size( 127, 22 );
			this.systemTrayRightClickOpen.Text = "Open Todo";
			this.systemTrayRightClickOpen.Click +=
				new System.EventHandler( this.systemTrayRightClickOpen_Click );
			// 
			// systemTrayRightClickExit
			// 
			this.systemTrayRightClickExit.Name = "systemTrayRightClickExit";
			this.systemTrayRightClickExit.Size =
				new System.Drawing.Size( 127, 22 );
			this.systemTrayRightClickExit.Text = "Exit Todo";
			this.systemTrayRightClickExit.Click +=
				new System.EventHandler( this.systemTrayRightClickExit_Click );
			// 
			// Todo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize =
				new System.Drawing.Size( 784, 464 );
			this.Controls.Add( this._tagBar );
			this.Controls.Add( this.toolBar );
			this.Controls.Add( this.viewTree );
			this.Name = "Todo";
			this.StartPosition =
				System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Todo Freely";
			this.FormClosing +=
				new System.Windows.Forms.FormClosingEventHandler( this.Todo_FormClosing );
			this.iconMenu.ResumeLayout( false );
			this.rightClickMenu.ResumeLayout( false );
			this.toolBar.ResumeLayout( false );
			this.toolBar.PerformLayout( );
			this.systemTrayRightClick.ResumeLayout( false );
			this.ResumeLayout( false );
			this.PerformLayout( );

		}
	}
}
