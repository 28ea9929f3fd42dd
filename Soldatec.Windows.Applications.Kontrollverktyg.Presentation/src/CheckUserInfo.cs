/*
 * Validates the text and choices a user enters before rows of a file are shown. Each check returns
 * false on bad input and puts a Swedish message in a RichTextBox or in the errorMessage ref
 * string. Parsed values go back to the caller through ref parameters. Chosen start rows are added
 * to a list the caller owns, by LineStartIsCorrect or RandomLine. CheckMinMaxBoxes runs the option
 * checks and then CheckNrToShowCheckBox, which parses through String2Int.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Presentation
{
	internal class CheckUserInfo : Form
	{
		/// <summary>
		/// Checks the number of lines given. Returns false if they are not within the range.
		/// </summary>
		/// <param name="lines"></param>
		/// <param name="nrOfLines"></param>
		/// <param name="resultTextBox"></param>
		/// <returns></returns>
		public bool CheckNrOfLines(string lines, ref int nrOfLines, RichTextBox resultTextBox)
		{
			// An empty string fails before conversion, while non-numeric text or a value beyond
			// Int32 range is caught by the catch below.
			if (lines != "")
			{
				//Omvandlar texten till int. Om detta inte går visas texten nedan.
				try
				{
					nrOfLines = Convert.ToInt32(lines);

					// nrOfLines is written before the range check, so after a false return the
					// caller's variable can hold a rejected value such as 250.
					if (nrOfLines < 1 || nrOfLines > 200)
					{
						resultTextBox.Text = "Antalet poster måste vara mellan 1 och 200.";
						return false;
					}
				}
				catch(Exception)
				{
	                resultTextBox.Text = "Värdet i textrutan för antal poster måste vara numerisk.";
	                return false;
	            }
			}
			else
			{
				resultTextBox.Text = "Du måste ange hur många poster som ska visas.";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Clamps linesToShow to the file size, e.g. 150 asked of a 90-line file becomes 90; it
		/// returns true on every path and leaves resultTextBox and errorMessage untouched.
		/// </summary>
		public bool ValidLines(int linesInFile, ref int linesToShow, RichTextBox resultTextBox, ref string errorMessage)
		{
			if (linesInFile < linesToShow)
			{
                linesToShow = linesInFile;
				return true;
			}
			return true;
		}

		/// <summary>
		/// Make sure that a radiobutton is checked. Converts the record number in radioButtonChoice to a int value.
		/// </summary>
		/// <param name="startAtLine"></param>
		/// <param name="lineChoice"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		public bool LineChoosed(ref int startAtLine, string lineChoice, ref string errorMessage)
		{
			if (lineChoice == "")
			{
				errorMessage = "Du måste välja vilken rad du vill börja på.";
				return false;
			}
				
			try
			{
				// Only non-numeric text is rejected here; zero or negative starts pass, and
				// LineStartIsCorrect tests only the upper bound.
				startAtLine = Convert.ToInt32(lineChoice);
			}
			catch (Exception)
			{
				errorMessage = "Radnumret måste vara numeriskt, försök igen!";
				return false;
			}

			return true;
		}
            

		public bool LineStartIsCorrect(ref List<int> lineToStartList, int startAtLine, int lastApprovedLineStart, ref string errorMessage)
		{
			// For example, start 105 with last approved start 100 is 5 over and gets the plural
			// "rader" message; exactly 1 over uses the singular "rad".
			if (startAtLine > lastApprovedLineStart)
			{
				int nrOfLinesOver = startAtLine - lastApprovedLineStart;

				if (nrOfLinesOver == 1)
					errorMessage = "Antal rader i kombination med radstart överskrider filens totala radantal med " + nrOfLinesOver + " rad, försök igen!";
				else
					errorMessage = "Antal rader i kombination med radstart överskrider filens totala radantal med " + nrOfLinesOver + " rader, försök igen!";

				return false;
			}

			// Only accepted starts are added to the caller's list, and duplicates are kept.
			lineToStartList.Add(startAtLine);
                  
			return true;
		}

		/// <summary>
		/// Only the existence of filePath is checked; metaFileName is left as it was.
		/// </summary>
		public bool MetaFileIsValid(ref string metaFileName, ref string errorMessage, string filePath)
		{
			if (!File.Exists(filePath))
			{
				errorMessage = "Kan inte hitta Excelfilen!\r\n";
				return false;
			}
                  
			return true;
		}

		public bool FileIsValid(ref string directoryFileName, ref string fileName, ref string errorMessage, string filePath)
		{
			if (filePath == "")
			{
				errorMessage = "Du måste ange en fil.";
				return false;
			}

			if (!File.Exists(filePath))
			{
				errorMessage = "Kan inte hitta filen!\r\n";
				return false;
			}

			directoryFileName = filePath;

			// Keeps the part after the last directory separator; with none, LastIndexOf gives -1
			// and the whole path is kept.
			int lastIndex = filePath.LastIndexOf(Path.DirectorySeparatorChar);

			fileName = filePath.Substring(lastIndex + 1);

			// Without a dot LastIndexOf gives -1, so the whole name becomes the extension, e.g.
			// "README" gives "readme"; a trailing dot gives "" and skips the test.
			int lastDotIndex = fileName.LastIndexOf(".");

			string fileExtention = fileName.Substring(lastDotIndex + 1).ToLower();

			if (fileExtention != "")
			{
				// The extension was lowercased, so "REPORT.PDF" is rejected as well as
				// "report.pdf".
				if (fileExtention.Equals("doc") || fileExtention.Equals("xls") || fileExtention.Equals("pdf") || fileExtention.Equals("ppt") || fileExtention.Equals("xml") || fileExtention.Equals("rtf"))
				{
					errorMessage = "Kan inte visa fil med filändelsen " + fileExtention;
					return false;
				}
			}

			return true;
		}

		public void RandomLine(int lastApprovedLineStart, ref List<int> lineToStartList)
		{
			Random random = new Random();

			// Random.Next excludes the upper bound, hence the + 1; a bound below 0 makes Next throw.
			lineToStartList.Add(random.Next(1, lastApprovedLineStart + 1));
		}

		public void CheckFieldRadio(RadioButton fieldRadioButton, TextBox fieldNameTextBox)
		{
			if (fieldRadioButton.Checked)
				fieldNameTextBox.Enabled = true;
			else
                fieldNameTextBox.Enabled = false;
		}

		/// <summary>
		/// With the checkbox unchecked nothing is checked and linesToShow is unchanged; otherwise
		/// the order is empty, numeric, 1 to 200, then file size, so "300" gets the range message
		/// and "150" for a 90-line file the size message.
		/// </summary>
		public bool CheckNrToShowCheckBox(bool nrToShowCheckBox, string nrToShow, ref int linesToShow, int linesInFile, ref string errorMessage)
		{
			if (nrToShowCheckBox)
			{
				if (nrToShow == "")
				{
					errorMessage = "Du måste ange hur många rader som ska skrivas ut.";
					return false;
				}

				if (!String2Int(nrToShow, ref linesToShow))
				{
					errorMessage = "Antal rader som ska visas måste vara numeriskt.";
					return false;
				}

				if (linesToShow < 1 || linesToShow > 200)
				{
					errorMessage = "Antal rader måste vara mellan 0 - 200!";
					return false;
				}

				if (linesInFile < linesToShow)
				{
					errorMessage = "Antalet rader du angett överskrider filens totala radantal som är " + linesInFile;
					return false;
				}
			}

			return true;
		}

		public bool IsSeparated(string userSeparator, ref string separator, ref string errorMessage)
		{
			bool everythingIsAllRight = true;

			// Empty input falls back to "|" and any single character, whitespace included, is
			// taken; longer input leaves separator as it was.
			if (userSeparator == "")
				separator = "|";
			else if (userSeparator != "" && userSeparator.Length == 1)
				separator = userSeparator;
			else
			{
				errorMessage = "Separeringen får endast vara ett tecken långt!";
				everythingIsAllRight = false;
			}

			return everythingIsAllRight;
		}

		/// <summary>
		/// Kollar så att de har gjort radioknappsval
		/// </summary>
		/// <param name="post"></param>
		/// <param name="nrToShowCheckBox"></param>
		/// <param name="field"></param>
		/// <param name="fieldName"> </param>
		/// <param name="errorMessage"></param>
        /// <param name="nrToShow"></param>
        /// <param name="linesInFile"></param>
		/// <returns></returns>
		public bool CheckMinMaxBoxes(bool post, bool nrToShowCheckBox, bool field, string fieldName, ref string errorMessage, string nrToShow, int linesInFile)
		{
			// The count parsed by CheckNrToShowCheckBox lands in this local and is discarded, so
			// only validity reaches the caller.
			int linesToShow = 0;

			// When post is false, field must be set and fieldName non-empty; when post is true,
			// field and fieldName are not looked at.
			if (post == false)
			{
				if (field)
				{
					if (fieldName == "")
					{
						errorMessage = "Du måste ange ett fältnamn!";
						return false;
					}
				}
				else
				{
					errorMessage = "Du måste välja något visningsalternativ!";
					return false;
				}
			}

			if (!CheckNrToShowCheckBox(nrToShowCheckBox, nrToShow, ref linesToShow, linesInFile, ref errorMessage))
			{
				return false;
			}
		
			return true;
		}

		/// <summary>
		/// linesToShow is written only when conversion succeeds, so on false the caller's value is
		/// unchanged.
		/// </summary>
		private bool String2Int(string nrToShow, ref int linesToShow)
		{
			try
			{
				linesToShow = Convert.ToInt32(nrToShow);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

	}
}
