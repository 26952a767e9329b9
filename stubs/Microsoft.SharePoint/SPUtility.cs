// Stand-in placeholder for SharePoint's Microsoft.SharePoint.Utilities namespace, which the web part
// imports and uses nothing of.
namespace Microsoft.SharePoint.Utilities
{
    /// <summary>
    /// Empty, unlike SharePoint's SPUtility, which has members.
    /// </summary>
    public static class SPUtility
    {
    }
}
