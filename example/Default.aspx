<%@ Page Language="C#" %>
<%@ Register TagPrefix="SP" Namespace="SPOnlineDevelopTool.SPOnlineDevelopTool" Assembly="SPOnlineDevelopTool" %>
<%-- The host's stand-in: a page that holds the web part, as a SharePoint page would. --%>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>SPOnlineDevelopTool</title>
    <script type="text/javascript" src="/jquery.min.js"></script>
</head>
<body>
    <form runat="server">
        <SP:SPOnlineDevelopTool ID="WebPart1" runat="server" />
    </form>
</body>
</html>
