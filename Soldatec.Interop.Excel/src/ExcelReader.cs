using System;
using System.Data;
using System.Text.RegularExpressions;

using ExcelDataReader;

namespace Soldatec.Interop.Excel
{
	/// <summary>
	/// Reads worksheets of an Excel workbook (.xls) into a DataTable. The file is opened
	/// for every call and closed again before the call returns, so it is never left locked.
	/// </summary>
	public class ExcelReader
	{
		private int firstColumn = 0;
		private int lastColumn = int.MaxValue;
		private int firstRow = 0;
		private int lastRow = int.MaxValue;
		private string sheetRange = "";

		/// <summary>Path of the workbook.</summary>
		public string ExcelFilename { get; set; }

		/// <summary>Name of the worksheet GetTable reads.</summary>
		public string SheetName { get; set; }

		/// <summary>
		/// The first row of the range gives the column names. Otherwise the columns are named
		/// F1, F2, ... and the first row is data.
		/// </summary>
		public bool Headers { get; set; }

		/// <summary>
		/// Every cell keeps its own type (a number as double, text as string), so columns that
		/// mix numbers and text are read whole.
		/// </summary>
		public bool MixedData { get; set; }

		/// <summary>
		/// The file is opened and closed within each call, so there is no connection to keep.
		/// </summary>
		public bool KeepConnectionOpen { get; set; }

		/// <summary>
		/// Cell range such as "A1:Z65536". Left unset, the whole sheet is read.
		/// </summary>
		public string SheetRange
		{
			get { return sheetRange; }
			set
			{
				Match m = Regex.Match(value ?? "", @"^\s*([A-Za-z]+)(\d+)\s*:\s*([A-Za-z]+)(\d+)\s*$");

				firstColumn = ColumnIndex(m.Groups[1].Value);
				firstRow = Convert.ToInt32(m.Groups[2].Value) - 1;
				lastColumn = ColumnIndex(m.Groups[3].Value);
				lastRow = Convert.ToInt32(m.Groups[4].Value) - 1;
				sheetRange = value;
			}
		}

		/// <summary>
		/// The names of the workbook's worksheets, in the order of the workbook.
		/// </summary>
		public string[] GetExcelSheetNames()
		{
			List<string> names = new List<string>();

			using (FileStream stream = OpenFile())
			using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
			{
				do
				{
					names.Add(reader.Name);
				} while (reader.NextResult());
			}

			return names.ToArray();
		}

		/// <summary>
		/// Reads SheetRange of the sheet SheetName. Blank cells are DBNull. Blank rows after the last
		/// row with a value are left out.
		/// </summary>
		public DataTable GetTable()
		{
			List<object[]> rows = new List<object[]>();
			int columnCount = 0;

			using (FileStream stream = OpenFile())
			using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
			{
				while (!string.Equals(reader.Name, SheetName, StringComparison.OrdinalIgnoreCase))
				{
					if (!reader.NextResult())
						throw new ArgumentException("The sheet '" + SheetName + "' does not exist in " + ExcelFilename + ".");
				}

				int rowIndex = 0;
				while (rowIndex <= lastRow && reader.Read())
				{
					if (rowIndex >= firstRow)
					{
						int last = Math.Min(lastColumn, reader.FieldCount - 1);
						object[] values = new object[Math.Max(0, last - firstColumn + 1)];
						for (int c = firstColumn; c <= last; c++)
						{
							object value = reader.GetValue(c);
							values[c - firstColumn] = value ?? DBNull.Value;
						}
						columnCount = Math.Max(columnCount, values.Length);
						rows.Add(values);
					}
					rowIndex++;
				}
			}

			// Blank rows at the end of the sheet are not part of the table.
			while (rows.Count > 0 && rows[rows.Count - 1].All(v => v == DBNull.Value || v.ToString().Trim() == ""))
				rows.RemoveAt(rows.Count - 1);

			DataTable table = new DataTable(SheetName);
			int firstDataRow = 0;

			for (int c = 0; c < columnCount; c++)
			{
				string name = "";
				if (Headers && rows.Count > 0 && c < rows[0].Length && rows[0][c] != DBNull.Value)
					name = rows[0][c].ToString().Trim();
				if (name == "" || table.Columns.Contains(name))
					name = "F" + (c + 1);
				table.Columns.Add(name, typeof(object));
			}
			if (Headers)
				firstDataRow = 1;

			for (int r = firstDataRow; r < rows.Count; r++)
			{
				DataRow row = table.NewRow();
				for (int c = 0; c < columnCount; c++)
					row[c] = c < rows[r].Length ? rows[r][c] : DBNull.Value;
				table.Rows.Add(row);
			}

			return table;
		}

		private FileStream OpenFile()
		{
			// Shared for writing too, so a workbook open in a spreadsheet program can still be read.
			return new FileStream(ExcelFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		private static int ColumnIndex(string letters)
		{
			int index = 0;
			foreach (char ch in letters.ToUpperInvariant())
				index = index * 26 + (ch - 'A' + 1);
			return index - 1;
		}
	}
}
