using System;
using System.Linq;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel;

/// <summary>
/// Sheet1, Sheet2 and Sheet3 hold static column and row positions, so Setup must run for the
/// package type before any sheet is read, and a later call overwrites the layout for every reader.
/// </summary>
internal static class AllSheets
{
    internal static void Setup(Pakettyp pakettyp)
    {
        switch (pakettyp)
        {
            case Pakettyp.Adb2012:
                Sheet1.SetupAdbOrXml2010();
                Sheet2.SetupExternAdb();
                Sheet3.SetupExternAdb();
                break;
            case Pakettyp.Xml2012:
                Sheet1.SetupAdbOrXml2010();
                Sheet2.SetupXml();
                break;
            case Pakettyp.Webb2012:
                Sheet1.SetupWebb();
                Sheet2.SetupWebb();
                break;
            case Pakettyp.AdbProjekt47:
                Sheet1.SetupP47();
                Sheet2.SetupIntern();
                Sheet3.SetupIntern();
                break;
            default:
                throw new ArgumentException("Unknown pakettyp.");
        }
        return;
    }

    /// <summary>
    /// Rows past the end give an empty string instead of an exception, so optional trailing rows
    /// read as blank.
    /// </summary>
    internal static string Read(System.Data.DataTable table, int rowNumber, int column)
    {
        return table.Rows.Count <= rowNumber ? "" : table.Rows[rowNumber][column].ToString().Trim();
    }

    /// <summary>
    /// Columns past the end of the row give an empty string, so sheets with fewer columns than a
    /// layout expects read as blank cells; so does -1, an item with no column in the layout.
    /// </summary>
    internal static string Read(this System.Data.DataRow row, int kolumn)
    {
        return kolumn < 0 || row.ItemArray.Length <= kolumn ? "" : row[kolumn].ToString().Trim();
    }

    /// <summary>
    /// Zero-based position of the row in its table; callers add 2 to get the spreadsheet row
    /// number.
    /// </summary>
    internal static int GetIndex(this System.Data.DataRow row)
    {
        return row.Table.Rows.IndexOf(row);
    }
}
