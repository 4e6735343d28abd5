<%@ Application Codebehind="Global.asax.cs" Inherits="hlds_proc_web.Global" %>
