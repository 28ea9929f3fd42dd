/*
 * Turns an Excel workbook into a Paket. The workbook is opened with EPPlus, and each worksheet
 * becomes a DataTable of trimmed row-1 header names and cell texts; any cell whose shown text
 * differs from its raw value is reported. The first two tables decide the package type.
 * AllSheets.Setup then sets the column layout for that type, and a ReadSheets instance reads sheet
 * 1, sheet 2 and, when present, sheet 3. Errors gather in Fel, and whenever any exist the entry
 * method returns null instead of the package.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel;

public class ExcelAnropare
{
    private ReadSheets readSheets;

    public Paket Paket => readSheets?.Paket;

    public List<string> Fel { get; private set; } = new();

    public ExcelAnropare()
    {
    }

    public Paket LäsOchVerifiera(string excelfil) // Läs och verifiera
    {
        DataTable[] tables;
        using (var package = new ExcelPackage(new FileInfo(excelfil)))
        {
            if (!CheckSheetCount(package))
            {
                Fel.Add("Excelfilen ska bestå av två-tre blad.\n");
                return null;
            }

            // Every worksheet is converted even after a badly formatted cell is found, so all such
            // cells are reported together.
            tables = GetDataTables(package, Fel);
        }

        if (Fel.Count > 0)
        {
            return null;
        }

        // Identify pakettyp (external/internal)
        var pakettyp = IdentifyPakettyp(tables[0], tables[1]);
        if (pakettyp == Pakettyp.Unknown)
        {
            Fel.Add(
                "Excelarks-typen kunde inte identifieras. Kontrollera att alla rubriknamn stämmer med mallarna.");
            return null;
        }

        // Setup Sheet variables
        AllSheets.Setup(pakettyp);

        readSheets = new ReadSheets(pakettyp);
        readSheets.ReadSheet1(tables[0]);
        readSheets.ReadSheet2(tables[1]);

        // Only these two types have a third sheet; CheckSheetCount allows two, so it is read only
        // when the workbook really has three sheets.
        if ((pakettyp == Pakettyp.AdbProjekt47 || pakettyp == Pakettyp.Adb2012) && tables.Length > 2)
        {
            readSheets.ReadSheet3(tables[2]);
        }

        if (readSheets.Fel.Count > 0)
        {
            // Fel is empty here because any earlier error returned above, so taking over the
            // reader's list drops nothing.
            Fel = readSheets.Fel;
        }

        // Reading Paket goes through ReadSheets.Paket, which calls DeriveMembers on the package
        // before it is returned.
        return (Fel.Count == 0) ? Paket : null;
    }

    public static bool CheckSheetCount(ExcelPackage package)
    {
        ArgumentNullException.ThrowIfNull(package);

        const int expectedSheetCountMin = 2;
        const int expectedSheetCountMax = 3;

        var actual = package.Workbook.Worksheets.Count;
        return (actual >= expectedSheetCountMin && actual <= expectedSheetCountMax);
    }


    public static DataTable[] GetDataTables(ExcelPackage package, List<string> fel)
    {
        ArgumentNullException.ThrowIfNull(package);

        // The array will have as many elements as there are worksheets in the workbook.
        var tables = new DataTable[package.Workbook.Worksheets.Count];

        for (var t = 0; t < tables.Length; t++)
        {
            tables[t] = GetDataTable(package, t, fel);
        }

        return tables;
    }

    public static DataTable GetDataTable(ExcelPackage package, int sheet, List<string> fel)
    {
        ArgumentNullException.ThrowIfNull(package);
        ArgumentNullException.ThrowIfNull(fel);

        var table = new DataTable();
        var workSheet = package.Workbook.Worksheets[sheet + 1]; // EPPlus 4 counts worksheets from 1
        if (workSheet.Dimension == null)
        {
            return table;
        }

        // Header names come from row 1. An empty header becomes Empty_ plus the cell address, such
        // as Empty_C1. A repeated header gets its running count appended, so a third Namn column
        // is named Namn_3, since DataTable column names must be unique. The list keeps the
        // unsuffixed names, so the first Namn counts 1 and stays as it is.
        List<string> columnNames = [];
        for (var colIndex = 1; colIndex <= workSheet.Dimension.Columns; colIndex++)
        {
            var cell = workSheet.Cells[1, colIndex]; // If the first block of the headers is empty
            var columnName = cell.Text.Trim();
            if (string.IsNullOrEmpty(columnName))
            {
                columnName = "Empty_" + cell.Address;
            }

            columnNames.Add(columnName);
            var occurrences = columnNames.Count(x => x.Equals(columnName));
            if (occurrences > 1)
            {
                columnName = $"{columnName}_{occurrences}";
            }

            table.Columns.Add(columnName);
        }

        // Add rows
        for (var rowIndex = 2; rowIndex <= workSheet.Dimension.End.Row; rowIndex++)
        {
            // Row 1 held the headers, so worksheet row r becomes table row r - 2; ReadSheets
            // relies on this when it adds 2 to a table index.
            var wsRow = workSheet.Cells[rowIndex, 1, rowIndex, workSheet.Dimension.Columns];
            var row = table.NewRow();
            foreach (var cell in wsRow)
            {
                // A cell whose shown text differs from its raw value, such as 0.5 formatted to
                // show 50%, is reported. Its shown text is still stored, so reading goes on.
                if (cell.Text != (cell.Value?.ToString() ?? ""))
                {
                    fel.Add(
                        $"Formateringen på cell {cell.Address} i blad {cell.Worksheet.Name} är felaktig, se till att den är satt till text.");
                }

                // Cells are placed by their 1-based worksheet column. Any table field not filled
                // here stays DBNull, which AllSheets.Read turns into an empty string.
                row[cell.Start.Column - 1] = cell.Text;
            }

            table.Rows.Add(row);
        }

        return table;
    }

    /// <summary>
    /// The checks run in this order and the first match wins; each later check reads column 1, 3 or
    /// 5 of sheet 2, and a sheet 2 without that column does not match it.
    /// </summary>
    public static Pakettyp IdentifyPakettyp(DataTable table1, DataTable table2)
    {
        ArgumentNullException.ThrowIfNull(table1);
        ArgumentNullException.ThrowIfNull(table2);

        if (table1.Columns.Count == 0)
        {
            return Pakettyp.Unknown;
        }

        // This check reads sheet 1 and runs first, so a workbook marked ra-intern, compared
        // without regard to case, is AdbProjekt47 whatever its sheet 2 headers say.
        if (Sheet1.ReadValue(table1, 20).Equals("ra-intern",
                StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.AdbProjekt47;
        }

        if (table2.Columns.Count > 1 && table2.Columns[1].ColumnName.Equals("posttypnamn", StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.Adb2012;
        }

        if (table2.Columns.Count > 3 && table2.Columns[3].ColumnName.Equals("schema/dtd", StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.Xml2012;
        }

        if (table2.Columns.Count > 5 && table2.Columns[5].ColumnName.Equals("speltid (endast audio och video)",
                StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.Webb2012;
        }

        return Pakettyp.Unknown;
    }
}
