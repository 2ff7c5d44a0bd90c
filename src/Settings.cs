/*
 * Holds application-wide state in static fields: two file paths, seven user options with their
 * defaults, and fixed fonts, colours, brushes, row heights and an icon shared by the drawing code.
 * The static constructor runs before the first use of any member. It builds the paths and calls
 * Load, which replaces defaults with whatever the file holds. Save writes all seven options back
 * as one XML document; nothing here calls it automatically.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Utility
{
	/// <summary>
	/// The look of the list and the user's options. The options are read from the settings file at
	/// first use and written by Save; both files sit in a folder under the user's application data.
	/// </summary>
	public static class Settings
	{
		#region Files
		public static string NotesFile;
		public static string SettingsFile;
		#endregion

		#region Options
		public static bool ConfirmOnDelete = true;
		public static bool ShowAlertsOnStartup = false;
		public static bool AlertTodaysActions = true;
		public static bool CreateExtraAlerts = false;
		public static bool HideActionsUntilStartDate = false;
		public static bool MinimizeToSystemTray = false;

		/// <summary>
		/// Days after which done actions are deleted at start; 0 means never.
		/// </summary>
		public static int DeleteDoneActions = 0;
		#endregion

		#region Appearance
		/// <summary>
		/// These GDI objects are created once, at type initialization, and shared by every user.
		/// Disposing one would break all later drawing with it.
		/// </summary>
		public static readonly Font CONTROLS_TEXT_FONT = new Font(FontFamily.GenericSansSerif, 8.25F);
		public static readonly Font Level0Font = new Font(FontFamily.GenericSansSerif, 11F, FontStyle.Bold);
		public static readonly Font Level0FontDone = new Font(FontFamily.GenericSansSerif, 11F, FontStyle.Bold | FontStyle.Strikeout);
		public static readonly Font DefaultFont = new Font(FontFamily.GenericSansSerif, 9F);
		public static readonly Font DefaultFontDone = new Font(FontFamily.GenericSansSerif, 9F, FontStyle.Strikeout);
		public static readonly Font Level0TagTextFont = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Italic);
		public static readonly Font DefaultTagTextFont = new Font(FontFamily.GenericSansSerif, 7.5F, FontStyle.Italic);

		public static readonly Color Level0Color = Color.Black;
		public static readonly Color Level0ColorDone = Color.Gray;
		public static readonly Color Level0SelectedTextColor = SystemColors.HighlightText;
		public static readonly Color Level0TagColor = Color.SteelBlue;
		public static readonly Color DefaultColor = Color.Black;
		public static readonly Color DefaultColorDone = Color.Gray;
		public static readonly Color DefaultSelectedTextColor = SystemColors.HighlightText;
		public static readonly Color DefaultTagColor = Color.SteelBlue;
		public static readonly Color HighlightColor = Color.LightSkyBlue;
		public static readonly Color TAG_BAR_UNCLICKED_TEXT_COLOR = Color.Black;
		public static readonly Color TAG_BAR_UNCLICKED_BACK_COLOR = SystemColors.Control;

		/// <summary>
		/// Static initializers run in text order, so this brush reads HighlightColor after that
		/// field is set. Moving the line above that field would build the brush from Color.Empty.
		/// </summary>
		public static readonly Brush HighlightBrush = new SolidBrush(HighlightColor);
		public static readonly Brush PastDueBrush = new SolidBrush(Color.Red);
		public static readonly Brush TodayDueBrush = new SolidBrush(Color.Yellow);

		public static readonly int Level0Height = 32;
		public static readonly int DefaultHeight = 24;

		public static readonly Icon TodoIcon = Todo_Freely.Properties.Resources.todo;

		/// <summary>
		/// True only on Windows XP.
		/// </summary>
		public static readonly bool IsXP = Environment.OSVersion.Platform == PlatformID.Win32NT
			&& Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1;
		#endregion

		/// <summary>
		/// The field initializers run before this body, so Load sees the defaults and replaces only
		/// those the file names. An exception from Load, such as malformed XML or an unparsable
		/// value, surfaces as a TypeInitializationException and leaves the class unusable for the
		/// rest of the run.
		/// </summary>
		static Settings()
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TodoFreely");
			// CreateDirectory does nothing when the folder already exists, so it can run on every
			// start.
			Directory.CreateDirectory(folder);
			NotesFile = Path.Combine(folder, "notes.xml");
			SettingsFile = Path.Combine(folder, "settings.xml");
			Load();
		}

		/// <summary>
		/// Reads the options from the settings file; a missing file or value keeps the default.
		/// </summary>
		private static void Load()
		{
			if (!File.Exists(SettingsFile))
				return;

			XmlDocument document = new XmlDocument();
			document.Load(SettingsFile);
			// Options are found as direct child elements of the root, whatever the root element is
			// named. The indexer returns the first child with the given name, or null.
			XmlElement options = document.DocumentElement;
			ConfirmOnDelete = ReadBool(options, "ConfirmOnDelete", ConfirmOnDelete);
			ShowAlertsOnStartup = ReadBool(options, "ShowAlertsOnStartup", ShowAlertsOnStartup);
			AlertTodaysActions = ReadBool(options, "AlertTodaysActions", AlertTodaysActions);
			CreateExtraAlerts = ReadBool(options, "CreateExtraAlerts", CreateExtraAlerts);
			HideActionsUntilStartDate = ReadBool(options, "HideActionsUntilStartDate", HideActionsUntilStartDate);
			MinimizeToSystemTray = ReadBool(options, "MinimizeToSystemTray", MinimizeToSystemTray);
			XmlNode days = options["DeleteDoneActions"];
			if (days != null)
				DeleteDoneActions = Convert.ToInt32(days.InnerText);
		}

		private static bool ReadBool(XmlElement options, string name, bool value)
		{
			XmlNode node = options[name];
			// Convert.ToBoolean accepts "True" or "false" in any case, which matches what
			// bool.ToString writes in Save. Text such as "1" or "yes" throws FormatException.
			return node == null ? value : Convert.ToBoolean(node.InnerText);
		}

		public static void Save()
		{
			// This constructor creates or truncates the file at once, so the old settings are gone
			// before any element is written. A UTF8Encoding made this way writes no byte order
			// mark.
			XmlTextWriter fileWriter = new XmlTextWriter(SettingsFile, new System.Text.UTF8Encoding());
			try
			{
				fileWriter.Formatting = System.Xml.Formatting.Indented;
				fileWriter.WriteStartDocument();
				fileWriter.WriteStartElement("Settings");
				fileWriter.WriteElementString("ConfirmOnDelete", ConfirmOnDelete.ToString());
				fileWriter.WriteElementString("ShowAlertsOnStartup", ShowAlertsOnStartup.ToString());
				fileWriter.WriteElementString("AlertTodaysActions", AlertTodaysActions.ToString());
				fileWriter.WriteElementString("CreateExtraAlerts", CreateExtraAlerts.ToString());
				fileWriter.WriteElementString("HideActionsUntilStartDate", HideActionsUntilStartDate.ToString());
				fileWriter.WriteElementString("MinimizeToSystemTray", MinimizeToSystemTray.ToString());
				fileWriter.WriteElementString("DeleteDoneActions", DeleteDoneActions.ToString());
				fileWriter.WriteEndElement();
				fileWriter.WriteEndDocument();
			}
			finally
			{
				// Close runs in finally, so the file is released even when a write throws, though
				// it may then be left partly written.
				fileWriter.Close();
			}
		}
	}
}
