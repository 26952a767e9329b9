/*
 * A SharePoint web part that stores a block of HTML and a set of selected script or style bundles
 * in shared properties. CreateChildControls sets IsSystemAdminEdit, which is true only when the
 * page is in edit mode and the current user is the site's system account. In that mode it builds
 * the editing controls: a label, a hidden field, a checkbox list bound to an XML config, and a
 * save button. Otherwise it loads a user control that is given the stored HTML. Render depends on
 * that flag having been set first: it either adds the editor assets or writes the saved resource
 * markup ahead of the children. The save handler copies the edited HTML back and rebuilds the
 * resource markup from the checked items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SPOnlineDevelopTool.SPOnlineDevelopTool
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebPartPages;
    using System.IO;
    using System.Xml.Serialization;
    using System.Web;
    using global::SPOnlineDevelopTool.Model;
    using global::SPOnlineDevelopTool.Utilities;
    [ToolboxItemAttribute(false)]
    public class SPOnlineDevelopTool : WebPart
    {
        /// <summary>
        /// Path of the user control that CreateChildControls loads outside admin edit mode; the
        /// other paths are turned into client URLs with ResolveUrl or into a physical path with
        /// MapPath.
        /// </summary>
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/SPOnlineDevelopTool/SPOnlineDevelopTool/SPOnlineDevelopToolUserControl.ascx";
        private const string _editScript = @"~/_layouts/SPOnlineDevelopTool/Script/ace-builds-master/src/ace.js";
        private const string _editStyle = @"~/_layouts/SPOnlineDevelopTool/Script/ace-builds-master/MyEditor.css";
        private const string _myEditScript = @"~/_layouts/SPOnlineDevelopTool/Script/ace-builds-master/MyEditor.js";
        private const string _spServicesScript = @"~/_layouts/SPOnlineDevelopTool/Script/jquery.SPServices-2013.01.min.js";
        private const string _embeddedInScriptsConfigPath = @"~/_layouts/SPOnlineDevelopTool/Configs/EmbeddedInScripts.xml";


        /// <summary>
        /// These three controls are created only in the admin edit branch of CreateChildControls
        /// and stay null otherwise.
        /// </summary>
        private HiddenField hfHtml;
        private CheckBoxList rblScripts;
        private Label lblMessage;

        /// <summary>
        /// Filled by LoadScriptLst on each request; it gives the checkbox list its items and lets
        /// the save handler map a checked ID back to its scripts.
        /// </summary>
        List<EmbeddedInScripts> xmlConfigLst = null;
        /// <summary>
        /// Stays false until CreateChildControls runs, and Render branches on it.
        /// </summary>
        private bool IsSystemAdminEdit = false;//判断是否为管理员编辑
        public SPOnlineDevelopTool()
        {

        }
        /// <summary>
        /// Shared for all users; the save handler sets it from the hidden field, and outside edit
        /// mode it is passed to the user control.
        /// </summary>
        [WebPartStorage(Storage.Shared)]
        [Browsable(true)]
        [Category("其他")]
        [FriendlyName("Html")]
        public string Html
        {
            get;
            set;
        }
        [WebPartStorage(Storage.Shared)]
        [Browsable(true)]
        [Category("其他")]
        [FriendlyName("HtmlTitle")]
        public string HtmlTitle
        {
            get;
            set;
        }
        private string _codeID;
        [FriendlyName("ID")]
        [WebPartStorage(Storage.Shared)]
        [Browsable(true)]
        [Category("其他")]
        [ReadOnly(true)]
        public string CodeID
        {
            // When the backing value is empty, a new GUID is assigned on first read, so each new
            // instance gets a fresh ID until the property is persisted.
            get
            {
                if (string.IsNullOrEmpty(_codeID))
                    CodeID = Guid.NewGuid().ToString();
                return _codeID;
            }
            set
            {
                _codeID = value;
            }
        }
        [WebPartStorage(Storage.Shared)]
        [Browsable(true)]
        [Category("其他")]
        [ReadOnly(true)]
        [FriendlyName("是否加载SP.UserProfiles")]
        public bool IsAddSP_UserProfiles { get; set; }

        /// <summary>
        /// Concatenated link and script tags built by the save handler; Render writes it verbatim
        /// outside edit mode.
        /// </summary>
        [WebPartStorage(Storage.Shared)]
        [Browsable(true)]
        [Category("其他")]
        [ReadOnly(true)]
        [FriendlyName("加载的脚本资源")]
        public string LstEmbeddedInScriptsResourse { get; set; }
        /// <summary>
        /// Semicolon-joined IDs of checked config entries, e.g. "a1;a1;b2;" because an ID is
        /// appended once per script in its entry; CreateChildControls re-checks items by substring
        /// match against this string.
        /// </summary>
        [WebPartStorage(Storage.Shared)]
        [Browsable(true)]
        [Category("其他")]
        [ReadOnly(true)]
        [FriendlyName("加载的脚本资源IDs")]
        public string LstEmbeddedInScriptsResourseIds { get; set; }
        protected override void RenderWebPart(HtmlTextWriter output)
        {
            // Only the child controls are written, with no extra chrome around them.
            RenderChildren(output);
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // The editor is emitted only when the flag is set and BrowserHelper.IsChromeAccess
            // also returns true; otherwise the stored resources plus children are rendered.
            if (IsSystemAdminEdit && BrowserHelper.IsChromeAccess())//is chrome browse can write source code
            {
                // Children come first, so the hidden field exists in the page before the editor
                // scripts look for it.
                base.Render(writer);
                // Makes sure the code library list exists in the root web each time the editor is
                // shown.
                CreateLst();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"<link rel=""stylesheet"" href=""" + ResolveUrl(_editStyle) + @""" type=""text/css"" />");
                sb.AppendLine(@"<script type=""text/javascript"" src=""" + ResolveUrl(_editScript) + @"""></script>");
                sb.AppendLine(@"<pre id=""editor""></pre>");
                // Defines a global hfHtml bound to the hidden field's ClientID and, on the next
                // line, a hidden input carrying CodeID. Both are written before MyEditor.js, and
                // script tags run in order, so they are already there when that script runs.
                sb.AppendLine(@"<script type=""text/javascript"">var hfHtml=$('#" + hfHtml.ClientID + "');</script>");
                sb.AppendLine(@"<input type=""hidden"" id=""hfHtmlID"" value=""" + CodeID + "\" />");
                sb.AppendLine(@"<script type=""text/javascript"" src=""" + ResolveUrl(_myEditScript) + @"""></script>");


                writer.Write(sb.ToString());
            }
            else
            {
                // The stored tags are written before the children, so styles and scripts come
                // ahead of the user control's HTML.
                writer.Write(LstEmbeddedInScriptsResourse);
                base.Render(writer);
            }
        }

        #region PropertyPane
        /// <summary>
        /// 创建需要的列表并添加相应的自定义域
        /// </summary>
        private void CreateLst()
        {
            // One generic list, with a Note field Code for the source and a Text field CodeID to
            // key entries by this part's CodeID.
            List<SPListInfo> lst = new List<SPListInfo>(){
               new SPListInfo(){ ListDescription="前端代码库",ListName="代码库",
                   SPType=SPListTemplateType.GenericList
                   ,AddFieldAsXmls=new string[]{@"<Field Type=""Note"" DisplayName=""代码"" EnforceUniqueValues=""FALSE"" Indexed=""FALSE""  StaticName=""Code"" Name=""Code"" />",
                @"<Field Type=""Text"" DisplayName=""代码编号"" StaticName=""CodeID"" EnforceUniqueValues=""FALSE"" Indexed=""FALSE"" Name=""CodeID"" />"}
               }
            };
            // Always targets the site collection's root web, not the web the part is on.
            CreateListByListInfo(SPContext.Current.Site.RootWeb, lst);
        }
        /// <summary>
        /// 根据列表信息的集合属性创建列表
        /// 或者为列表添加相应域
        /// </summary>
        /// <param name="currentWeb"></param>
        /// <param name="lst"></param>
        public static void CreateListByListInfo(SPWeb currentWeb, List<SPListInfo> lst)
        {
            try
            {
                // The site and web are reopened by ID inside the delegate so that the objects used
                // carry the elevated identity.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    Guid SiteId = currentWeb.Site.ID;
                    Guid WebId = currentWeb.ID;
                    bool IsUnsafeEnabledForSite = false, IsUnsafeEnabledForWeb = false;
                    using (SPSite site = new SPSite(SiteId))
                    {
                        using (SPWeb web = site.OpenWeb(WebId))
                        {
                            // The original AllowUnsafeUpdates values are recorded so that the end
                            // of the method turns off only the flags this method switched on.
                            if (site.AllowUnsafeUpdates)
                                IsUnsafeEnabledForSite = true;
                            else
                                site.AllowUnsafeUpdates = true;
                            if (web.AllowUnsafeUpdates)
                                IsUnsafeEnabledForWeb = true;
                            else
                                web.AllowUnsafeUpdates = true;
                            foreach (SPListInfo linfo in lst)
                            {

                                SPList currentList = web.Lists.TryGetList(linfo.ListName);
                                // TryGetList returns null when no list has that title, so only a
                                // newly created list gets fields and versioning; an existing list
                                // with the same name is left as is.
                                if (currentList == null)
                                {

                                    Guid listId = web.Lists.Add(linfo.ListName, linfo.ListDescription, linfo.SPType);
                                    currentList = web.Lists[listId];
                                    if (linfo.AddFieldAsXmls != null && linfo.AddFieldAsXmls.Length > 0)
                                    {
                                        foreach (string fieldXml in linfo.AddFieldAsXmls)
                                        {
                                            // The second argument adds each field to the list's
                                            // default view.
                                            currentList.Fields.AddFieldAsXml(fieldXml, true, SPAddFieldOptions.Default);
                                        }
                                    }
                                    // Turns on both major and minor versions for the new list.
                                    currentList.EnableVersioning = true;
                                    currentList.EnableMinorVersions = true;
                                    currentList.Update();
                                    web.Update();
                                }

                            }
                            if (!IsUnsafeEnabledForWeb)
                                web.AllowUnsafeUpdates = false;
                            if (!IsUnsafeEnabledForSite)
                                site.AllowUnsafeUpdates = false;
                        }
                    }



                });
            }
            catch (Exception)
            {
            }
        }
        #endregion
        protected override void CreateChildControls()
        {
            // The current user's ID must equal the system account's ID; a site owner who is not
            // that account gets the display branch.
            IsSystemAdminEdit = SPHelper.IsInEditMode(this.Page)
                && SPContext.Current.Web.CurrentUser.ID == SPContext.Current.Site.SystemAccount.ID;

            if (IsSystemAdminEdit)
            {
                lblMessage = new Label();
                this.Controls.Add(lblMessage);

                hfHtml = new HiddenField() { ID = "hfHtml" };
                if (!string.IsNullOrEmpty(Html))
                    hfHtml.Value = Html;
                this.Controls.Add(hfHtml);
                // The config must be loaded before binding; item text comes from DisplayText and
                // value from ID.
                LoadScriptLst();
                rblScripts = new CheckBoxList() { ID = "rblScripts", DataTextField = "DisplayText", DataValueField = "ID" };
                rblScripts.DataSource = this.xmlConfigLst;
                rblScripts.DataBind();

                if (LstEmbeddedInScriptsResourseIds != null && LstEmbeddedInScriptsResourseIds.Length > 0)
                {
                    foreach (ListItem li in rblScripts.Items)
                    {
                        // Contains is a substring test on the joined ID string, not a split and
                        // compare.
                        if (LstEmbeddedInScriptsResourseIds.Contains(li.Value))
                            li.Selected = true;
                    }
                }
                else
                {
                    lblMessage.Text = "LstEmbeddedInScripts为0";
                }
                this.Controls.Add(rblScripts);
                // If beforeSubmit returns false in the browser, the postback and btnSubmit_Click
                // do not run.
                Button btnSubmit = new Button() { Text = "保存", OnClientClick = "return beforeSubmit()" };
                btnSubmit.Click += new EventHandler(btnSubmit_Click);
                this.Controls.Add(btnSubmit);
            }
            else
            {
                // Display path: the ascx is loaded through the page and receives the stored HTML
                // before it is added.
                SPOnlineDevelopToolUserControl pucontrol = (SPOnlineDevelopToolUserControl)Page.LoadControl(_ascxPath);
                pucontrol.Html = this.Html;
                this.Controls.Add(pucontrol);
            }

        }
        private void LoadScriptLst()
        {
            // Resolves the config to a physical path. When the file is missing, the defaults are
            // written there, so later requests read the same entries and their IDs.
            string configFile = this.Page.Server.MapPath(_embeddedInScriptsConfigPath);

            if (File.Exists(configFile))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<EmbeddedInScripts>));
                StreamReader reader = File.OpenText(configFile);
                xmlConfigLst = (List<EmbeddedInScripts>)serializer.Deserialize(reader);
                reader.Close();
            }
            else
            {
                xmlConfigLst = GetDefaultEmScriptsLst();
                XmlSerializer serializer = new XmlSerializer(typeof(List<EmbeddedInScripts>));
                StreamWriter sWriter = new StreamWriter(configFile);
                serializer.Serialize(sWriter, xmlConfigLst);
                sWriter.Close();
            }
        }

        /// <summary>
        /// Builds two default entries, each with an ID from a fresh GUID. Those IDs stay stable
        /// only because LoadScriptLst saves them to the config file.
        /// </summary>
        private static List<EmbeddedInScripts> GetDefaultEmScriptsLst()
        {
            return new List<EmbeddedInScripts>(){
                new EmbeddedInScripts(){DisplayText="ACE编辑器",
                    ID=Guid.NewGuid().ToString("N"),
                    LstScript=  new List<ScriptInfo>(){ new ScriptInfo(){ ScriptType=ScriptType.Style,Url=@"/_layouts/ace-builds-master/MyEditor.css"},
            new ScriptInfo(){ ScriptType=ScriptType.Script,Url=@"/_layouts/ace-builds-master/src/ace.js"},
            new ScriptInfo(){ ScriptType=ScriptType.Script,Url=@"/_layouts/ace-builds-master/MyEditor.js"}}},

            new EmbeddedInScripts(){DisplayText="jquery.SPServices",
                    ID=Guid.NewGuid().ToString("N"),
                    LstScript=  new List<ScriptInfo>(){ 
            new ScriptInfo(){ ScriptType=ScriptType.Script,Url=@"/_layouts/DRARIRA_Script/jquery.SPServices-2013.01.min.js"}}}
            };
        }

        /// <summary>
        /// Runs on postback after CreateChildControls, so the hidden field, checkbox list and
        /// config are already set up. Both resource strings are cleared and rebuilt from the
        /// checked items only.
        /// </summary>
        void btnSubmit_Click(object sender, EventArgs e)
        {
            lblMessage.Text = "<br>";
            lblMessage.Text += "配置数：" + xmlConfigLst.Count + "<br>";
            if (xmlConfigLst == null || xmlConfigLst.Count == 0)
                LoadScriptLst();

            Html = hfHtml.Value;
            this.LstEmbeddedInScriptsResourse = string.Empty;
            this.LstEmbeddedInScriptsResourseIds = string.Empty;

            foreach (ListItem item in rblScripts.Items)
            {
                if (item.Selected)
                {
                    lblMessage.Text += item.Text + ";";
                    // Looks up the config entry whose ID equals the checkbox value.
                    EmbeddedInScripts emScript = (from p in xmlConfigLst where p.ID == item.Value select p).FirstOrDefault();
                    StringBuilder sbScript = new StringBuilder();

                    foreach (ScriptInfo si in emScript.LstScript)
                    {
                        switch (si.ScriptType)
                        {
                            // Example: an entry with one style and one script yields a link tag
                            // followed by a script tag, in list order.
                            case ScriptType.Style:
                                sbScript.AppendLine(@"<link rel=""stylesheet"" href=""" + si.Url + "\" type=\"text/css\" />");
                                break;
                            case ScriptType.Script:
                                sbScript.AppendLine(@"<script type=""text/javascript"" src=""" + si.Url + @"""></script>");
                                break;
                        }

                        this.LstEmbeddedInScriptsResourseIds += item.Value + ";";
                    }
                    this.LstEmbeddedInScriptsResourse += sbScript.ToString();

                }

            }
            // Setting SaveProperties asks the web part framework to persist the shared properties
            // changed above. Any exception text goes to the tooltip and the label.
            try
            {
                // set the persist property
                SaveProperties = true;
            }
            catch (Exception ex)
            {
                ToolTip = ex.ToString();
                lblMessage.Text += "<br>" + ex.ToString();
            }
        }
    }





}

namespace SPOnlineDevelopTool.SPOnlineDevelopTool
{
    using System.Web.UI;
    using System;
    /// <summary>
    /// SPOnlineDevelopToolUserControl.
    /// </summary>
    public class SPOnlineDevelopToolUserControl : UserControl
    {
        /// <summary>
        /// Gets or sets the Html for the usercontrol
        /// </summary>
        public string Html { get; set; }

        /// <summary>
        /// Nothing happens on load; the web part sets Html before adding the control.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

        }


    }
}
