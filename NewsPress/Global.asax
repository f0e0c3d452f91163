<%@ Application Codebehind="Global.asax.cs" Inherits="NewsPress.MvcApplication" Language="C#" %>
