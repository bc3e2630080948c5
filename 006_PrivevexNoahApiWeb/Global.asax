<%@ Application Codebehind="Global.asax.cs" Inherits="Privevex.Noah.Api.Web.WebApiApplication" Language="C#" %>
