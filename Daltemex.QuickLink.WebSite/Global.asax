<%@ Application Codebehind="Global.asax.cs" Inherits="Daltemex.QuickLink.WebSite.MvcApplication" Language="C#" %>
