/*
 * Passes exceptions that reach the AppDomain unhandled to logrotate.catchError.
 */
using System;
using System.Net.Mail;
using Weltera.Activation;

namespace CalsaVio.Core
{
    class UnHandledException
    {
        /// <summary>
        /// Each instance adds another subscription of the static handler, so each construction
        /// makes every such exception reach catchError once more.
        /// </summary>
        public  UnHandledException()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }
        private static void catchError(Exception errExp)
        {
            logrotate.catchError(errExp);
        }
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            catchError((Exception)e.ExceptionObject);
        }

    }
}
