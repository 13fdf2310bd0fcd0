// Stand-in for the maker's logging library (LogModule, not served): dated lines in a log file beside the program.
using System;
using System.IO;
using System.Windows.Forms;

namespace LogModule
{
    public static class Log
    {
        public static void Error(string message, bool show)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log");
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            if (show)
                MessageBox.Show(message);
        }
    }
}
