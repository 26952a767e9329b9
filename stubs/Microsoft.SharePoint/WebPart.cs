// Stand-in for SharePoint's WebPart base class: Render hands on to RenderWebPart, and SaveProperties
// keeps the [WebPartStorage] properties under the part's ID, in memory for the life of the site
// where SharePoint keeps them in its content database, to set them back when the part is next created.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        private static readonly ConcurrentDictionary<string, Dictionary<PropertyInfo, object>> Stored = new ConcurrentDictionary<string, Dictionary<PropertyInfo, object>>();
        private bool saveProperties;

        public bool SaveProperties
        {
            get { return saveProperties; }
            set
            {
                saveProperties = value;
                // Takes the values when set to true, so later changes that request are lost;
                // SharePoint saves them at the end of the request.
                if (value)
                    Stored[ID] = GetType().GetProperties()
                        .Where(p => p.GetCustomAttributes<WebPartStorageAttribute>().Any(a => a.Storage != Storage.None))
                        .ToDictionary(p => p, p => p.GetValue(this));
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Dictionary<PropertyInfo, object> values;
            if (Stored.TryGetValue(ID, out values))
                foreach (KeyValuePair<PropertyInfo, object> value in values)
                    value.Key.SetValue(this, value.Value);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderWebPart(writer);
        }

        protected virtual void RenderWebPart(HtmlTextWriter output)
        {
        }
    }

    public enum Storage
    {
        None,
        Personal,
        Shared
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WebPartStorageAttribute : Attribute
    {
        public WebPartStorageAttribute(Storage storage)
        {
            Storage = storage;
        }

        public Storage Storage { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string displayName)
        {
        }
    }
}
