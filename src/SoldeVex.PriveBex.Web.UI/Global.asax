<%@ Application Codebehind="Global.asax.cs" Inherits="SoldeVex.PriveBex.Web.UI.MvcApplication" Language="C#" %>
