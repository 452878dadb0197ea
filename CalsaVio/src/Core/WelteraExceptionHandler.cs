/*
 * HTTP module that replaces request errors with a transfer to /_layouts/MyCustomErrorPage.aspx and
 * registers the AppDomain-wide handler.
 */
using System;
using System.Web;

namespace CalsaVio.Core
{
    class WelteraExceptionHandler : IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.Error += new EventHandler(context_Error);
            new UnHandledException();


        }

        private void context_Error(object sender, EventArgs e)
        {
            HttpContext ctx = HttpContext.Current;
            // The error is cleared and the buffered output is dropped before the transfer, so the
            // custom page is rendered on its own instead of the default error page.
            ctx.Server.ClearError();
            ctx.Response.Clear();
            ctx.Server.Transfer("/_layouts/MyCustomErrorPage.aspx");
        }

    }
}
