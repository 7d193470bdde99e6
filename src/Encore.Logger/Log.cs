/*
 * Appends tab-separated lines to PatientPresenter.log in the program's base folder. LogError and
 * LogDebug differ only in the level word and in whether an exception's text is written. Each entry
 * holds the round-trip local time, the level, the source type, the message and the exception text
 * (empty when none), and ends with a newline.
 */
using System;
using System.IO;

namespace Encore.Logger
{
    /// <summary>
    /// Appends one line a message to the log file beside the program.
    /// </summary>
    public static class Log
    {
        private static readonly string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PatientPresenter.log");
        private static readonly object Sync = new object();

        public static void LogError(string message, Type source)
        {
            Write("ERROR", message, null, source);
        }

        public static void LogDebug(string message, Exception exception, Type source)
        {
            Write("DEBUG", message, exception, source);
        }

        private static void Write(string level, string message, Exception exception, Type source)
        {
            string line = string.Format("{0:o}\t{1}\t{2}\t{3}\t{4}{5}", DateTime.Now, level, source, message, exception, Environment.NewLine);
            // The lock stops entries written by threads of this process from interleaving; an
            // exception thrown by the append goes on to the caller.
            lock (Sync)
            {
                File.AppendAllText(LogFile, line);
            }
        }
    }
}
