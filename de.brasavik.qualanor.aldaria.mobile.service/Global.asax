<%@ Application Codebehind="src/Global.asax.cs" Inherits="de.brasavik.qualanor.aldaria.mobile.service.WebApiApplication" Language="C#" %>
