/*
 * Maps ribbon control IDs such as "SetLanguage1" to a Windows language ID read from settings. It
 * then uses that ID to set the proofing language of the open mail editor, and to build the
 * control's visibility, label and a small text icon. Every override and public helper calls
 * GetLCID first. Execute acts only on three fixed IDs, while the icon and name helpers accept any
 * ID that starts with "SetLanguage".
 */
using calriRa.Helpers;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;

using static calriRa.Core.Globals;
using static calriRa.Core.Settings;
using static calriRa.Helpers.UiHelpers;

namespace calriRa.Modules.SetLanguage
{
	public class SetLanguage : Module
	{
		#region Overrides

		public override void Execute(string id, object sender, string tag)
		{
			// GetLCID returns 1033 for any ID, so unknown IDs still get a value, but only the
			// three cases below act on it.
			int lcid = GetLCID(id);

			switch (id)
			{
				case "SetLanguage1":
				case "SetLanguage2":
				case "SetLanguage3":
					SetLanguageLCID(lcid);
					break;
			}
		}

		private void SetLanguageLCID(int lcid)
		{
			object activeWindow = null;
			Word.Document document = null;
			Word.Range range = null;

			try
			{
				activeWindow = OlApp.ActiveWindow();

				// An explorer supplies the Word editor of its inline reply, and an inspector
				// supplies its own Word editor. Any other window leaves document null, so nothing
				// is changed.
				Explorer explorer = activeWindow as Explorer;

				if (explorer != null)
				{
					document = explorer.ActiveInlineResponseWordEditor;
				}
				else
				{
					Inspector inspector = activeWindow as Inspector;

					if (inspector != null)
					{
						document = inspector.WordEditor;
					}
				}

				if (document != null)
				{
					range = document.Content;
					// Setting the language on the whole content range retags all text already in
					// the message, not just the selection.
					range.LanguageID = (Word.WdLanguageID)lcid;
				}
			}
			catch (System.Exception ex)
			{
				LogError(ex);
			}
			finally
			{
				// The COM objects are released in the reverse order to how they were acquired.
				if (range != null)
				{
					Marshal.ReleaseComObject(range);
				}

				if (document != null)
				{
					Marshal.ReleaseComObject(document);
				}

				if (activeWindow != null)
				{
					Marshal.ReleaseComObject(activeWindow);
				}
			}
		}

		public override bool GetVisible(string id, string tag = null, object control = null)
		{
			int lcid = GetLCID(id);
			// A setting of zero or below hides the control.
			return lcid > 0;
		}
		
		public override Bitmap GetImage(string id, string tag = null, object control = null)
		{
			int lcid = GetLCID(id);
			return GetLanguageIcon(lcid);
		}

		#endregion

		#region Module Methods

		private static Bitmap GetLanguageIcon(int lcid)
		{
			try
			{
				int iconSize = 16;
				// An LCID with no known culture throws CultureNotFoundException here, which the
				// catch below turns into a null image.
				CultureInfo cultureInfo = new CultureInfo(lcid);
				Rectangle rectangle = new Rectangle(0, 0, iconSize, iconSize);
				Bitmap bitmap = new Bitmap(iconSize, iconSize);
				Color backgroundColor = Color.FromArgb(10, 36, 106);
				using (Graphics g = Graphics.FromImage(bitmap))
				using (SolidBrush backgroundBrush = new SolidBrush(backgroundColor))
				using (Font font = new Font("Microsoft Sans Serif", 6.5f / UiHelpers.Dpi * 96))
				{
					g.FillRectangle(backgroundBrush, rectangle);
					g.DrawString(cultureInfo.TwoLetterISOLanguageName.ToUpper(), font, Brushes.White, new Point(0, 2));
				}
				return bitmap;
			}
			catch (CultureNotFoundException)
			{
				return null;
			}
		}

		public static Bitmap GetLanguageIcon(string id)
		{
			if (id.StartsWith("SetLanguage", StringComparison.Ordinal))
			{
				int lcid = GetLCID(id);

				if (lcid > 0)
				{
					return GetLanguageIcon(lcid);
				}
			}

			return null;
		}

		private static string GetLanguageName(int lcid)
		{
			try
			{
				CultureInfo cultureInfo = new CultureInfo(lcid);
				return cultureInfo.NativeName;
			}
			catch (CultureNotFoundException)
			{
				return null;
			}
		}

		public static string GetLanguageName(string id)
		{
			if (id.StartsWith("SetLanguage", StringComparison.Ordinal))
			{
				int lcid = GetLCID(id);

				if (lcid > 0)
				{
					return GetLanguageName(lcid);
				}
			}

			return null;
		}

		public override string GetLabel(string id, string tag = null, object control = null)
		{
			// Replace the ID index at the end of the string. Doesn't matter
			// what it's ending with because we use ToolTipTitle object as 'label'

			string baseId = Regex.Replace(id, @"\d+$", "");

			// Get the language string to set into the tooltip format string

			string languageName = GetLanguageName(id);
			string formatString = ResourceManager.GetString($"{baseId}_ToolTipTitle");

			// If the LCID has no culture, languageName is null and the placeholder is formatted as
			// empty.
			return string.Format(formatString, languageName);
		}


		private static int GetLCID(string id)
		{
			switch (id)
			{
				case "SetLanguage1": return Read("setLanguage1", 1033);
				case "SetLanguage2": return Read("setLanguage2", 1031);
				case "SetLanguage3": return Read("setLanguage3", 1034);
				default:
					if (id.StartsWith("SetLanguage", StringComparison.Ordinal))
					{
						// The setting key is the ID with a lowercase first letter, so
						// "SetLanguage4" reads "setLanguage4" and defaults to 1033.
						return Read(id.Substring(0, 1).ToLower() + id.Substring(1), 1033);      // default to English
					}
					break;
			}

			// Only IDs that do not start with "SetLanguage" reach this line.
			return 1033; // this would be English
		}

		#endregion
	}
}
