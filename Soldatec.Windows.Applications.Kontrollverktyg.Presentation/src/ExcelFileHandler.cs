using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Data;

using Soldatec.Interop.Excel;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Presentation
{
	/// <summary>
	/// Controls the handling of the excelfile that "postbeskrivningen" is situated in.
	/// </summary>
	internal class ExcelFileHandler
	{
		#region INNER TYPES
		private enum PostOrField { post, field }
		#endregion
		
		#region FIELDS
		protected ExcelReader excelReader;
		#endregion

		#region PUBLIC METHODS

			/// <summary>
			/// reads the "postbeskrivningen", which is an Excel file and looks after the three sheets with the names Allmänt, Filer, Postbeskrivning.
			/// if these three is found the boolean described if everything is fine.
			/// </summary>
			/// <param name="pbPath">path to postbeskrivningen</param>
			/// <param name="errorMessage"> a String containing all possible error message to be shown</param>
			/// <param name="sheets">a array containing all sheets found in the excelfile</param>
			/// <returns></returns>
			public bool ReadExcelFile(string pbPath, ref string errorMessage, ref string[] sheets)
			{
				// GetSheets catches every exception, leaves sheets unchanged and gives the
				// exception's message in errorMessage, so a read failure shows here as sheets
				// still being null.
				GetSheets(pbPath, ref sheets, ref errorMessage);		
	
				if (sheets != null)
				{
					// The names are sorted so the three required sheets can be found by position:
					// GetSheet expects 'Postbeskrivning' at index 2 of the sorted array.
					List<string> sheetList = new List<string>(sheets);
					sheetList.Sort();

					sheets = sheetList.ToArray();

					return true;
				}
				else
				{
					// Reached only when no sheet names could be read at all, not when the file
					// merely has fewer than three sheets.
					errorMessage = "Excelfilen kunde inte läsas: " + errorMessage;

					return false;
				}
			}

			/// <summary>
			/// The boolean result is ignored by the caller; failure is signalled through sheets
			/// staying as it was, with the exception's message in errorMessage.
			/// </summary>
			private bool GetSheets(String excelFile, ref string[] sheets, ref string errorMessage)
			{
				try
				{
					this.excelReader = this.getExcelReader();
					this.excelReader.ExcelFilename = excelFile;
					sheets = this.excelReader.GetExcelSheetNames();
					return true;
				}
				catch (Exception ex)
				{
					errorMessage = ex.Message;
					return false;
				}

			}
			
			/// <summary>
			/// Creates the Excel-reader. Sets the required properties.
			/// </summary>
			/// <returns>ExcelReader</returns>
			protected ExcelReader getExcelReader()
			{

				// The reader is created once and reused, so the settings below apply only on first
				// creation and later calls keep the same instance.
				if (this.excelReader == null)
				{
					this.excelReader = new ExcelReader();
					this.excelReader.KeepConnectionOpen = false;
					this.excelReader.Headers = true;
					this.excelReader.MixedData = true;
				}

				return this.excelReader;

			}

			/// <summary>
			/// Takes out the given sheet from the postbeskrivning. If it excists the datatable described what it contains and the boolean is true.
			/// </summary>
			/// <param name="sheets"></param>
			/// <param name="dataTable"></param>
			/// <param name="errorMessage"></param>
			/// <returns></returns>
			public bool GetSheet(string[] sheets, ref DataTable dataTable, ref string errorMessage)
			{
				string sheet = "";

				try
				{
					// With two or fewer sheets there is no third sheet to read.
					if (sheets.Length > 2)
					{
						sheet = sheets[2];

                        // The comparison is case-sensitive and relies on the sorted order from
                        // ReadExcelFile, where 'Postbeskrivning' is the third name.
                        if (!sheet.Equals("Postbeskrivning"))
                        {
                            errorMessage = "Blad tre måste heta 'Postbeskrivning'.";
                            return false;
                        }
					}				
					else
					{
						errorMessage = "Blad tre existerar inte i postbeskrivningen!";
						return false;
					}
				}
				catch (IndexOutOfRangeException)
				{
					errorMessage = "Blad tre existerar inte i postbeskrivningen!";
					return false;
				}

				excelReader.SheetName = sheet;
				// Reads columns A to Z over 65536 rows, so fields in later columns or rows are not
				// included in the table.
				excelReader.SheetRange = "A1:Z"+65536;

				dataTable = excelReader.GetTable();

				return true;
			}

			/// <summary>
			/// Looks after the filename in the "postbeskrivningen"
			/// </summary>
			/// <param name="dataTable"></param>
			/// <param name="fileName"></param>
			/// <param name="errorMessage"> a String containing all possible error message to be shown</param>
			/// <returns></returns>
			public bool FindFileName(DataTable dataTable, String fileName, ref string errorMessage, ref List<int> fieldStartList, int postLength)
			{
				//Kolla att kolumnen filnamn finns i posten
				if (!dataTable.Rows[0].Table.Columns.Contains("FILNAMN"))
				{
					errorMessage = "Kolumnen 'FILNAMN' saknas i postbeskrivningen, den måste finnas med.";
					return false;
				}

				if (!dataTable.Rows[0].Table.Columns.Contains("START"))
				{
					errorMessage = "Det finns ingen START-kolumn i postbeskrivningen.";
					return false;
				}

				return true;
			}
			 
			/// <summary>
			/// Finds the first row naming fieldName from the row holding fileName onward, and
			/// returns its START (column index 5) and length (column index 7). The field name is
			/// matched on column index 2, trimmed and in upper case.
			/// </summary>
			public bool FindFieldStartAndEnd(DataTable dataTable, String fileName, ref string errorMessage, int postLength, string fieldName, ref int fieldStart, ref int fieldLength)
			{
				bool fileNameFound = false;
                bool fieldNameFound = false;

				bool readingFileFields = false;

				int i = 0;
				int endValue = 0;

				foreach (DataRow row in dataTable.Rows)
				{

					if (row.Table.Columns.Contains("FILNAMN"))
					{
						// fileName must already be in upper case, since only the cell value is
						// upper-cased before comparing.
						if (fileName.Equals(row["FILNAMN"].ToString().ToUpper()))
						{
							readingFileFields = true;
							fileNameFound = true;
						}
					}

					if (readingFileFields)
					{
						if (fileNameFound)
						{
							string field = row[2].ToString();

							field = field.Trim().ToUpper();

							if (field.Equals(fieldName.Trim().ToUpper()))
							{
								fieldNameFound = true;

								// An empty START is accepted only when the previous field's SLUT
								// equals postLength. Example: postLength 120 and previous SLUT 120
								// lets this row through, but the conversion below then fails on
								// the empty value.
								if (dataTable.Rows[i].ItemArray[5].ToString() == "")
								{
									if (!endValue.Equals(postLength))
									{
										errorMessage = "Fältet start är tomt, måste innehålla värde.";
										return false;
									}
								}

								//Försök konvertera startvärdet till en int
								try
								{
									fieldStart = Convert.ToInt32(dataTable.Rows[i].ItemArray[5].ToString().Trim());
									fieldLength = Convert.ToInt32(dataTable.Rows[i].ItemArray[7].ToString().Trim());
									return true;
								}
								catch (Exception)
								{
									errorMessage = "Start och slutvärdet för fältet "+fieldName+" måste vara numeriskt!";
									return false;
								}
							}

						}
					}

					// This runs for every row, also before the file name is found, so a
					// non-numeric SLUT anywhere above stops the search.
					try
					{
						//Plockar undan nuvarande slutvärde för att kunna lägga in detta som startvärde i nästa fält. Sista fältet om det har ett
						//slutvärde ska vara postens totala antal tecken. Är det en tom post direkt under första blir det inget värde i slut.
						if (row["FÄLTNAMN"].ToString() != "")
						{
							endValue = Convert.ToInt32(row["SLUT"].ToString().Trim());
						}
						else
						{
							// The first row with an empty FÄLTNAMN ends the scan, so fields below
							// a blank row are never searched.
							break;
						}
					}
					catch
					{
						errorMessage = "Ett slutvärde i postbebeskrivning är inte numerisk!";
						return false;
					}
					// i tracks the index of the current row so dataTable.Rows[i] is the same row
					// as row; it must be incremented only after the row is fully handled.
					i++;

				}// foreach (DataRow row in dataTable.Rows)

				if (!fileNameFound)
				{
					errorMessage = "Filnamnet "+fileName+" finns inte i postbeskrivningen.";
					return false;
				}

				if (!fieldNameFound)
				{
					errorMessage = "Fältnamnet "+fieldName+" finns inte i postbeskrivningen.";
					return false;
				}

				return true;
			}

					/// <summary>
					/// Looks at, every line in the "postbeskrivningen" which contains fields. Checks if every filename in the "post-
					/// beskrivningen" has the matching filename found in the file. True for one was enough.
					/// The start values of the fields are collected in fieldStartList.
					/// </summary>
					/// <param name="dataTable"></param>
					/// <param name="fileName"></param>
					/// <param name="errorMessage"> a String containing all possible error message to be shown</param>
					/// <param name="fieldStartList"></param>
					/// <param name="postLength"></param>
					/// <returns></returns>
					public bool FindFieldLengths(DataTable dataTable, String fileName, ref string errorMessage, ref List<int> fieldStartList, int postLength)
					{
						bool fileNameFound = false;
                        bool readingFileFields = false;

                        int endValue = 0;

						foreach (DataRow row in dataTable.Rows)
						{
							if (row.Table.Columns.Contains("FILNAMN"))
							{
								// Unlike FindFieldStartAndEnd, the cell is also trimmed here, so a
								// padded file name in the sheet still matches.
								if (fileName.Equals(row["FILNAMN"].ToString().ToUpper().Trim()))
								{
									readingFileFields = true;
									fileNameFound = true;
								}
							}

							if (readingFileFields)
							{
								if (row["START"].ToString() == "")
								{
                                    // An empty START after a field ending at postLength is
                                    // skipped, allowing blank rows after a complete record.
                                    // Example: postLength 80 and last SLUT 80 means the row is
                                    // skipped.
                                    if (!endValue.Equals(postLength))
                                    {
                                        errorMessage = "Fältet start är tomt, måste innehålla värde.";
                                        return false;
                                    }
                                    else
										continue;
								}

								//Jämför värdet för start plus längden av det hämtade värdet med endvalue, som ska stå i var post
								//För alltid motsvara filens längd för varje rad. Eller alltid vara det högsta startvärdet som finns skrivet i posten.
								//Kolla om värdet i fieldStart för det sista tillagda fältet är högre än det senast tillagda värdet i listan med start-
								//värden i listan fieldStartList. Anropa en funktion för att sätta detta true eller false. Skicka med samma.
								try
								{
									if (fieldStartList.Count > 0)
									{
										int i = fieldStartList.Count;
										// A START that is not greater than the previous one is taken
										// as the beginning of another file's fields and ends the scan
										// with success. Example: starts 1, 11, 31 followed by 1 stop
										// at the 1.
										if (!CompareValues(fieldStartList[i-1], Convert.ToInt32(row["START"])))
											return true;
									}

									//Plockar undan värdet i fältet start och lägger i en ArrayList. Vet ej om man kan byta till en vanlig int array.
									//Men lägg in de siffror som erhålles. Först 0, sen startvärde och sen undan en siffra.
									// The list is passed by reference and never cleared, so
									// repeated calls add to starts already collected.
									fieldStartList.Add(Convert.ToInt32(row["START"]));
								}
								catch(Exception)
								{
									errorMessage = "START-fältet måste vara numeriskt";
									return false;
								}

                                //Plockar undan nuvarande slutvärde för att kunna lägga in detta som startvärde i nästa fält. Sista fältet om det har ett
                                //slutvärde ska vara postens totala antal tecken. Är det en tom post direkt under första blir det inget värde i slut.
                                try
                                {
                                    endValue = Convert.ToInt32(row["SLUT"].ToString().Trim());
                                }
                                catch
                                {
                                    errorMessage = "Ett slutvärde i postbebeskrivning är inte numerisk!";
                                    return false;
                                }

                            }// if (readingFileFields)

                        }// foreach (DataRow row in dataTable.Rows)

                        if (!fileNameFound)
                        {
                            errorMessage = "Filnamnet " + fileName + " finns inte i postbeskrivningen.";
                            return false;
                        }

                        return true;
                    }

		#endregion

		#region PRIVATE METHODS

                    /// <summary>
                    /// Strictly greater: an equal start counts as not increasing.
                    /// </summary>
                    private bool CompareValues(int previousStart, int start)
                    {
                        if (start > previousStart)
                        {
                            return true;
                        }
                        return false;
                    }

		#endregion
		
	}
}
