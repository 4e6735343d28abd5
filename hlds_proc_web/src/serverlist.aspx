<%@ Page language="c#" Codebehind="serverlist.aspx.cs" AutoEventWireup="false" Inherits="hlds_proc_web.serverlist" %>
<html>
<body>
	<form id="Form1" method="post" runat="server">
		<asp:ListBox id="lstServers" runat="server" Rows="10"></asp:ListBox><br>
		<asp:Button id="btnProperties" runat="server" Text="Server properties"></asp:Button>
		<asp:Button id="btnNew" runat="server" Text="New server"></asp:Button><br>
		<a href="webusers.aspx">Web users</a>
	</form>
</body>
</html>
