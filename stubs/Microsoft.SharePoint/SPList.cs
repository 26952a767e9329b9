// Stand-in for SharePoint's lists: kept in memory by the web that holds them; a list's fields are
// kept by the internal names that their XML gives.
using System;
using System.Collections.Generic;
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
        public string AddFieldAsXml(string schemaXml, bool addToDefaultView, SPAddFieldOptions op)
        {
            string name = XElement.Parse(schemaXml).Attribute("Name").Value;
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
