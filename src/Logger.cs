/*
 * Appends a line to log.txt in the program folder, with the local time in 24-hour format before
 * the message.
 */
using System;
using System.IO;

namespace Localization_Editor
{
    public static class Logger
    {
        public static void WriteLog(string Message)
        {
            string Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");
            File.AppendAllText(Path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Message + Environment.NewLine);
        }
    }
}
