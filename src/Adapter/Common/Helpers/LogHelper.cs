/*
 * Wraps one log4net logger, named after LogHelper, in static methods. Configure loads the log4net
 * settings, so it has to run before entries are written as configured. Info and timing entries go
 * at Info level and the rest at Error. LogIncomingMessage writes message copies to disk and only
 * logs its own failures.
 */
using System;
using System.IO;
using log4net;
using log4net.Config;

namespace dorvaFen.Adapter.Common.Helpers
{
    /// <summary>
    /// Writes the adapter's log through log4net, configured from the log4net section of the
    /// config file.
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LogHelper));

        public static void Configure()
        {
            // Without arguments this reads the log4net section of the running process's
            // configuration file.
            XmlConfigurator.Configure();
        }

        public static void WriteInfo(string message)
        {
            log.Info(message);
        }

        public static void WriteError(string message)
        {
            log.Error(message);
        }

        public static void WriteException(Exception ex)
        {
            log.Error(ex.Message, ex);
        }

        public static void WriteException(Exception ex, string message)
        {
            log.Error(message, ex);
        }

        public static void WriteTiming(string operation, string detail, TimeSpan elapsed)
        {
            // For example, operation "Send", detail "ABC" and 12.5 ms give "Send ABC took 12.5ms".
            log.InfoFormat("{0} {1} took {2}ms", operation, detail, elapsed.TotalMilliseconds);
        }

        /// <summary>
        /// Writes a copy of a message to the given file.
        /// </summary>
        public static void LogIncomingMessage(string content, string path)
        {
            try
            {
                // GetFullPath resolves a relative path against the current directory first, so
                // even a bare file name yields a folder to create. Creating a folder that already
                // exists does nothing.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, content);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so a failed debug copy never stops the
                // message the caller is handling.
                WriteException(ex, "Could not write the message copy " + path);
            }
        }
    }
}
