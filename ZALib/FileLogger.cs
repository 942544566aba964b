using System;
using System.IO;

namespace ZALib
{
    /// <summary>
    /// Appends dated lines to the log file "name.log" in the program's folder.
    /// </summary>
    public class FileLogger
    {
        private readonly string path;
        private readonly object sync = new object();

        public FileLogger(string name)
        {
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".log");
        }

        public void Write(string line)
        {
            lock (sync)
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + line + Environment.NewLine);
        }

        /// <summary>
        /// Writes the line marked with its category, e.g. the diagnostic log's.
        /// </summary>
        public void Write(string line, string category)
        {
            Write("[" + category + "] " + line);
        }
    }
}
