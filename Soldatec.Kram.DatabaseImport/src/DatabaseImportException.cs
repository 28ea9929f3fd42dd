/*
 * Exception for import failures such as an existing database or a path outside its folder, often
 * wrapping a SqlException as the inner cause.
 */
using System;

namespace Soldatec.Kram.DatabaseImport
{
    public class DatabaseImportException : Exception
    {
        public DatabaseImportException(string meddelande)
            : base(meddelande)
        {
        }

        public DatabaseImportException()
        {
        }

        public DatabaseImportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
