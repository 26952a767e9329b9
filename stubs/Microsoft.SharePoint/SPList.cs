// Stand-in for SharePoint's lists: kept in memory by the web that holds them; a list's fields are
// kept by the internal names that their XML gives, and a type that SharePoint doesn't have is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPListCollection
    {
        private readonly List<SPList> lists = new List<SPList>();

        public SPList this[Guid uniqueID]
        {
            get { lock (lists) return lists.Find(l => l.ID == uniqueID); }
        }

        public SPList TryGetList(string listTitle)
        {
            lock (lists) return lists.Find(l => l.Title == listTitle);
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            // Description and template are ignored, and a title in use adds a second list, where
            // SharePoint refuses it.
            SPList list = new SPList(title);
            lock (lists) lists.Add(list);
            return list.ID;
        }
    }

    public class SPList
    {
        internal SPList(string title)
        {
            ID = Guid.NewGuid();
            Title = title;
            Fields = new SPFieldCollection();
        }

        internal Guid ID { get; private set; }
        internal string Title { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        public bool EnableVersioning { get; set; }
        public bool EnableMinorVersions { get; set; }

        /// <summary>The list is kept in memory as it changes: nothing is left to write.</summary>
        public void Update()
        {
        }
    }

    public class SPFieldCollection : List<string>
    {
        private static readonly string[] FieldTypes = { "Integer", "Text", "Note", "DateTime", "Counter", "Choice", "Lookup", "Boolean",
            "Number", "Currency", "URL", "Computed", "Guid", "MultiChoice", "Calculated", "File", "User", "UserMulti", "LookupMulti" };

        public string AddFieldAsXml(string schemaXml, bool addToDefaultView, SPAddFieldOptions op)
        {
            XElement field = XElement.Parse(schemaXml);
            string type = (string)field.Attribute("Type");
            if (!FieldTypes.Contains(type))
                throw new ArgumentException("Field type " + type + " is not installed properly.");
            string name = field.Attribute("Name").Value;
            Add(name);
            return name;
        }
    }

    public enum SPListTemplateType
    {
        GenericList = 100
    }

    public enum SPAddFieldOptions
    {
        Default = 0
    }
}
