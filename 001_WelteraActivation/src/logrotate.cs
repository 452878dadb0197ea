using System;
using System.IO;

namespace Weltera.Activation
{
    public static class logrotate
    {
        public static void catchError(Exception errExp)
        {
                catchError(errExp.Message.ToString() + "\r\n" + errExp.StackTrace.ToString());
        }
        public static void catchError(string error)
        {
            try
            {
                string strMsg = string.Empty;
                string FFileName = @"C:\\WelteraLog.log";
                strMsg = string.Format("{0}: {1}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), error);
                using (StreamWriter sw = new StreamWriter(FFileName, true))
                {
                    sw.WriteLine(strMsg);
                    sw.Flush();
                    sw.Close();
                }



            }
            catch (Exception er1) { }
        }
    }
}
