/*
 * Request checks: whether the user agent contains the Chrome token, and whether the current form
 * is in edit mode.
 */
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;

namespace SPOnlineDevelopTool.Utilities
{
    public static class BrowserHelper
    {
        /// <summary>
        /// 当前请求是否来自Chrome浏览器
        /// </summary>
        public static bool IsChromeAccess()
        {
            string userAgent = HttpContext.Current.Request.UserAgent;
            // A request with no User-Agent header gives null, which counts as not Chrome.
            return userAgent != null && userAgent.Contains("Chrome");
        }
    }

    public static class SPHelper
    {
        /// <summary>
        /// 页面是否处于编辑模式
        /// </summary>
        public static bool IsInEditMode(Page page)
        {
            // The page argument is not read; the mode comes from the current context alone.
            return SPContext.Current.FormContext.FormMode == SPControlMode.Edit;
        }
    }
}
