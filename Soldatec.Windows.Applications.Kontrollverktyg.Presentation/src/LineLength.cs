using System;
using System.Collections.Generic;
using System.Linq;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Presentation {
	/// <summary>
	/// Builds the ruler line of digits and the dash separator for a record length, and inserts
	/// field separators into records.
	/// </summary>
	class LineLength  {

		private int postLength;
		private string charCount = "";
		private string lineSeparator = "";
		private List<int> fieldStartList = new List<int>();
		private List<string> splittedPosts = new List<string>();

		/// <summary>
		/// Konstruktor som initierar längden på en rad i filen. Initierar variabler för antalet tecken samt hur raderna ska separeras upp.
		/// </summary>
		/// <param name="postLength"></param>
		/// <param name="fieldStartList"></param>
		public LineLength(int postLength, List<int> fieldStartList) {
			this.postLength = postLength;
			this.fieldStartList = fieldStartList;
			// The separator is one dash longer per field start after the first position, matching
			// one inserted separator per field, if the separator is one character.
			SetLineSeparator(postLength + fieldStartList.Count(start => start > 1));
			SetCharsCount();
			SeparateCount();
		}

		/// <summary>
		/// Konstruktor som initierar längden på en rad i filen. Initierar variabler för antalet tecken samt hur raderna ska separeras upp.
		/// Skickas ingen lista med så visas ingen separering mellan fälten.
		/// </summary>
		/// <param name="postLength"></param>
		public LineLength(int postLength) {
			this.postLength = postLength;
			SetLineSeparator(postLength);
			SetCharsCount();
		}

		/// <summary>
		/// Skapar en variabel med '-' tecken till antalet angivna av 'lineLength'.
		/// </summary>
		/// <param name="lineLength"></param>
		public void SetLineSeparator(int lineLength) {
			lineSeparator = "";

			for (int i = 0; i < lineLength; i++) {
				lineSeparator += "-";
			}
		}

		/// <summary>
		/// Konstruerar en variabel där antalet tecken i postlängden visas, med siffrorna 1-9 och 0 upprepade
		/// </summary>
		private void SetCharsCount() { 
			int i = 1;

			for (int j = 0; j < postLength; j++) {
				// The digits run 1–9 then 0 and repeat, so each 0 marks a multiple of ten; with
				// length 12 the ruler is "123456789012".
				charCount += i;

				i++;

				if (i > 9) {
					i = 0;
				}
			}
		}

		/// <summary>
		/// Metoden separerar talen som visar antalet tecken i raden. 'fieldStartList' innehåller fältstarter som bestämmer 
		/// var en separering ska göras. Ingen separering i början.
		/// </summary>
		public void SeparateCount() {
			string charCountNew = charCount;
			// Each inserted blank shifts later positions by one, so the offset starts at −1 to
			// turn the 1-based start into an index and grows by one per insert. Starts 5 and 10
			// give blanks at indexes 4 and 10. Starts must be ascending, and a start of 1 or less
			// is skipped so no blank goes before the first field.
			int i = -1;

			foreach (var item in fieldStartList) {
				if (item > 1) {
					charCountNew = charCountNew.Insert(item + i, " ");
					i++;
				}
			}

			charCount = charCountNew;
		}

		/// <summary>
		/// Metoden separerar raden med tecknet 'separator'. 'fieldStartList' visar var separeringen ska göras, vid vilket tecken i raden. 
		/// Ingen separering i början.
		/// </summary>
		/// <param name="lineList"></param>
		/// <param name="fieldStartList"></param>
		/// <param name="separator"></param>
		public void SeparateLines(ref List<string> lineList, List<int> fieldStartList, string separator) {
			List<string> tmpList = new List<string>();

			foreach (string line in lineList) {
				string textLine = line;
				int i = -1;

				foreach (var item in fieldStartList) {
					if (item > 1) {
						// Same offset rule as SeparateCount; with a separator longer than one
						// character, later fields shift more than the offset allows for. A field
						// start past the end of a shorter record puts the separator at its end.
						textLine = textLine.Insert(Math.Min(item + i, textLine.Length), separator);
						i++;
					}
				}
				tmpList.Add(textLine);
			}

			// The list is replaced instead of changed in place, which is why lineList is passed by
			// ref.
			lineList = tmpList;
		}
		
		public string GetLineSeparator {
			get { return lineSeparator; }
		}

		public string GetCountChars {
			get { return charCount; }
		}
	}
}
