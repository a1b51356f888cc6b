<%@ Application Inherits="Com.MideRo.UI.MvcApplication" Language="C#" %>
