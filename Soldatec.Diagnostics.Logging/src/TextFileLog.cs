/*
 * Appends lines to one text file through a StreamWriter that is opened on first use of Writer, so
 * constructing a TextFileLog touches no file. The new writer is registered with Log for its
 * two-second flush, and Dispose unregisters it, which also flushes it, before disposing it.
 */
using System;
using System.IO;

namespace Soldatec.Diagnostics.Logging
{
    public class TextFileLog : IDisposable
    {
        public StreamWriter Writer
        {
            get
            {
                if (this.writer == null)
                    this.writer = StartNewWriter();
                return this.writer;
            }
            // A writer assigned here skips StartNewWriter, so it gets no header and is not in
            // Log's flush list.
            set
            {
                this.writer = value;
            }
        }

        private string fileName;
        private string header;
        private StreamWriter writer;
        private bool disposed;

        public TextFileLog(string fileName)
        {
            this.fileName = fileName;
        }

        public TextFileLog(string fileName, string header)
        {
            this.fileName = fileName;
            this.header = header;
        }

        private StreamWriter StartNewWriter()
        {
            bool writeHeaderAfterOpen = false;
            // The header is written only when the file does not exist yet, so reopening an
            // existing log never repeats it.
            if (this.header != null && !File.Exists(fileName))
            {
                writeHeaderAfterOpen = true;
            }

            StreamWriter newWriter = new StreamWriter(this.fileName, true);
            if (writeHeaderAfterOpen)
            {
                newWriter.WriteLine(this.header);
            }
            Soldatec.Diagnostics.Logging.Log.AddWriterToFlush(newWriter);
            return newWriter;
        }

        public void WriteLine(string message)
        {
            this.Writer.WriteLine(message);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.writer != null)
                    {
                        Soldatec.Diagnostics.Logging.Log.RemoveWriterToFlush(this.writer);
                        this.writer.Dispose();
                    }
                }
            }
            // After the first call this flag makes every later Dispose call do nothing.
            this.disposed = true;
        }
    }
}
