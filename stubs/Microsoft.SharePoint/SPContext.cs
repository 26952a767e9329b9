// Stand-in for SharePoint's SPContext: one per request, on the one site; the page is in edit mode
// when the query string says ControlMode=Edit, as SharePoint's own does.
using System;
using System.Collections;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        private SPContext(HttpRequest request)
        {
            Site = new SPSite(SPSite.CurrentSiteId);
            Web = Site.RootWeb;
            FormContext = new SPFormContext();
            FormContext.FormMode = request.QueryString["ControlMode"] == "Edit" ? SPControlMode.Edit : SPControlMode.Display;
        }

        public static SPContext Current
        {
            get
            {
                IDictionary items = HttpContext.Current.Items;
                return (SPContext)(items["SPContext"] ?? (items["SPContext"] = new SPContext(HttpContext.Current.Request)));
            }
        }

        public SPSite Site { get; private set; }
        public SPWeb Web { get; private set; }
        public SPFormContext FormContext { get; private set; }
    }

    public class SPFormContext
    {
        public SPControlMode FormMode { get; internal set; }
    }

    public enum SPControlMode
    {
        Display,
        Edit
    }

    public static class SPSecurity
    {
        /// <summary>The stand-in has no rights to raise: the code runs as it is.</summary>
        public static void RunWithElevatedPrivileges(Action secureCode)
        {
            // Runs as the caller, unlike SharePoint, which runs the delegate under the application
            // pool's account.
            secureCode();
        }
    }
}
