<%@ Page language="c#" Codebehind="banner.aspx.cs" AutoEventWireup="false" Inherits="hlds_proc_web.banner" %>
<html>
<body>
	<h1>Game server control</h1>
</body>
</html>
