// Stand-in for SharePoint's SPSite, SPWeb and SPUser: one site whose webs keep their lists in memory
// for the life of the process, and the stand-in for its sign-in: user=system in the query string is
// the site's system account (SHAREPOINT\system), any other request an ordinary user.
using System;
using System.Collections.Concurrent;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        internal static readonly Guid CurrentSiteId = Guid.NewGuid();
        private static readonly Guid RootWebId = Guid.NewGuid();

        public SPSite(Guid id)
        {
            ID = id;
        }

        public Guid ID { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }
        /// <summary>
        /// Every SPSite opens this same root web and its lists, whatever its ID; SharePoint throws
        /// for a site ID that doesn't exist.
        /// </summary>
        public SPWeb RootWeb { get { return OpenWeb(RootWebId); } }
        public SPUser SystemAccount { get { return new SPUser(1073741823); } }

        public SPWeb OpenWeb(Guid id)
        {
            return new SPWeb(this, id);
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        private static readonly ConcurrentDictionary<Guid, SPListCollection> ListsByWeb = new ConcurrentDictionary<Guid, SPListCollection>();

        internal SPWeb(SPSite site, Guid id)
        {
            Site = site;
            ID = id;
        }

        public Guid ID { get; private set; }
        public SPSite Site { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }
        public SPListCollection Lists { get { return ListsByWeb.GetOrAdd(ID, id => new SPListCollection()); } }

        public SPUser CurrentUser
        {
            get
            {
                bool isSystem = HttpContext.Current.Request.QueryString["user"] == "system";
                return isSystem ? Site.SystemAccount : new SPUser(1);
            }
        }

        /// <summary>Lists are kept in memory as they change: nothing is left to write.</summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    public class SPUser
    {
        public SPUser(int id)
        {
            ID = id;
        }

        public int ID { get; private set; }
    }
}
