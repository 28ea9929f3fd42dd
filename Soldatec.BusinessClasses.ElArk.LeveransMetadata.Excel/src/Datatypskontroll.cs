using System;
using System.Collections.Generic;
using System.Globalization;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel;

public class Datatypskontroll
{
    private readonly List<string> errors = new();

    /// <summary>
    /// Accepts either an Excel serial day number or a date string and returns the date formatted in
    /// sv-SE; returns null and records an error when neither parses. Empty input returns 1900-01-01
    /// 00:00:00.
    /// </summary>
    public string KontrolleraDatum(string excelDate)
    {
        var culture = new CultureInfo("sv-SE");
        var checkedDate = Convert.ToDateTime("1900-01-01 00:00:00", culture);

        // Try to convert to datetime format
        if (!string.IsNullOrEmpty(excelDate))
        {
            // If datatype is Excel date numerical, convert it to datetime
            try
            {
                // Non-numeric text throws FormatException here and falls through to TryParse
                // below, so date strings are still accepted.
                checkedDate = ExcelDate(Convert.ToInt32(excelDate, culture));
                excelDate = checkedDate.ToString(culture);
                // Keeps only the date part, for example "2021-03-04 00:00:00" becomes
                // "2021-03-04".
                excelDate = excelDate[..10];
            }
            catch (ArgumentOutOfRangeException ex) // must be left empty
            {
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }

            if (!DateTime.TryParse(excelDate, culture, DateTimeStyles.AssumeLocal, out checkedDate))
            {
                errors.Add("Can't parse string into a date: " + excelDate);
                return null;
            }
        }

        // Converted date
        return Convert.ToString(checkedDate, culture);
    }

    /// <summary>
    /// Serial 1 is 1900-01-01. Up to 59 the serial is shifted by one to make up for the nonexistent
    /// 1900-02-29 that Excel counts; 693593 is the day count from 0001-01-01 to 1899-12-31, and the
    /// product converts days to 100-nanosecond ticks.
    /// </summary>
    private static DateTime ExcelDate(int serialNumber)
    {
        if (serialNumber < 60)
        {
            serialNumber++;
        }

        return new DateTime((serialNumber + 693593) * (long)(24 * 3600) * 10000000);
    }
}
