using System;
using System.IO;
using System.Text;

namespace Lormevik.BreezePanel.Shared
{
    /// <summary>
    /// Writes the add-ins' errors to the Breeze log file in the user's local application data.
    /// </summary>
    public static class BreezeLogHelper
    {
        public static string LogFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Lormevik", "BreezePanel", "BreezePanel.log");
            }
        }

        public static void Error(Exception exception)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, string.Format("{0:u} ERROR {1}{2}", DateTime.Now, GetFullStackTrace(exception), Environment.NewLine));
            }
            catch
            {
                // The log must never stop the add-in.
            }
        }

        /// <summary>
        /// The message and stack trace of the exception and of each inner exception.
        /// </summary>
        public static string GetFullStackTrace(Exception exception)
        {
            var text = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current != exception)
                    text.AppendLine("Inner exception:");
                text.AppendLine(current.GetType().FullName + ": " + current.Message);
                text.AppendLine(current.StackTrace);
            }
            return text.ToString();
        }
    }
}
