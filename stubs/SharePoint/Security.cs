// Stand-in for SharePoint Server's security: the object-model permission attribute the solution
// declares (the stand-in grants the object model to all code, as a full-trust farm does), and
// SPSecurity's elevated and redirect-free scopes (the stand-in has one account and no access
// checks, so code runs as it is).
using System;
using System.Security;
using System.Security.Permissions;

namespace Microsoft.SharePoint.Security
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false), Serializable]
    public sealed class SharePointPermissionAttribute : CodeAccessSecurityAttribute
    {
        public SharePointPermissionAttribute(SecurityAction action) : base(action) { }

        public bool ObjectModel { get; set; }

        public override IPermission CreatePermission() { return new SecurityPermission(PermissionState.Unrestricted); }
    }
}

namespace Microsoft.SharePoint
{
    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode) { secureCode(); }

        /// <summary>Within the scope, a denied access throws instead of redirecting to the access-denied page.</summary>
        public sealed class SuppressAccessDeniedRedirectInScope : IDisposable
        {
            public void Dispose() { }
        }
    }
}
