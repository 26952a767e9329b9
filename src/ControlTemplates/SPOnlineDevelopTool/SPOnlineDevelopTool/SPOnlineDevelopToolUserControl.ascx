<%@ Control Language="C#" Inherits="SPOnlineDevelopTool.SPOnlineDevelopTool.SPOnlineDevelopToolUserControl" %><%= Html %>
