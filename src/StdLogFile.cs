using System;
using System.IO;

namespace MELTAZA.Vienna.OBComLib.Common
{
    /// <summary>
    /// The standard log: OBComLib.log in the program's folder, one line a call.
    /// </summary>
    public class StdLogFile
    {
        /// <summary>
        /// the one standard log
        /// </summary>
        public static readonly StdLogFile LogFile = new StdLogFile();

        private string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OBComLib.log");

        /// <summary>
        /// appends one line, the time and the text
        /// </summary>
        /// <param name="text">the text to log</param>
        public void Log(string text)
        {
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }
    }
}
