/*
 * Tests that the web part creates lists from SPListInfo entries. The direct call shows that a
 * missing list gets its fields and versioning while a list of the same title is left as it was.
 * The editor path, reached through the current request context, shows that the code library is
 * created in the root web.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using Microsoft.SharePoint;
using SPOnlineDevelopTool.Model;
using Xunit;
using WebPart = global::SPOnlineDevelopTool.SPOnlineDevelopTool.SPOnlineDevelopTool;

namespace SPOnlineDevelopTool.Tests
{
    public class CreateListByListInfoTests
    {
        [Fact]
        public void CreatesMissingListsWithFieldsAndVersioningAndLeavesExistingOnes()
        {
            SPWeb web = new SPSite(Guid.NewGuid()).RootWeb;
            // The existing list has no fields, so the asserts can tell whether the call touched
            // it.
            web.Lists.Add("已有列表", "", SPListTemplateType.GenericList);
            string[] fields = { @"<Field Type=""Note"" Name=""Code"" />", @"<Field Type=""Text"" Name=""CodeID"" />" };
            WebPart.CreateListByListInfo(web, new List<SPListInfo>
            {
                new SPListInfo { ListName = "新列表", ListDescription = "", SPType = SPListTemplateType.GenericList, AddFieldAsXmls = fields },
                new SPListInfo { ListName = "已有列表", ListDescription = "", SPType = SPListTemplateType.GenericList, AddFieldAsXmls = fields }
            });

            SPList created = web.Lists.TryGetList("新列表");
            // Fields come back under their Name attributes, in the order the XML strings were
            // given.
            Assert.Equal(new[] { "Code", "CodeID" }, created.Fields);
            Assert.True(created.EnableVersioning && created.EnableMinorVersions);
            SPList existing = web.Lists.TryGetList("已有列表");
            // No fields and versioning still off show that a list whose title exists is skipped,
            // not updated.
            Assert.Empty(existing.Fields);
            Assert.False(existing.EnableVersioning);
        }

        [Fact]
        public void EditorViewCreatesTheCodeLibraryWithItsFieldsInTheRootWeb()
        {
            // The query string ControlMode=Edit sets the form mode. It must be in place before the
            // call, because SPContext.Current builds its context from this request.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/Default.aspx", "ControlMode=Edit"), new HttpResponse(TextWriter.Null));
            // CreateLst is a non-public instance method, so it is invoked by reflection with no
            // arguments.
            typeof(WebPart).GetMethod("CreateLst", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new WebPart(), null);

            SPList library = SPContext.Current.Site.RootWeb.Lists.TryGetList("代码库");
            Assert.Equal(new[] { "Code", "CodeID" }, library.Fields);
            Assert.True(library.EnableVersioning && library.EnableMinorVersions);
        }
    }
}
