/*
 * Appends timestamped error text to a fixed log file and swallows any failure while writing it.
 */
using System;
using System.IO;

namespace Weltera.Activation
{
    public static class logrotate
    {
        /// <summary>
        /// Logs the message and the stack trace on separate lines.
        /// </summary>
        public static void catchError(Exception errExp)
        {
                catchError(errExp.Message + "\r\n" + errExp.StackTrace.ToString());
        }
        public static void catchError(string error)
        {
            try
            {
                string fileName = @"C:\\WelteraLog.log";
                // The local time is prefixed in year/month/day 24-hour form.
                string strMsg = string.Format("{0}: {1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), error);
                // Append mode creates the file if it is absent and otherwise adds to its end.
                using (StreamWriter sw = new StreamWriter(fileName, true))
                {
                    sw.WriteLine(strMsg);
                    sw.Flush();
                    sw.Close();
                }



            }
            catch { }
        }
    }
}
