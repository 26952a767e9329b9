using System;
using System.Collections.Generic;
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
            web.Lists.Add("已有列表", "", SPListTemplateType.GenericList);
            string[] fields = { @"<Field Type=""String"" Name=""Code"" />", @"<Field Type=""String"" Name=""CodeID"" />" };
            WebPart.CreateListByListInfo(web, new List<SPListInfo>
            {
                new SPListInfo { ListName = "新列表", ListDescription = "", SPType = SPListTemplateType.GenericList, AddFieldAsXmls = fields },
                new SPListInfo { ListName = "已有列表", ListDescription = "", SPType = SPListTemplateType.GenericList, AddFieldAsXmls = fields }
            });

            SPList created = web.Lists.TryGetList("新列表");
            Assert.Equal(new[] { "Code", "CodeID" }, created.Fields);
            Assert.True(created.EnableVersioning && created.EnableMinorVersions);
            SPList existing = web.Lists.TryGetList("已有列表");
            Assert.Empty(existing.Fields);
            Assert.False(existing.EnableVersioning);
        }
    }
}
