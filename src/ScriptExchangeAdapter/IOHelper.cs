using System;
using System.Xml;
using System.IO;

namespace Dorvafen.ScriptExchangeAdapter
{
  /// <summary>
  /// Helper for reading and writing application files to disk
  /// </summary>
  internal static class IOHelper
  {
        #region Private Methods

        /// <summary>
        /// Create a logfile with the structure for storing Scripts and other Actions
        /// </summary>
        /// <param name="logFilePath"></param>
        private static void CreateLogFile(String logFilePath)
        {
            //write new log file
            XmlDocument document = new XmlDocument();
            // The declaration is inserted ahead of the root, so the saved file starts with an XML
            // header followed by an empty Activities element.
            XmlDeclaration xmlDeclaration = document.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement activitiesElement = document.CreateElement("Activities");

            document.InsertBefore(xmlDeclaration, document.DocumentElement);
            document.AppendChild(activitiesElement);
            document.Save(logFilePath);
        }

        /// <summary>
        /// This function returns the Log XML document.  If no file is available on disk, a new file is created.
        /// </summary>
        /// <param name="logFilePath"></param>
        /// <returns></returns>
        internal static XmlDocument GetLogFile(String logFilePath)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (!File.Exists(logFilePath))
            {
                // A missing file is created first so Load below always has a file to read, even on
                // the very first call.
                CreateLogFile(logFilePath);
            }
            document.Load(logFilePath);
            return document;
        }

        internal static string GetFilename(string messageStorePath, string messageType, string prescriptionScid, Guid prescriptionGuid, string conversationId, string destinationId)
        {
            // Parts are joined with underscores, so an SCID or conversation id that holds an
            // underscore will shift the parts GetFilenameParameters reads back.
            string filename = string.Format("{0}_{1}_{2}_{3}_{4}.xml", messageType, prescriptionScid, prescriptionGuid.ToString(), conversationId, destinationId);
            return Path.Combine(messageStorePath, filename);
        }

        /// <summary>
        /// Returns the name split on underscores, or null when the name lacks a second part or the
        /// third part is not a Guid.
        /// </summary>
        internal static string[] GetFilenameParameters(string fullFilename)
        {
            try
            {
                FileInfo fi = new FileInfo(fullFilename);
                string[] parameters = fi.Name.Split(new char[] { '_' });
                // Reading parts 1 and 2 checks the format: an index or Guid parse failure drops
                // into the catch and yields null.
                string scid = parameters[1];
                string guid = new Guid(parameters[2]).ToString();
                return parameters;
            }
            catch (Exception)
            {
                //invalid file format
                return null;
            }

        }

        #endregion
    }
}
