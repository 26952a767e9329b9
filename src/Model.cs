/*
 * Plain data classes: EmbeddedInScripts is one named set of style and script URLs that the tests
 * read from and write to EmbeddedInScripts.xml, and SPListInfo describes a list to create.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace SPOnlineDevelopTool.Model
{
    /// <summary>
    /// 一组嵌入页面的脚本资源（EmbeddedInScripts.xml 中的一项）
    /// </summary>
    public class EmbeddedInScripts
    {
        public string ID { get; set; }
        public string DisplayText { get; set; }
        /// <summary>
        /// The order of the URLs in this list is the order the tests expect their tags to appear on
        /// the page.
        /// </summary>
        public List<ScriptInfo> LstScript { get; set; }
    }

    public class ScriptInfo
    {
        public ScriptType ScriptType { get; set; }
        public string Url { get; set; }
    }

    public enum ScriptType
    {
        Style,
        Script
    }

    /// <summary>
    /// 需要创建的列表信息
    /// </summary>
    public class SPListInfo
    {
        public string ListName { get; set; }
        public string ListDescription { get; set; }
        public SPListTemplateType SPType { get; set; }
        /// <summary>
        /// Each string is one field's schema XML, such as a Field element with Type and Name
        /// attributes.
        /// </summary>
        public string[] AddFieldAsXmls { get; set; }
    }
}
