<%@ Page language="c#" Codebehind="loginbox.aspx.cs" AutoEventWireup="false" Inherits="hlds_proc_web.loginbox" %>
<html>
<body>
	<form id="Form1" method="post" runat="server">
		<asp:Label id="lblError" runat="server" ForeColor="Red"></asp:Label><br>
		User name: <asp:TextBox id="txtUserName" runat="server"></asp:TextBox><br>
		Password: <asp:TextBox id="txtPassword" runat="server" TextMode="Password"></asp:TextBox><br>
		<asp:Button id="btnLogin" runat="server" Text="Log in"></asp:Button>
	</form>
</body>
</html>
