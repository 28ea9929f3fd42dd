using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Presentation {
	/// <summary>
	/// Reads a fixed-length flat file with ISO-8859-1 so each byte maps to one character and record
	/// lengths count bytes, and builds the result sheet as a list of strings, one per output line.
	/// </summary>
	class FileHandler {

		/// <summary>
		/// Stays empty until a read method runs, so SaveToFile only proposes a default name after a
		/// file has been read.
		/// </summary>
		protected string fileName = "";
		protected LineLength lineLength;

		/// <summary>
		/// Läser in filen 'filename' som stycken med postlängden 'postLength'. 'linesToShow' anger hur många rader som ska visas och 'lineToStart' 
		/// anger vilken rad som läsningen ska börja vid. 'linesInFile' anger hur många rader som finns i filen utan vid och radslut.
		/// StreamReader används för att komma åt textflatfilen.
		/// </summary>
		/// <param name="metaDataList"></param>
		/// <param name="lineToStartList"></param>
		/// <param name="resultList"></param>
		/// <param name="linesToShow"></param>
		/// <param name="linesInFile"></param>
		/// <param name="postLength"></param>
		/// <param name="fileName"></param>
		/// <param name="fieldStartList"></param>
		/// <param name="separateFields"></param>
		/// <param name="separator"></param>
		public void ReadFile(Dictionary<string, string> metaDataList, List<int> lineToStartList, ref List<string> resultList, int linesToShow, int linesInFile, 
			int postLength, string fileName, string separator, List<int> fieldStartList, bool separateFields) {
			resultList.Clear();
			// Kept so SaveToFile can base its suggested name on the last file read.
			this.fileName = fileName;
			List<string> lineList = new List<string>();

			if (separateFields) {
				// With field separation the ruler gets a blank before each field start, so it
				// lines up with the records after SeparateLines has inserted the separator.
				lineLength = new LineLength(postLength, fieldStartList);
			} else {
				lineLength = new LineLength(postLength);
			}

			AddMetaData(ref resultList, metaDataList);

			// The file is reopened for every start line because ReadLine counts lines from the top
			// of the stream; each block in lineToStartList is read independently of the others.
			for (int blockIndex = 0; blockIndex < lineToStartList.Count; blockIndex++) {
				FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

				StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding("iso-8859-1"));

				ReadLine(postLength, lineToStartList, blockIndex, linesToShow, sr, lineLength.GetCountChars, ref lineList);

				string charCounts = lineLength.GetCountChars;
				// The ruler length decides the layout: above 1000 characters each record is cut
				// into 1000-character pieces, each under its own ruler piece. With separation the
				// ruler already includes the inserted blanks, so a 998-character record with 3
				// fields gives 1000 and is still shown whole.
				int totalLength = charCounts.Length;

				if (separateFields) {
					lineLength.SeparateLines(ref lineList, fieldStartList, separator);

					if (totalLength > 1000) {
						AddSeparatedResult(totalLength, ref resultList, lineList, lineLength);
					} else {
						AddResult(ref resultList, lineList);
					}

				} else {
					if (totalLength > 1000) {
						AddSeparatedResult(totalLength, ref resultList, lineList, lineLength);
					} else {
						AddResult(ref resultList, lineList);
					}

				}

				// The reader is closed after the stream; closing the reader also closes the
				// stream, so this order closes the stream twice without harm.
				fs.Close();
				sr.Close();
			}
		}
		/// <summary>
		/// Metoden visar antal rader som finns med längder av max- och minpostlängden.
		/// </summary>
		/// <param name="metaDataList"></param>
		/// <param name="fileName"></param>
		/// <param name="showPostLength"></param>
		/// <param name="resultList"></param>
		/// <param name="linesToShow"></param>
		public void ReadLengthFile(Dictionary<string, string> metaDataList, string fileName, bool showPostLength, ref List<string> resultList, string linesToShow) {
			
			resultList.Clear();
			this.fileName = fileName;
			
			Dictionary<string, string> maxPostList = new Dictionary<string, string>();
			Dictionary<string, string> minPostList = new Dictionary<string, string>();
			// Counts start at 1 because the first line read is itself a hit for both max and min.
			int nrOfMaxLines = 1;
			int nrOfMinLines = 1;
			int maxLength = 0;
			int minLength = 0;

			AddMetaData(ref resultList, metaDataList);
			
			try {
				FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

				StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding("iso-8859-1"));

				ReadLengthLine(sr, ref maxPostList, ref minPostList, ref nrOfMaxLines, ref nrOfMinLines, linesToShow, ref maxLength, ref minLength);

				fs.Close();
				sr.Close();
			} catch (FileNotFoundException fe) { fe.ToString(); }

			// An empty linesToShow means only one line each for max and min; otherwise the given
			// number of lines with the same length is listed.
			if (linesToShow != "") {
				AddSeveralPostLengths(ref resultList, maxPostList, minPostList, nrOfMaxLines, nrOfMinLines, linesToShow, maxLength, minLength);
			} else {
				AddPostLengthResult(ref resultList, maxPostList, minPostList, nrOfMaxLines, nrOfMinLines, maxLength, minLength);
			}
		}

		/// <summary>
		/// Metoden visar antal rader som finns med längder av max- och minfältlängden av det angivna fältet
		/// </summary>
		/// <param name="metaDataList"></param>
		/// <param name="fileName"></param>
		/// <param name="showPostLength"></param>
		/// <param name="resultList"></param>
		/// <param name="linesToShow"></param>
		/// <param name="fieldStart"></param>
		/// <param name="fieldLength"></param>
		public void ReadLengthFile(Dictionary<string, string> metaDataList, string fileName, bool showPostLength, ref List<string> resultList, string linesToShow, int fieldStart, int fieldLength) {
			
			// Unlike the record overload, resultList is not cleared here, but AddMetaData clears
			// it anyway.
			this.fileName = fileName;

			Dictionary<string, string> maxFieldList = new Dictionary<string, string>();
			Dictionary<string, string> minFieldList = new Dictionary<string, string>();
			int nrOfMaxLines = 1;
			int nrOfMinLines = 1;
			int maxLength = 0;
			int minLength = 0;
			
			AddMetaData(ref resultList, metaDataList);

			FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

			StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding("iso-8859-1"));

			// fieldStart is 1-based here; ReadFieldLength converts it to a 0-based index.
			ReadFieldLength(sr, ref nrOfMaxLines, ref maxFieldList, ref minFieldList, ref nrOfMinLines, linesToShow, 
				fieldStart, fieldLength, ref maxLength, ref minLength);

			fs.Close();
			sr.Close();

			if (linesToShow != "") {
				AddSeveralFieldLengths(ref resultList, maxFieldList, minFieldList, nrOfMaxLines, nrOfMinLines, linesToShow, maxLength, minLength);
			} else {
				AddFieldLengthResult(ref resultList, maxFieldList, minFieldList, nrOfMaxLines, nrOfMinLines, maxLength, minLength);
			}
		}

		/// <summary>
		/// Metoden läser in raden
		/// </summary>
		/// <param name="postLength"></param>
		/// <param name="lineToStartList"></param>
		/// <param name="blockIndex"></param>
		/// <param name="linesToShow"></param>
		/// <param name="sr"></param>
		/// <param name="charCount"></param>
		/// <param name="lineList"></param>
		private void ReadLine(int postLength, List<int> lineToStartList, int blockIndex, int linesToShow, StreamReader sr, string charCount, ref List<string> lineList) {

			// Line numbers are 1-based. Lines before the start are read and thrown away; with
			// start 5 and linesToShow 3 lines 1–4 are skipped and 5–7 are kept.
			int currentLine = lineToStartList[blockIndex];
			int stopLine = lineToStartList[blockIndex] + linesToShow - 1;
			
			for (int i = 1; i <= stopLine; i++) {
				if (i >= currentLine && i <= stopLine) {
					// Past the end of the file ReadLine returns null, which concatenates as empty,
					// so such lines show only the " Rad: n" suffix.
					lineList.Add(sr.ReadLine() + " Rad: " + i.ToString());
				} else {
					sr.ReadLine();
				}
			}
		}

		/// <summary>
		/// Läser in postlängder för en rad i taget. Hanterar raderna så att maximala och minimala postlängden för filen kan hittas.
		/// </summary>
		/// <param name="sr"></param>
		/// <param name="maxPostList"></param>
		/// <param name="minPostList"></param>
		/// <param name="nrOfMaxLines"></param>
		/// <param name="nrOfMinLines"></param>
		/// <param name="linesToShow"></param>
		/// <param name="maxLength"></param>
		/// <param name="minLength"></param>
		private void ReadLengthLine(StreamReader sr, ref Dictionary<string, string> maxPostList, ref Dictionary<string, string> minPostList, 
			ref int nrOfMaxLines, ref int nrOfMinLines, string linesToShow, ref int maxLength, ref int minLength) {

			string lineText = "";
			int lineLength = 0;
			int lineNumber = 1;
			int linesMaxLeft = 0;
			int linesMinLeft = 0;
			int maxLimit = 0;
			int minLimit = 0;
			bool firstTime = true;
			
			//Hur många rader ska visas av min och max
			if (linesToShow != "") {
				// Throws FormatException if linesToShow is not a number.
				linesMaxLeft = Convert.ToInt32(linesToShow);
				linesMinLeft = Convert.ToInt32(linesToShow);
				maxLimit = linesMaxLeft;
				minLimit = linesMinLeft;
			}
			
			//Läsa in fil iom lineText
			while ((lineText = sr.ReadLine()) != null) {
				lineLength = lineText.Length;

				string linenr = Convert.ToString(lineNumber);

				//Ifall första raden, initiering av max och min
				if (firstTime) {
					maxPostList.Add(linenr, lineText);
					minPostList.Add(linenr, lineText);
					maxLength = lineLength;
					minLength = lineLength;
					firstTime = false;
				} else {
					//om maxlängd
					if (lineLength > maxLength) {
						// A new longest length restarts the quota of lines to keep and the count
						// of hits.
						linesMaxLeft = maxLimit;
						maxPostList.Clear();
						maxPostList.Add(linenr, lineText);
						maxLength = lineLength;
						nrOfMaxLines = 1;
					} else if (lineLength == maxLength) {
						// The first hit is already stored when a length is first seen, so only
						// limit − 1 more are added; with limit 3 the list holds at most 3 lines.
						// With an empty linesToShow the quota is 0 and only the first hit is kept,
						// while nrOfMaxLines still counts every hit.
						if (linesMaxLeft > 1) {
							maxPostList.Add(linenr, lineText);
							linesMaxLeft--;
						}
						nrOfMaxLines++;
					}
					//om minlängd
					if (lineLength < minLength) {
						linesMinLeft = minLimit;
						minPostList.Clear();
						minPostList.Add(linenr, lineText);
						minLength = lineLength;
						nrOfMinLines = 1;
					} else if (lineLength == minLength) {
						if (linesMinLeft > 1) {
							minPostList.Add(linenr, lineText);
							linesMinLeft--;
						}
						nrOfMinLines++;
					}
				}
				lineNumber++;
			}
		}

		/// <summary>
		/// Läsa in varje rad i filen igen och hämtar fältlängden i varje rad för det angivna fältet
		/// </summary>
		/// <param name="sr"></param>
		/// <param name="nrOfMaxLines"></param>
		/// <param name="maxFieldList"></param>
		/// <param name="minFieldList"></param>
		/// <param name="nrOfMinLines"></param>
		/// <param name="linesToShow"></param>
		/// <param name="fieldStart"></param>
		/// <param name="fieldLength"></param>
		/// <param name="maxLength"></param>
		/// <param name="minLength"></param>
		private void ReadFieldLength(StreamReader sr, ref int nrOfMaxLines, ref Dictionary<string, string> maxFieldList, 
			ref Dictionary<string, string> minFieldList, ref int nrOfMinLines, string linesToShow, int fieldStart, int fieldLength, 
			ref int maxLength, ref int minLength) {

			string lineText = "";
			string field = "";
			string trimmedField = "";
			string trimEnd = "";
			char[] trimChars = new char[] { ' ' };
			int fieldLengthTrim = 0;
			int lineNumber = 1;
			int linesMaxLeft = 0;
			int linesMinLeft = 0;
			int maxLimit = 0;
			int minLimit = 0;
			bool firstTime = true;

			// Converts the 1-based field start from the record description to a 0-based Substring
			// index.
			fieldStart = fieldStart - 1;

			//Hur många rader ska visas av min och max
			if (linesToShow != "") {
				linesMaxLeft = Convert.ToInt32(linesToShow);
				linesMinLeft = Convert.ToInt32(linesToShow);
				maxLimit = linesMaxLeft;
				minLimit = linesMinLeft;
			}

			//Läsa in fil iom lineText
			while ((lineText = sr.ReadLine()) != null) {
				// A line shorter than fieldStart + fieldLength is padded with blanks, so its field
				// holds only the characters the line has.
				field = lineText.PadRight(fieldStart + fieldLength).Substring(fieldStart, fieldLength);

				// The length is measured on the field without leading and trailing spaces, but the
				// untrimmed field is stored so the shown text keeps its fixed width.
				trimEnd = field.TrimEnd(trimChars);
				trimmedField = trimEnd.TrimStart(trimChars);

				fieldLengthTrim = trimmedField.Length;

				string linenr = Convert.ToString(lineNumber);

				//Ifall första raden, initiering av max och min
				if (firstTime) {
					maxFieldList.Add(linenr, field);
					minFieldList.Add(linenr, field);
					maxLength = fieldLengthTrim;
					minLength = fieldLengthTrim;
					firstTime = false;
				} else {
					//om maxlängd
					if (fieldLengthTrim > maxLength) {
						linesMaxLeft = maxLimit;
						maxFieldList.Clear();
						maxFieldList.Add(linenr, field);
						maxLength = fieldLengthTrim;
						nrOfMaxLines = 1;
					} else if (fieldLengthTrim == maxLength) {
						if (linesMaxLeft > 1) {
							maxFieldList.Add(linenr, field);
							linesMaxLeft--;
						}
						nrOfMaxLines++;
					}
					//om minlängd
					if (fieldLengthTrim < minLength) {
						linesMinLeft = minLimit;
						minFieldList.Clear();
						minFieldList.Add(linenr, field);
						minLength = fieldLengthTrim;
						nrOfMinLines = 1;
					} else if (fieldLengthTrim == minLength) {
						if (linesMinLeft > 1) {
							minFieldList.Add(linenr, field);
							linesMinLeft--;
						}
						nrOfMinLines++;
					}
				}
				lineNumber++;
			}
		}

		/// <summary>
		/// Metoden lägger till metadatainformation i resultbladet.
		/// </summary>
		/// <param name="resultList"></param>
		/// <param name="metaDataList"></param>
		protected void AddMetaData(ref List<string> resultList, Dictionary<string, string> metaDataList) {
			// Clears the sheet itself, so metadata always comes first in the result.
			resultList.Clear();

			foreach (KeyValuePair<string, string> item in metaDataList) {
				// The keys already end with their label text, such as "Filnamn: ", so key and
				// value are joined directly. The "" entry from FileMetaData gives an empty line
				// after the metadata.
				resultList.Add(item.Key + item.Value);
			}
		}

		/// <summary>
		/// Metoden lägger till resultatet i ett resultblad
		/// </summary>
		/// <param name="resultList"></param>
		/// <param name="lineList"></param>
		private void AddResult(ref List<string> resultList, List<string> lineList) {
			// The ruler goes both above and below the records so column positions can be read from
			// either end.
			resultList.Add(lineLength.GetCountChars);

			for (int i = 0; i < lineList.Count; i++) {
				resultList.Add(lineList[i]);
			}

			resultList.Add(lineLength.GetCountChars);
			resultList.Add(lineLength.GetLineSeparator);
			lineList.Clear();
		}

		/// <summary>
		/// Metoden delar upp poster som är längre än 1000 tecken i 1000 tecken långa delar
		/// </summary>
		/// <param name="totalLength"></param>
		/// <param name="resultList"></param>
		/// <param name="lineList"></param>
		/// <param name="lineLength"></param>
		private void AddSeparatedResult(int totalLength, ref List<string> resultList, List<string> lineList, LineLength lineLength) {
			string charCounts = lineLength.GetCountChars;

			//Sätter separeringslängden till 1000, den längsta rader som kan visas
			lineLength.SetLineSeparator(1000);

			//Läser igenom alla poster i listan
			for (int i = 0; i < lineList.Count; i++){
				int pieceLength = 1000;
				// A shorter record, or a line past the end of the file, is padded with blanks to
				// totalLength so every piece can be taken.
				string textLine = lineList[i].PadRight(totalLength);
				//Delar upp i 1000 tecken långa delar
				for (int j = 0; j < totalLength; j += pieceLength) {
					// The last piece takes the rest of the record; with totalLength 2500 the
					// pieces start at 0, 1000 and 2000, and the last is 500 long.
					if ((j + pieceLength) > totalLength) {
						resultList.Add(charCounts.Substring(j));
						resultList.Add(textLine.Substring(j));
					} else {
						resultList.Add(charCounts.Substring(j, pieceLength));
						resultList.Add(textLine.Substring(j, pieceLength));
					}
					resultList.Add("");
				}
				resultList.Add(lineLength.GetLineSeparator);
			}
			resultList.Add(lineLength.GetLineSeparator);
			lineList.Clear();
		}

		/// <summary>
		/// Metoden lägger till maxpostlängden och minpostlängden i resultatbladet, en post och flera om det finns med samma max och min längd.
		/// </summary>
		/// <param name="resultList"></param>
		/// <param name="maxPostList"></param>
		/// <param name="minPostList"></param>
		/// <param name="nrOfMaxLines"></param>
		/// <param name="nrOfMinLines"></param>
		/// <param name="maxLength"></param>
		/// <param name="minLength"></param>
		private void AddPostLengthResult(ref List<string> resultList, Dictionary<string, string> maxPostList, Dictionary<string, string> minPostList, 
			int nrOfMaxLines, int nrOfMinLines, int maxLength, int minLength) {

			foreach (KeyValuePair<string, string> item in maxPostList) {
				// With several hits the text names the total count and which line is shown; with
				// one hit it names that line.
				if (nrOfMaxLines > 1) {
					resultList.Add(String.Format("Maxpostlängden är {0} tecken. {1} rader har den postlängden, nedan visas rad {2}",
							maxLength, nrOfMaxLines.ToString(), item.Key));
				} else {
					resultList.Add("Rad " + item.Key + " är längst med " + maxLength + " tecken!");
				}
				resultList.Add(item.Value);
			}

			foreach (KeyValuePair<string, string> item in minPostList) {
				if (nrOfMinLines > 1) {
					resultList.Add("");
					resultList.Add(String.Format("Minpostlängden är {0} tecken. {1} rader har den postlängden, nedan visas rad {2}",
							minLength, nrOfMinLines.ToString(), item.Key));
				} else {
					resultList.Add("Rad " + item.Key + " är kortast med " + minLength + " tecken!");
				}
				resultList.Add(item.Value);
			}
		}

		/// <summary>
		/// Metoden lägger till maxfältlängden och minfältlängden i resultatbladet, en post och flera om det finns med samma max och min längd.
		/// </summary>
		/// <param name="resultList"></param>
		/// <param name="maxFieldList"></param>
		/// <param name="minFieldList"></param>
		/// <param name="nrOfMaxLines"></param>
		/// <param name="nrOfMinLines"></param>
		/// <param name="maxLength"></param>
		/// <param name="minLength"></param>
		private void AddFieldLengthResult(ref List<string> resultList, Dictionary<string, string> maxFieldList, Dictionary<string, string> minFieldList, 
			int nrOfMaxLines, int nrOfMinLines, int maxLength, int minLength) {
			foreach (KeyValuePair<string, string> item in maxFieldList) {
				if (nrOfMaxLines > 1) {
					resultList.Add(String.Format("Maxfältlängden är {0} tecken. {1} rader har den fältlängden, nedan visas rad {2}",
							maxLength, nrOfMaxLines.ToString(), item.Key));
				} else {
					resultList.Add("Rad " + item.Key + " är längst med " + maxLength + " tecken!");
				}
				resultList.Add(item.Value);
			}

			foreach (KeyValuePair<string, string> item in minFieldList) {
				if (nrOfMinLines > 1) {
					resultList.Add("");
					resultList.Add(String.Format("Minfältlängden är {0} tecken. {1} rader har den fältlängden, nedan visas rad {2}",
							minLength, nrOfMinLines.ToString(), item.Key));
				} else {
					resultList.Add("Rad " + item.Key + " är kortast med " + minLength + " tecken!");
				}
				resultList.Add(item.Value);
			}
		}

		/// <summary>
		/// Metoden lägger till de maximala och minimala postlängderna i resultat bladet, antalet som läggs upp är angivet av 'linestoShow'
		/// </summary>
		/// <param name="resultList"></param>
		/// <param name="maxPostList"></param>
		/// <param name="minPostList"></param>
		/// <param name="nrOfMaxLines"></param>
		/// <param name="nrOfMinLines"></param>
		/// <param name="linesToShow"></param>
		/// <param name="maxLength"></param>
		/// <param name="minLength"></param>
		private void AddSeveralPostLengths(ref List<string> resultList, Dictionary<string, string> maxPostList, Dictionary<string, string> minPostList, 
			int nrOfMaxLines, int nrOfMinLines, string linesToShow, int maxLength, int minLength) {
			// The ruler is built for the longest length and is also used for the min list, so the
			// shortest records are shown against the same ruler.
			LineLength lineLengthMax = new LineLength(maxLength);
			int numberOfLines = maxPostList.Count;

			if (nrOfMaxLines > 1) {
				resultList.Add(String.Format("Maxpostlängden är {0} tecken. {1} rader har den postlängden, nedan visas de första {2} raderna",
					maxLength, nrOfMaxLines.ToString(), numberOfLines));
			} else {
				resultList.Add(String.Format("Maxpostlängden är {0} tecken. 1 rad har den postlängden, den visas nedan:", maxLength));
			}
			
			//Om längden är längre än 1000 tecken kan inte radlängden visas, listan görs om till en lista med 'linesep' innan posten
			if (maxLength > 1000) {
				List<string> lineList = new List<string>();
				foreach (KeyValuePair<string, string> item in maxPostList) {
					lineList.Add(item.Value + " Rad: " + item.Key);
				}
				AddSeparatedResult(maxLength, ref resultList, lineList, lineLengthMax);
			} else {
				resultList.Add(lineLengthMax.GetCountChars);
				foreach (KeyValuePair<string, string> item in maxPostList) {
					resultList.Add(item.Value + " Rad: " + item.Key);
				}
				resultList.Add(lineLengthMax.GetCountChars);
			}

			numberOfLines = minPostList.Count;
			resultList.Add("");

			if (nrOfMinLines > 1) {
				resultList.Add(String.Format("Minpostlängden är {0} tecken. {1} rader har den postlängden, nedan visas de första {2} raderna",
					minLength, nrOfMinLines.ToString(), numberOfLines));
			} else {
				resultList.Add(String.Format("Minpostlängden är {0} tecken. 1 rad har den postlängden, den visas nedan:", minLength));
			}

			//Om längden är längre än 1000 tecken kan inte radlängden visas, listan görs om till en lista med 'linesep' innan posten
			if (maxLength > 1000) {

				List<string> lineList = new List<string>();
				foreach (KeyValuePair<string, string> item in minPostList) {
					lineList.Add(item.Value + " Rad: " + item.Key);
				}
				AddSeparatedResult(minLength, ref resultList, lineList, lineLengthMax);
			} else {
				resultList.Add(lineLengthMax.GetCountChars);
				foreach (KeyValuePair<string, string> item in minPostList) {
					resultList.Add(item.Value + " Rad: " + item.Key);
				}
				resultList.Add(lineLengthMax.GetCountChars);
			}
		}

		/// <summary>
		/// Metoden lägger till de maximala och minimala fältlängderna i resultat bladet, antalet som läggs upp är angivet av 'linestoShow'
		/// </summary>
		/// <param name="resultList"></param>
		/// <param name="maxFieldList"></param>
		/// <param name="minFieldList"></param>
		/// <param name="nrOfMaxLines"></param>
		/// <param name="nrOfMinLines"></param>
		/// <param name="linesToShow"></param>
		/// <param name="maxLength"></param>
		/// <param name="minLength"></param>
		private void AddSeveralFieldLengths(ref List<string> resultList, Dictionary<string, string> maxFieldList, Dictionary<string, string> minFieldList, 
			int nrOfMaxLines, int nrOfMinLines, string linesToShow, int maxLength, int minLength) {
			
			// The heading is written only inside the loop, so an empty list gives no heading.
			bool start = false;
			int numberOfLines = 0;
			
			foreach (KeyValuePair<string, string> item in maxFieldList) {

				if (start == false) {
					numberOfLines = maxFieldList.Count;
					if (nrOfMaxLines > 1) {
						resultList.Add(String.Format("Maxfältlängden är {0} tecken. {1} rader har den fältlängden, nedan visas de första {2} raderna",
							maxLength, nrOfMaxLines.ToString(), numberOfLines));
					} else {
						resultList.Add(String.Format("Maxfältlängden är {0} tecken. 1 rad har den fältlängden, den visas nedan:", maxLength));
					}
					start = true;
				}

				resultList.Add(item.Value + " Rad: " + item.Key);
			}

			start = false;
			resultList.Add("");

			foreach (KeyValuePair<string, string> item in minFieldList) {
				if (start == false) {
					numberOfLines = minFieldList.Count;
					if (nrOfMinLines > 1) {
						resultList.Add(String.Format("Minfältlängden är {0} tecken. {1} rader har den fältlängden, nedan visas de första {2} raderna",
							minLength, nrOfMinLines.ToString(), numberOfLines));
					} else {
						resultList.Add(String.Format("Minfältlängden är {0} tecken. 1 rad har den fältlängden, den visas nedan:", minLength));
					}
					start = true;
				}

				resultList.Add(item.Value + " Rad: " + item.Key);
			}
		}

		/// <summary>
		/// Metoden läser in metadata om filen.
		/// </summary>
		/// <param name="linesInFile"></param>
		/// <param name="metaDataList"></param>
		/// <param name="postLength"></param>
		/// <param name="fileName"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		public bool FileMetaData(ref int linesInFile, ref Dictionary<string, string> metaDataList, 
			ref int postLength, string fileName, ref string errorMessage) {
			FileStream fs = null;
			StreamReader sr = null;
			string line;
			bool postLengthRead = false;

			try {
				fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				// Opened with the reader's default encoding, unlike the ISO-8859-1 used when
				// reading the records.
				sr = new StreamReader(fs);
			} catch(Exception ) {
				errorMessage = " Kan inte öppna filen, kontrollera att sökvägen är korrekt!";
				return false;
			}

			// Keeps only the part after the last directory separator, so the metadata shows the
			// file name without its folder.
			int position = fileName.LastIndexOf(Path.DirectorySeparatorChar);
			metaDataList.Add("Filnamn: ", fileName.Substring(position + 1));
			metaDataList.Add("Filstorlek: ", fs.Length.ToString() + " bytes");

			// Each pass reads and counts one line; the record length is taken from line 1.
			while ((line = sr.ReadLine()) != null) {
				if (postLengthRead == false) {
					try {
						postLength = line.Length;
					} catch (NullReferenceException) {
						errorMessage = "Saknas radslut i filen.";
						return false;
					}
					metaDataList.Add("Postlängd: ", postLength.ToString());
					postLengthRead = true;
				}
				linesInFile++;
			}

			metaDataList.Add("Antal rader: ", linesInFile.ToString());
			// The empty key gives an empty separator line in the result. Since the keys are fixed,
			// a second call with the same dictionary throws ArgumentException for duplicate keys.
			metaDataList.Add("", "");

			fs.Close();
			sr.Close();
			return true;
		}

		/// <summary>
		/// Metoden sparar resultatet i RTF-format
		/// </summary>
		/// <param name="saveFileDialog"></param>
		/// <param name="resultList"></param>
		public void SaveToFile(SaveFileDialog saveFileDialog, List<string> resultList) {
			string saveName = "";
			// The passed-in dialog is replaced by a new one, so its settings have no effect.
			saveFileDialog = new SaveFileDialog();

			if (fileName != "") {
				int position = fileName.LastIndexOf(Path.DirectorySeparatorChar);
				saveName = fileName.Substring(position + 1);
				// The suggested name is the source file name plus ".Outtake"; the filter then only
				// shows RTF files.
				saveFileDialog.FileName = saveName + ".Outtake";
				saveName += ".Outtake";
			}

			saveFileDialog.Filter = "RTF Files|*.rtf";
			
			try {
				if (DialogResult.OK == saveFileDialog.ShowDialog()) {
					if (saveFileDialog.FileName.Length > 0) {
						FileStream fs;
						try {
							// The old file is deleted first so OpenOrCreate does not leave
							// trailing bytes from a longer earlier file.
							if (File.Exists(saveFileDialog.FileName)) {
								File.Delete(saveFileDialog.FileName);
							}

							FileIOPermission fp = new FileIOPermission(PermissionState.Unrestricted);
							fp.Demand();

							fs = new FileStream(saveFileDialog.FileName, FileMode.OpenOrCreate, FileAccess.Write);

							fs.Position = 0;
							StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("iso-8859-1"));

							foreach (string s in resultList) {
								// Lines containing a newline are written as empty lines, so
								// multi-line entries do not break the one-entry-per-line layout.
								if (s.Contains("\n")) {
									sw.WriteLine("");
								} else {
									sw.WriteLine(s);
								}
							}
							sw.Close();

							fs.Close();
						} catch {
							MessageBox.Show("Har inte tillstånd att spara");
						}
					}
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
			}
		}
	}
}
