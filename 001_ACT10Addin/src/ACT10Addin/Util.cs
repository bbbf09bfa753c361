/*
 * Appends timestamped lines to a per-day log file under the user's local application data folder.
 * WriteLine resolves the path through GetLogPath on every call, then opens the file, writes one
 * line and closes it, so no handle stays open between calls. start and end manage a separate
 * writer, tw, on logs.log in the working directory.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace ACT10Addin
{
    public class util
    {
        public TextWriter tw;
        public StreamWriter debugWriter;

        public void start()
        {
            tw = new StreamWriter("logs.log");
            // This goes through WriteLine, so it lands in the dated file, not in logs.log.
            WriteLine("Logs started at " + DateTime.Now.ToString());
        }

        public void end()
        {
            // Needs start to have run first, or tw is null and this throws.
            tw.Close();
        }

        public void WriteLine(string output)
        {
            // Every failure is swallowed, including an empty path from GetLogPath, which FileInfo
            // rejects, so the line is lost and the caller never sees an exception.
            try
            {
                DateTime writetime = DateTime.Now;

                FileInfo fi = new FileInfo(GetLogPath());
                if (fi.Exists)
                {
                    debugWriter = new StreamWriter(fi.Open(FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                }
                else
                {
                    debugWriter = new StreamWriter(fi.Open(FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
                }

                debugWriter.WriteLine(writetime.ToString() + "   " + output);
                debugWriter.Close();
            }
            catch (Exception)
            {
            }
        }

        private string GetLogPath()
        {
            Microsoft.Win32.RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");

            if (regKey == null)
            {
                return string.Empty;
            }

            try
            {
                // Registry value names are case-insensitive, so the upper-cased name still
                // matches; a missing value yields an empty string.
                string dirPath = (string)regKey.GetValue("Local AppData".ToUpper(), string.Empty);
                dirPath = dirPath + "\\SollaNo\\WorldCard\\Log\\ACTSyncTemp";
                Directory.CreateDirectory(dirPath);

                dirPath = dirPath + @"\ACTAddin";
                DateTime writetime = DateTime.Now;
                // The file name is "ACTAddin" followed by the year and the two-digit month and day,
                // so the name changes daily and no two days share one.
                dirPath = dirPath + writetime.Year.ToString() + writetime.Month.ToString("00") + writetime.Day.ToString("00");
                dirPath = dirPath + ".log";

                return dirPath;
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                regKey.Close();
            }
        }

    }
}
